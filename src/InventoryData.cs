/*
 * Serializable inventory: the held cards, the money and a prefab name.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class InventoryData : IData
{
    public string prefabName { get; set; }

    public List<CardData> cards = new List<CardData>();
    public int money;
}
