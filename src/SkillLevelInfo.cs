using System;

/// <summary>
/// What one level of a skill costs and gives. Success chance and cooldown matter for active skills.
/// </summary>
[Serializable]
public class SkillLevelInfo
{
    public int pointsPrice;
    public float successChance;
    public int coolDown;
    public StatModifier[] statModifiers = new StatModifier[0];
}
