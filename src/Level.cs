using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A floor: rooms on a grid of cells and the connections between them. Rooms and connections
/// live under the level generator's level holder, one room step apart.
/// </summary>
public class Level : ISerializable
{
    public Cell startCell;
    public Cell exitCell;

    public int Number { get; private set; }
    public LevelDescription Description { get; private set; }
    /// <summary>
    /// The grid size in cells.
    /// </summary>
    public Vector2 Size { get; private set; }
    public int RoomCount { get { return rooms.Count; } }

    Dictionary<Cell, Room> rooms = new Dictionary<Cell, Room>();
    List<RoomConnection> connections = new List<RoomConnection>();
    LevelData data = new LevelData();

    public Level(Cell startCell, Cell exitCell, int number, LevelDescription description)
        : this(startCell, exitCell, description.dimensionX, description.dimensionY, number, description)
    {
    }

    public Level(Cell startCell, Cell exitCell, int dimensionX, int dimensionY, int number, LevelDescription description)
    {
        this.startCell = startCell;
        this.exitCell = exitCell;
        Size = new Vector2(dimensionX, dimensionY);
        Number = number;
        Description = description;
    }

    public static Vector3 CellPosition(Cell cell)
    {
        return new Vector3(cell.x * LevelGenerator.ROOM_STEP_X, cell.y * LevelGenerator.ROOM_STEP_Y);
    }

    public Room GetRoom(Cell location)
    {
        Room room;
        return rooms.TryGetValue(location, out room) ? room : null;
    }

    public Room GetRoom(int x, int y)
    {
        return GetRoom(new Cell(x, y));
    }

    /// <summary>
    /// The room takes over the connections that already end in its cell and joins the level turn.
    /// It stays hidden unless reveal is set.
    /// </summary>
    public Room GenerateRoom(RoomType type, Cell location, Item[] specialItems = null, bool reveal = false, bool generateEnemy = true, bool generateItems = true, bool isStartRoom = false, bool isExitRoom = false)
    {
        Room room = Object.Instantiate(PrefabManager.Instance.GetPrefab(type).gameObject, GameManager.Instance.levelGenerator.levelHolder.transform).GetComponent<Room>();
        room.transform.localPosition = CellPosition(location);
        room.location = location;
        ((RoomData)room.GetState()).type = type;
        rooms[location] = room;

        foreach (RoomConnection connection in connections)
        {
            if (connection.FromLocation == location)
            {
                connection.FromRoom = room;
            }
            else if (connection.ToLocation == location)
            {
                connection.ToRoom = room;
            }
            else
            {
                continue;
            }
            room.roomConnections.Add(connection);
        }

        room.GenerateInterior(Number, specialItems, generateEnemy, generateItems, isStartRoom, isExitRoom);
        if (reveal)
        {
            room.IsVisible = true;
        }
        GameManager.Instance.onLevelTurnWasMade += room.GetOnTurnAction();
        return room;
    }

    /// <summary>
    /// A room outside the level, shown on its own (the roulette's backdrop). It takes no clicks.
    /// </summary>
    public static Room GeneratePlaceholderRoom(RoomType type, int levelNumber, Item[] specialItems = null, bool generateEnemy = false, bool generateItems = false)
    {
        Room room = Object.Instantiate(PrefabManager.Instance.GetPrefab(type).gameObject).GetComponent<Room>();
        room.IsPlaceholder = true;
        room.GenerateInterior(levelNumber, specialItems, generateEnemy, generateItems);
        // Its items and enemy are for show: they take no clicks either.
        foreach (Collider2D content in room.GetComponentsInChildren<Collider2D>(true))
            content.enabled = false;
        room.IsVisible = true;
        return room;
    }

    /// <summary>
    /// Builds a new room in place of the one at the location, keeping its connections; animate
    /// plays the reveal animation.
    /// </summary>
    public Room ReplaceRoom(RoomType type, Cell location, Item[] specialItems = null, bool reveal = false, bool generateEnemy = true, bool generateItems = true, bool animate = false, bool isStartRoom = false, bool isExitRoom = false)
    {
        Room oldRoom = GetRoom(location);
        GameManager.Instance.onLevelTurnWasMade -= oldRoom.GetOnTurnAction();
        Object.Destroy(oldRoom.gameObject);

        Room room = GenerateRoom(type, location, specialItems, reveal, generateEnemy, generateItems, isStartRoom, isExitRoom);
        if (animate)
        {
            room.RevealAnimation();
        }
        return room;
    }

    public Room ReplaceRoom(RoomType type, Room room, Item[] specialItems = null, bool reveal = false, bool generateEnemy = true, bool generateItems = true, bool animate = false, bool isStartRoom = false, bool isExitRoom = false)
    {
        return ReplaceRoom(type, room.location, specialItems, reveal, generateEnemy, generateItems, animate, isStartRoom, isExitRoom);
    }

