using System;

/// <summary>
/// Expected content of one chest on a level: cards by id and by card type, the value of the cards
/// at their recycle price, and the gold.
/// </summary>
[Serializable]
public class LootStat
{
    public StrFloatDictionary lootItemsNumber = new StrFloatDictionary();
    public StrFloatDictionary lootCategoryNumber = new StrFloatDictionary();
    public float lootValue;
    public float goldValue;
}
