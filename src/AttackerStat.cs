/*
 * Combat stats where Dps weights crits, so 10 damage, 20% chance and ×2 gives 12.
 */
using System;

[Serializable]
public struct AttackerStat
{
    public float damage;
    public float critChance;
    public float critMultiplier;
    public float defence;
    public float evasion;
    public float Dps => damage * (1 + critChance / 100 * (critMultiplier - 1));
}