    /// <summary>
    /// Builds the room anew with its own type; an unknown room gets a type from the floor's chances.
    /// </summary>
    public Room ReplaceRoom(Room room, Item[] specialItems = null, bool reveal = false, bool generateEnemy = true, bool generateItems = true, bool animate = false, bool isStartRoom = false, bool isExitRoom = false)
    {
        return ReplaceRoom(room.Type == RoomType.Unknown ? Utility.RandomRoom(Description.baseRoomProbabilities) : room.Type, room.location, specialItems, reveal, generateEnemy, generateItems, animate, isStartRoom, isExitRoom);
    }

    /// <summary>
    /// Registers the connection on the rooms at both ends; the to cell may be empty (a block into
    /// solid rock). It is shown when either room is; a lockable one is bound to a lever in its from
    /// room.
    /// </summary>
    public RoomConnection GenerateConnection(Cell from, Cell to, bool isBilateral = false, bool isLocked = false, bool isLockable = false, bool isBlock = false)
    {
        RoomConnection connection = Object.Instantiate(PrefabManager.Instance.GetPrefab("RoomConnection"), GameManager.Instance.levelGenerator.levelHolder.transform).GetComponent<RoomConnection>();
        connection.SetState(new ConnectionData { from = from, to = to, isBilateral = isBilateral, isLocked = isLocked, isLockable = isLockable, isBlock = isBlock });
        connection.FromRoom = GetRoom(from);
        connection.ToRoom = GetRoom(to);
        connection.FromRoom.roomConnections.Add(connection);
        if (connection.ToRoom != null)
        {
            connection.ToRoom.roomConnections.Add(connection);
        }
        connection.IsVisible = connection.FromRoom.IsVisible || connection.ToRoom != null && connection.ToRoom.IsVisible;
        if (isLockable)
        {
            connection.FromRoom.InitLever(connection, isLocked);
        }
        connections.Add(connection);
        return connection;
    }

    /// <summary>
    /// The rooms the start room opens into keep no enemy, so a floor does not begin with a fight.
    /// </summary>
    public void RemoveRedundantEnemies()
    {
        foreach (Room room in GetRoom(startCell).GetConnectedRooms(true, true))
        {
            if (room.HasEnemy)
            {
                Object.Destroy(room.RoomCharacter.gameObject);
                room.EnemyExit();
            }
        }
    }

    /// <summary>
    /// Adds value free cells on every side of the grid, moving every room and connection by
    /// value cells.
    /// </summary>
    public void Expand(int value)
    {
        Cell offset = new Cell(value, value);
        Size += new Vector2(value * 2, value * 2);
        startCell += offset;
        exitCell += offset;

        Dictionary<Cell, Room> movedRooms = new Dictionary<Cell, Room>();
        foreach (Room room in rooms.Values)
        {
            room.location += offset;
            room.transform.localPosition = CellPosition(room.location);
            movedRooms.Add(room.location, room);
        }
        rooms = movedRooms;

        foreach (RoomConnection connection in connections)
        {
            ConnectionData connectionData = (ConnectionData)connection.GetState();
            connectionData.from += offset;
            connectionData.to += offset;
            connection.SetState(connectionData);
        }
    }

    /// <summary>
    /// Shows every room. A full reveal (test and background floors) also gives every unknown room
    /// a type drawn from the floor's room probabilities; the map keeps them unknown.
    /// </summary>
    public void RevealLevel(bool isFullReveal)
    {
        foreach (Room room in new List<Room>(rooms.Values))
        {
            if (isFullReveal && room.Type == RoomType.Unknown)
            {
                ReplaceRoom(room, null, true);
            }
            else
            {
                room.IsVisible = true;
            }
        }
    }

    #region Save/Load Methods

    public IData GetState()
    {
        return data;
    }

    /// <summary>
    /// Rooms and connections restore themselves; the level only takes its cells and number.
    /// </summary>
    public void SetState(IData _data)
    {
        data = (LevelData)_data;
        Number = data.number;
        startCell = data.startCell;
        exitCell = data.exitCell;
    }

    public void CreateSnapshot()
    {
        data.number = Number;
        data.startCell = startCell;
        data.exitCell = exitCell;

        data.rooms.Clear();
        foreach (Room room in rooms.Values)
        {
            room.CreateSnapshot();
            data.rooms.Add((RoomData)room.GetState());
        }

        data.connections.Clear();
        foreach (RoomConnection connection in connections)
        {
            data.connections.Add((ConnectionData)connection.GetState());
        }
    }

    #endregion
}
