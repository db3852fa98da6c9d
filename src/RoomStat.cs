/*
 * A serializable bundle of five float room measures and two StrFloatDictionary tallies.
 */
using System;

[Serializable]
public struct RoomStat
{
    public float foodAmount;
    public float lightLevel;
    public float lootValue;
    public float goldAmount;
    public float totalValue;
    public StrFloatDictionary lootNumber;
    public StrFloatDictionary lootCategoryNumber;
}
