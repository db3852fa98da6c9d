/*
 * Serializable enemy snapshot: current and previous room cells, the full set of combat stats, its
 * inventory and its statuses, on top of the shared character data.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class EnemyData : CharacterData
{
    public Cell currentRoomLocation;
    public Cell previousRoomLocation;
    public float health;
    public float maxHealth;
    public float damage;
    public float defence;
    public float critChance;
    public float critMultiplier;
    public float evasion;
    public float accuracy;
    public InventoryData inventory;
    public List<StatusData> statuses = new List<StatusData>();
}
