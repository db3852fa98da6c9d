/*
 * Provides values that can vary per level number: LevelProperties returns the value of the first
 * override entry whose levelNums list contains the requested level, or its default otherwise. The
 * closed subclasses pair each entry type with its value type for float, item-probability, loot and
 * shop-weight properties.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class FloatLevelProperties : LevelProperties<LevelFloat, float> { }

[System.Serializable]
public class ItemProbabilityLevelProperties : LevelProperties<LevelItemProbability, ItemProbability[]> { }

[System.Serializable]
public class LevelFloat : LevelObject<float> { }

[System.Serializable]
public class LevelItemProbability : LevelObject<ItemProbability[]> { }

[System.Serializable]
public class LevelLoot : LevelObject<Loot> { }

[System.Serializable]
public class LevelObject<T>
{
    public int[] levelNums;
    public T value;

    /// <summary>
    /// Linear scan over the listed level numbers; an empty array matches no level.
    /// </summary>
    public bool HasLevel(int levelNum)
    {
        foreach (var num in levelNums)
        {
            if (levelNum == num)
            {
                return true;
            }
        }
        return false;
    }
}

[System.Serializable]
public class LevelProperties<T1, T2> where T1 : LevelObject<T2>
{
    [SerializeField]
    private T2 defaultValue = default;
    [SerializeField]
    private List<T1> overrideProperties = default;

    /// <summary>
    /// The first matching entry wins, so list order decides between entries that list the same
    /// level, and later duplicates are ignored.
    /// </summary>
    public T2 GetProperty(int levelNum)
    {
        foreach (var property in overrideProperties)
        {            
            if (property.HasLevel(levelNum))
            {
                return property.value;
            }
        }

        return defaultValue;
    }
}

[System.Serializable]
public class LevelShopInfoWeight : LevelObject<ShopInfoWeight[]> { }

[System.Serializable]
public class LootLevelProperties : LevelProperties<LevelLoot, Loot> { }

[System.Serializable]
public class ShopInfoWeightLevelProperties : LevelProperties<LevelShopInfoWeight, ShopInfoWeight[]> { }
