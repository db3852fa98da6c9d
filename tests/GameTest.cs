using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game through the same start as the program, with its data folder in a temporary
/// directory, and drives it through the console front as a player would.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataDir;

    protected GameTest()
    {
        dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataDir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        PlayerLoop.Reset();
        UnityEngine.Random.InitState(1);
        GameStart.Build();
    }

    protected string Do(string command)
    {
        return ConsoleFront.Execute(command);
    }

    /// <summary>
    /// Clicks a world object with the mouse, as the front's numbered click does, and returns the screen.
    /// </summary>
    protected string Click(GameObject target)
    {
        Input.hoveredObject = target;
        Input.PressMouseButton();
        return Do("wait 1.5");
    }

    protected static Item Prefab(string name) => PrefabManager.Instance.GetPrefab(name).GetComponent<Item>();

    /// <summary>
    /// Builds a revealed room of the type, with only the given items, in place of the room or of an
    /// unknown room next to the player's.
    /// </summary>
    protected Room Build(RoomType type, bool enemy, Room at, params string[] items)
    {
        at = at ?? GameManager.Instance.ActivePlayer.LocationRoom.GetConnectedRooms().First(room => room.Type == RoomType.Unknown);
        return GameManager.Instance.CurrentLevel.ReplaceRoom(type, at, items.Select(Prefab).ToArray(), true, enemy, false);
    }

    /// <summary>
    /// Builds a room with the next-floor door next to the player, walks in and opens the door.
    /// </summary>
    protected string EndOfFloor()
    {
        Room exit = Build(RoomType.Corridor, false, null, "exit");
        Click(exit.gameObject);
        return Click(exit.GetComponentInChildren<DoorItem>().gameObject);
    }

    /// <summary>
    /// Builds the game again on the same data folder, as a second run of the program would.
    /// </summary>
    protected void Restart()
    {
        PlayerLoop.Reset();
        GameStart.Build();
    }

    public void Dispose()
    {
        string[] errors = Debug.errors.ToArray();
        PlayerLoop.Reset();
        Assert.Empty(errors);
        try { Directory.Delete(dataDir, true); } catch (IOException) { }
    }
}
