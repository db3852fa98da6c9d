using System;

/// <summary>
/// Saved state of a connection between two cells; also a connection of a struct layout.
/// </summary>
[Serializable]
public class ConnectionData : IData
{
    public string prefabName { get; set; }

    public Cell from;
    public Cell to;
    public bool isBilateral;
    public bool isLocked;
    public bool isLockable;
    public bool isBlock;
}
