using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static description of a skill; levels are 1-based, skillLevels[0] being level 1.
/// </summary>
public abstract class SkillInfo : ScriptableObject
{
    public string id;
    public SkillType type;
    public Sprite pic;
    public Color picColor = Color.white;
    [SerializeField] protected bool isAffectingBattle;
    public List<SkillLevelInfo> skillLevels = new List<SkillLevelInfo>();

    public virtual bool IsSkillActive { get { return false; } }
    public bool IsAffectingBattle { get { return isAffectingBattle; } }
    public int MaxLevel { get { return skillLevels.Count; } }

    public string NameLanguageKey { get { return "SKILL_NAME_" + id.ToUpper(); } }
    public string DescriptionLanguageKey { get { return "SKILL_DESCRIPTION_" + id.ToUpper(); } }

    public string LevelDescriptionLanguageKey(int level)
    {
        return "SKILL_LEVEL_DESCRIPTION_" + id.ToUpper() + "_" + level;
    }

    /// <summary>
    /// 0 past the last level, which has nothing left to learn.
    /// </summary>
    public int SkillPointsNeeded(int level)
    {
        return level > MaxLevel ? 0 : skillLevels[level - 1].pointsPrice;
    }

    /// <summary>
    /// Null when the level does not change the stat.
    /// </summary>
    public StatModifier GetStatModifier(StatType statType, int level)
    {
        foreach (StatModifier modifier in skillLevels[level - 1].statModifiers)
        {
            if (modifier.statType == statType)
                return modifier;
        }

        return null;
    }
}
