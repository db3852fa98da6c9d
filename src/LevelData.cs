using System;
using System.Collections.Generic;

/// <summary>
/// Saved state of a floor: its rooms and the connections between them.
/// </summary>
[Serializable]
public class LevelData : IData
{
    public string prefabName { get; set; }

    public int number;
    public Cell startCell;
    public Cell exitCell;
    public List<RoomData> rooms = new List<RoomData>();
    public List<ConnectionData> connections = new List<ConnectionData>();

    /// <summary>
    /// The share of rooms that have been seen, from 0 to 1.
    /// </summary>
    public float GetLevelDiscoveredSize()
    {
        return rooms.FindAll(room => room.isVisible).Count / (float)rooms.Count;
    }
}
