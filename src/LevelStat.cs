/*
 * Serializable per-floor averages: player stats, floor size, the experience, food, gold and loot
 * expected from rooms and from enemies, enemy counts and kill costs, and overall totals. It is
 * plain data with no logic.
 */
using System;

/// <summary>
/// Balance estimate of a floor, filled by LevelDescription.CalculateStats.
/// </summary>
[Serializable]
public class LevelStat
{
    public AttackerStat playerStat;
    public int levelSize;
    public float experienceFromRevealedRooms;
    public StrFloatDictionary lootNumber;
    public StrFloatDictionary lootCategoryNumber;
    public float foodFromRooms;
    public float lootValue;
    public float goldFromRooms;
    public float enemiesNum;
    public float enemyTurnsToKill;
    public float enemyDamagePerLife;
    public float experienceFromEnemies;
    public float goldFromEnemies;
    public float foodPerRoom;
    public float totalExperience;
    public float totalValue;
}
