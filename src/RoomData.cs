using System;
using System.Collections.Generic;

/// <summary>
/// Saved state of a room; also a room of a struct layout.
/// </summary>
[Serializable]
public class RoomData : IData
{
    public string prefabName { get; set; }

    public RoomType type;
    public Cell location;
    public bool isVisible;
    public bool isInverted;
    public int spriteNum;
    public CharacterData character;
    public List<ItemData> items = new List<ItemData>();
}
