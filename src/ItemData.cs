using System;

/// <summary>
/// Saved state of an item in a room slot.
/// </summary>
[Serializable]
public class ItemData : IData
{
    public string prefabName { get; set; }

    public int orderInLayer;
    public bool isUsed;
    public int spawnTurnNum;
}
