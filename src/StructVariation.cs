using System;
using System.Collections.Generic;

/// <summary>
/// One layout of a struct, in cells local to its anchor (0, 0).
/// </summary>
[Serializable]
public class StructVariation
{
    public List<RoomData> rooms = new List<RoomData>();
    public List<ConnectionData> connections = new List<ConnectionData>();
    /// <summary>
    /// Connections from the struct's rooms to the rooms around it.
    /// </summary>
    public List<ConnectionData> exitConnections = new List<ConnectionData>();

    /// <summary>
    /// Mirrors a local cell about the anchor.
    /// </summary>
    public Cell InvertLocalCell(Cell cell, bool isInvertedHorizontal, bool isInvertedVertical)
    {
        return new Cell(isInvertedHorizontal ? -cell.x : cell.x, isInvertedVertical ? -cell.y : cell.y);
    }
}
