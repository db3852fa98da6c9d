/*
 * Serializable battle state: a prefab name and whether the player's side and the enemy's side have
 * used an item.
 */
using System;

[Serializable]
public class BattleData : IData
{
    public string prefabName { get; set; }

    public bool isItemUsed;
    public bool isEnemyItemUsed;
}
