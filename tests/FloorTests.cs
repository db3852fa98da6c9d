/*
 * Tests floor generation, movement between rooms, the room roulette, floor changes, mining and
 * levers by driving the game through simulated clicks and screen text. The static helpers read the
 * floor and the player from GameManager.Instance, so they always follow whichever level is
 * current, even after a floor change. Layout serializes the stored floor so two generations can be
 * compared as strings. Walk does a breadth-first search over room connections, and Route and
 * WalkTo use it to move the hero step by step to a target room. Lang formats localized texts so
 * assertions match what the screen prints.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FloorTests : GameTest
{
    static GameManager Game => GameManager.Instance;
    static Player Hero => GameManager.Instance.ActivePlayer;
    static Level Floor => GameManager.Instance.CurrentLevel;

    /// <summary>
    /// Looks up the localized template for the key and fills its placeholders with args through
    /// string.Format.
    /// </summary>
    static string Lang(string key, params object[] args)
    {
        return string.Format(LanguageManager.Instance.GetTextValue(key), args);
    }

    /// <summary>
    /// The current floor as stored: rooms with their types, visibility and items, and the connections.
    /// </summary>
    static string Layout()
    {
        // CreateSnapshot has to run before GetState, so that the state read back is the current
        // floor and not an older snapshot.
        Floor.CreateSnapshot();
        LevelData data = (LevelData)Floor.GetState();
        // Fields are concatenated with no separator inside a room, so the string only serves for
        // equality checks between two layouts and is not parsed back.
        return string.Join(";", data.rooms.Select(r => r.location + r.type.ToString() + r.isVisible + string.Join("+", r.items.Select(i => i.prefabName))))
            + "|" + string.Join(";", data.connections.Select(c => c.from + ">" + c.to + c.isBilateral + c.isLocked + c.isBlock));
    }

    /// <summary>
    /// The rooms a player may walk to from a room (with locked passages if asked), each with the
    /// room it is entered from.
    /// </summary>
    static Dictionary<Room, Room> Walk(Room from, bool includeLocked = false)
    {
        // The dictionary is both the visited set and the parent map. The start maps to null, which
        // is how Route knows where to stop.
        Dictionary<Room, Room> cameFrom = new Dictionary<Room, Room> { { from, null } };
        Queue<Room> queue = new Queue<Room>(new[] { from });
        while (queue.Count > 0)
        {
            Room room = queue.Dequeue();
            // Null entries from GetConnectedRooms are dropped, and rooms already in the map are
            // skipped, so each room is enqueued at most once and the search ends on cyclic floors.
            foreach (Room next in room.GetConnectedRooms(false, includeLocked).Where(r => r != null && !cameFrom.ContainsKey(r)))
            {
                cameFrom[next] = room;
                queue.Enqueue(next);
            }
        }
        return cameFrom;
    }

    /// <summary>
    /// The rooms after from on the way to to along the passages a player may take, or null.
    /// </summary>
    static List<Room> Route(Room from, Room to)
    {
        // Only passages without locks are followed here, because includeLocked keeps its default
        // of false.
        Dictionary<Room, Room> cameFrom = Walk(from);
        if (!cameFrom.ContainsKey(to))
            return null;
        List<Room> path = new List<Room>();
        // Walks parent links back from the target, inserting each room at the front, so the list
        // runs from the first step to the target and leaves out the start. If from equals to, the
        // loop never runs and the list is empty.
        for (Room room = to; room != from; room = cameFrom[room])
            path.Insert(0, room);
        return path;
    }

    /// <summary>
    /// Every step has to be a legal single move. If Route returns null because the target cannot be
    /// reached, the foreach throws and the test fails there.
    /// </summary>
    static void WalkTo(Room target)
    {
        foreach (Room room in Route(Hero.LocationRoom, target))
            Assert.True(Hero.TryMove(room));
    }

    static GameObject MineMark(Cell cell)
    {
        // Matches the mine marker by exact world position against Level.CellPosition, and First
        // throws if no marker sits on that cell.
        return Object.FindObjectsOfType<UIMineRoom>().First(m => m.transform.position == Level.CellPosition(cell)).gameObject;
    }

    /// <summary>
    /// The texts of the roulette bar of a room type: its label, card count and chance.
    /// </summary>
    static string Bar(string room)
    {
        // Joins all Text children of each bar with spaces. The label plus a trailing space is used
        // as the prefix, so a label that only begins with the same letters does not match.
        return Object.FindObjectsOfType<RoomBarUI>().Select(b => string.Join(" ", b.GetComponentsInChildren<Text>().Select(t => t.text)))
            .First(texts => texts.StartsWith(room + " "));
    }

    [Fact]
    public void NewGameGeneratesFloorOneFromTheRunSeed()
    {
        string screen = Do("click PLAY");

        Assert.Contains(Lang("CONSOLE_MESSAGE_INTRO"), screen);
        // A new game begins on floor 1 with the hero standing in the start cell.
        Assert.Equal(1, Floor.Number);
        Assert.Equal(Floor.startCell, Hero.LocationRoom.location);
        string layout = Layout();
        int seed = Game.Seed;

        // Regenerating with the same seed has to give an identical layout, and the next seed a
        // different one. This shows that generation depends on the seed alone.
        Game.StartDailyChallenge(seed);
        Assert.Equal(layout, Layout());
        Game.StartDailyChallenge(seed + 1);
        Assert.NotEqual(layout, Layout());
    }

    [Fact]
    public void EveryRoomReachableFromTheStartLeadsOnToTheExit()
    {
        // Twenty fixed seeds (1000 to 1019) give repeatable floors, and each one is checked in
        // full.
        for (int seed = 1000; seed < 1020; seed++)
        {
            UnityEngine.Random.InitState(seed);
            Game.StartNewGame();
            Room exit = Floor.GetRoom(Floor.exitCell);
            // Levers are pulled open on the way.
            Assert.All(Walk(Floor.GetRoom(Floor.startCell), true).Keys, room => Assert.True(Walk(room, true).ContainsKey(exit)));
        }
    }

    [Fact]
    public void ClickingAConnectedRoomMovesThePlayerAndRevealsItsNeighbours()
    {
        Do("click PLAY");
        Room start = Hero.LocationRoom;
        // The first connected room is assumed to be reachable both ways, which the next assertion
        // confirms before the room is replaced.
        Cell next = start.GetConnectedRooms()[0].location;
        Assert.True(start.GetConnection(next).IsBilateral);
        // Replacing the neighbour with a corridor gives it a known type, so the click moves the
        // hero instead of opening the roulette.
        Room room = Floor.ReplaceRoom(RoomType.Corridor, next, null, true);

        Click(room.gameObject);

        Assert.Same(room, Hero.LocationRoom);
        Assert.All(room.GetConnectedRooms(true), r => Assert.True(r.IsVisible));

        // Back against a one-way passage, and to a room with no passage at all.
        start.GetConnection(next).IsBilateral = false;
        // The turn number is taken before both refused clicks, so any move that did happen would
        // show up as an extra turn.
        int turn = Game.TurnNumber;
        Click(start.gameObject);
        // The exit cell is used as a room with no passage to the hero's room. The assertion checks
        // both directions with every flag set.
        Room apart = Floor.ReplaceRoom(RoomType.Corridor, Floor.exitCell, null, true);
        Assert.False(room.IsConnected(apart, true, true, true) || apart.IsConnected(room, true, true, true));
        Click(apart.gameObject);
        Assert.Same(room, Hero.LocationRoom);
        Assert.Equal(turn, Game.TurnNumber);
    }

    [Fact]
    public void TheRouletteRevealsAnUnknownNeighbourForFiveExperience()
    {
        Do("click PLAY");
        Cell cell = Hero.LocationRoom.GetConnectedRooms()[0].location;
        Assert.Equal(RoomType.Unknown, Floor.GetRoom(cell).Type);

        // Clicking an unknown neighbour opens the roulette, whose screen shows a ROOM_BAR entry,
        // and not a move.
        Assert.Contains("ROOM_BAR", Click(Floor.GetRoom(cell).gameObject));
        Do("click " + Lang("CORRIDOR"));
        Click(GameObject.Find("WHEEL"));
        string screen = Do("wait 10");

        RoomType type = Floor.GetRoom(cell).Type;
        Assert.NotEqual(RoomType.Unknown, type);
        Assert.True(Floor.GetRoom(cell).IsVisible);
        // The reveal message carries the localized name of the rolled type and the 5 experience
        // gained.
        Assert.Contains(Lang("CONSOLE_MESSAGE_ROOM_REVEALED", Lang(type.ToString().ToUpper()), 5), screen);
        Assert.Contains("[button] WAIT", screen);
        Assert.Equal(5, Hero.Experience);

        // The next roulette opens with no room picked again, and the wheel waits for a pick.
        Floor.ReplaceRoom(RoomType.Corridor, cell, null, true, false, false);
        Click(Floor.GetRoom(cell).gameObject);
        Room next = Floor.GetRoom(cell).GetConnectedRooms().First(r => r != null && r.Type == RoomType.Unknown);
        screen = Click(next.gameObject);
        Assert.Contains(Lang("SELECT_ROOM"), screen);
        Click(GameObject.Find("WHEEL"));
        Assert.Equal(RoomType.Unknown, next.Type);
        Assert.Contains("[button] ROOM_BAR", Do("wait 10"));
    }

    [Fact]
    public void TheMapShowsEveryRoomOfTheFloorWithoutRevealingTheirTypes()
    {
        Do("click PLAY");
        Hero.inventory.AddCard(Spawner.Instance.GetCardInfo("map"));
        Floor.CreateSnapshot();
        // Counts the unknown rooms before the map is used, so the test can show that the map makes
        // rooms visible without settling their types.
        int unknown = ((LevelData)Floor.GetState()).rooms.Count(r => r.type == RoomType.Unknown);

        Do("click INVENTORY");
        // CARD#7 is the first inventory slot. In ItemTests CARD#1 is the weapon slot, so the lower
        // numbers appear to hold equipment.
        Do("click CARD#7");
        string screen = Do("click ACTION2");

        Floor.CreateSnapshot();
        LevelData data = (LevelData)Floor.GetState();
        Assert.All(data.rooms, r => Assert.True(r.isVisible));
        Assert.Equal(unknown, data.rooms.Count(r => r.type == RoomType.Unknown));
        Assert.Contains(Lang("CONSOLE_MESSAGE_CHARACTER_USED_ITEM", Lang(Hero.NameLanguageKey), Lang(Spawner.Instance.GetCardInfo("map").TitleLanguageKey)), screen);
    }

    [Fact]
    public void TheExitDoorLeadsToFloorTwoAndItsEnterDoorBackToTheExitOfFloorOne()
    {
        Do("click PLAY");
        WalkTo(Floor.GetRoom(Floor.exitCell));
        Cell exit = Floor.exitCell;
        // The floor 1 layout is recorded on arrival at the exit, so the test can show that coming
        // back restores the same floor.
        string firstFloor = Layout();

        Assert.Contains("[button] PROCEED", Click(GameObject.Find("exit(Clone)")));
        string screen = Do("click PROCEED");
        Assert.Equal(2, Floor.Number);
        Assert.Equal(Floor.startCell, Hero.LocationRoom.location);
        Assert.Contains(Lang("CONSOLE_MESSAGE_FLOOR_UP", 2), screen);

        // Going down through the enter door puts the hero in the floor 1 exit cell, not the start
        // cell.
        screen = Click(GameObject.Find("enter(Clone)"));
        Assert.Equal(1, Floor.Number);
        Assert.Equal(exit, Hero.LocationRoom.location);
        Assert.Contains(Lang("CONSOLE_MESSAGE_FLOOR_DOWN", 1), screen);
        Assert.Equal(firstFloor, Layout());
    }

    [Fact]
    public void TheExitDoorOfTheLastFloorWinsAndDeletesTheSave()
    {
        Do("click PLAY");
        // Floors are skipped directly up to the next-to-last one, and only the last floor change
        // goes through the exit door.
        while (Floor.Number < Game.MaxLevel - 1)
            Game.NextLevel();
        // The last floor is reached through the end-level screen, which has no next floor to show.
        WalkTo(Floor.GetRoom(Floor.exitCell));
        Click(GameObject.Find("exit(Clone)"));
        Assert.Contains("[button] WAIT", Do("click PROCEED"));
        Assert.Equal(Game.MaxLevel, Floor.Number);
        WalkTo(Floor.GetRoom(Floor.exitCell));
        // The save file has to exist before the final exit, so that its removal can be seen
        // afterwards.
        Assert.True(File.Exists(Path.Combine(dataDir, "game.dat")));

        string screen = Click(GameObject.Find("exit(Clone)"));

        // The screen shows the victory text with its line breaks rendered as " | ", so the
        // expected text is rewritten the same way.
        Assert.Contains(Lang("MESSAGE_VICTORY", 100).Replace("\n", " | "), screen);
        Assert.False(File.Exists(Path.Combine(dataDir, "game.dat")));
        screen = Do("click " + Lang("QUIT"));
        Assert.Contains("[button] PLAY", screen);
        Assert.DoesNotContain("[button] CONTINUE", screen);
    }

    [Fact]
    public void ASecondChanceRollStoppedWhileTheFirstRoomFadesOutShowsItsOwnRoom()
    {
        Do("click PLAY");
        // Three skill points cover Fortune and then Second Chance, which is learned after it in
        // this order.
        Hero.SkillPoints = 3;
        Do("click SKILLS");
        Do("click SKILL_FORTUNE");
        Do("click LEARN");
        Do("click SKILL_SECONDCHANCE");
        Do("click LEARN");
        Do("click CLOSE");
        Click(Hero.LocationRoom.GetConnectedRooms()[0].gameObject);
        Do("click " + Lang("CORRIDOR"));
        RoomRolledPopup rolled = Scene.Get<RoomRolledPopup>(Scene.Get<RouletteUI>(Game.roulette, "rouletteUI"), "roomRolledPopup");
        // Every simulated mouse press below hits the wheel because it stays hovered.
        Input.hoveredObject = GameObject.Find("WHEEL");

        Input.PressMouseButton();
        // Frames are stepped one at a time until the first roll's popup is shown, so the second
        // press comes right after the first result.
        while (!rolled.gameObject.activeSelf)
            PlayerLoop.Frame();
        // The second roll starts at once and is stopped once the first room has begun to fade out.
        Input.PressMouseButton();
        PlayerLoop.Run(1.3f);
        Input.PressMouseButton();

        string screen = Do("wait 1");
        Assert.True(rolled.gameObject.activeSelf);
        // The popup has to name the room of the last roll, as held in Roulette.rolledRoom.
        Assert.Contains(Lang(Roulette.rolledRoom.ToString().ToUpper()), screen);
    }

    [Fact]
    public void MiningWithAPickaxeDigsACaveOneWayDownAndTwoWaySideways()
    {
        Do("click PLAY");
        // One skill point is enough for Mine, which together with the equipped pickaxe makes the
        // MINE action available.
        Hero.SkillPoints = 1;
        Do("click SKILLS");
        Do("click SKILL_MINE");
        Do("click LEARN");
        Do("click CLOSE");
        Hero.inventory.Equip(Hero.inventory.AddCard(Spawner.Instance.GetCardInfo("pickaxe")));
        Room start = Hero.LocationRoom;
        // Cell(0, -1) is the cell directly below the start, and the assertion that follows checks
        // that no room exists there yet.
        Cell below = start.location + new Cell(0, -1);
        Assert.Null(Floor.GetRoom(below));
        int turn = Game.TurnNumber;

        Do("click MINE");
        string screen = Click(MineMark(below));

        Assert.Equal(RoomType.Cave, Floor.GetRoom(below).Type);
        Assert.Contains("CaveRoom(Clone)", screen);
        RoomConnection shaft = start.GetConnection(below);
        // The new shaft starts from the hero's room and is not bilateral, so it can only be used
        // going down.
        Assert.Equal(start.location, shaft.FromLocation);
        Assert.False(shaft.IsBilateral);
        Assert.Equal(turn + 1, Game.TurnNumber);

        // Any valid mining cell on the start row counts as sideways, and a passage dug there has
        // to be bilateral.
        Cell side = Game.ValidMiningLocations().First(c => c.y == start.location.y);
        Do("click MINE");
        Click(MineMark(side));
        Assert.True(start.GetConnection(side).IsBilateral);
    }

    [Fact]
    public void TheLeverUnlocksTheLockedPassageBesideIt()
    {
        Do("click PLAY");
        // Inactive children are searched as well, so a lever room is found even when it is not yet
        // shown.
        Room leverRoom = Game.levelGenerator.levelHolder.GetComponentsInChildren<Room>(true).First(r => r.GetComponentInChildren<LeverItem>(true) != null);
        WalkTo(leverRoom);
        // Single asserts that the lever room has exactly one locked passage, and the room behind
        // it is the one the lever opens.
        RoomConnection locked = leverRoom.roomConnections.Single(c => c.IsLocked);
        Room treasury = locked.ToRoom;
        Assert.False(treasury.IsVisible);

        Click(leverRoom.GetComponentInChildren<LeverItem>().gameObject);
        Assert.False(locked.IsLocked);
        Assert.True(treasury.IsVisible);
        Click(treasury.gameObject);

        Assert.Same(treasury, Hero.LocationRoom);
    }

    [Fact]
    public void RoulettePicksRaiseTheChanceByLuckUpToAllAndRoomCardsOffTheFloorGetBars()
    {
        Do("click PLAY");
        // Taking the Shop out of the base chances means the shop only gets a bar from the room
        // card held in the inventory. The bar shows x1 with 0%.
        Floor.Description.baseRoomProbabilities.RemoveAll(p => p.roomType == RoomType.Shop);
        Hero.inventory.AddCard(Spawner.Instance.GetCardInfo("shoproom"));
        Hero.inventory.AddCard(Spawner.Instance.GetCardInfo("corridorroom"));
        Click(Hero.LocationRoom.GetConnectedRooms()[0].gameObject);
        Assert.Equal(Lang("SHOP") + " x1 0%", Bar(Lang("SHOP")));
        Assert.Equal(Lang("LIBRARY") + " - 10%", Bar(Lang("LIBRARY")));

        // Luck 10: 30% becomes 33%, the others share the remaining 67%.
        Do("click " + Lang("CORRIDOR"));
        Assert.Equal(Lang("CORRIDOR") + " x1 33%", Bar(Lang("CORRIDOR")));
        Assert.Equal(Lang("LIBRARY") + " - 9.6%", Bar(Lang("LIBRARY")));

        // The room card adds 25 luck.
        string screen = Do("click USE_CARD");
        Assert.Contains(Lang("LUCK") + ": 35% (+25)", screen);
        Assert.Equal(Lang("CORRIDOR") + " - 40.5%", Bar(Lang("CORRIDOR")));
        Assert.Equal(Lang("LIBRARY") + " - 8.5%", Bar(Lang("LIBRARY")));

        // A bonus this large pushes the corridor past 100%, which is shown capped at 100%, and the
        // other rooms fall to 0%.
        Game.roulette.CardsBonusLuck = 300;
        Do("click " + Lang("CORRIDOR"));
        Assert.Equal(Lang("CORRIDOR") + " - 100%", Bar(Lang("CORRIDOR")));
        Assert.Equal(Lang("LIBRARY") + " - 0%", Bar(Lang("LIBRARY")));

        // A room that is not on the floor cannot be picked: the wheel asks for a room again.
        Assert.Contains(Lang("SELECT_ROOM"), Do("click " + Lang("SHOP")));
    }

    [Fact]
    public void EveryFloorHasItsStartAndExitRoomsJoinedByAPath()
    {
        Do("click PLAY");
        // Walks every floor in turn and checks it right after NextLevel. The hero has to stand in
        // the start room, and only floors above 1 have a door in it.
        for (int number = 1; number <= Game.MaxLevel; number++)
        {
            Assert.Equal(number, Floor.Number);
            Room start = Floor.GetRoom(Floor.startCell), exit = Floor.GetRoom(Floor.exitCell);
            Assert.Same(start, Hero.LocationRoom);
            Assert.Equal(number > 1, start.GetComponentInChildren<DoorItem>(true) != null);
            Assert.NotNull(exit.GetComponentsInChildren<DoorItem>(true).Single(d => d.name == "exit(Clone)"));
            Assert.NotNull(Route(start, exit));
            if (number < Game.MaxLevel)
                Game.NextLevel();
        }
    }
}
