/*
 * Serializable pair of a skill type and its learned level.
 */
using System;

[Serializable]
public class LearnedSkill
{
    public SkillType type;
    public int level;

    public LearnedSkill(SkillType type, int level)
    {
        this.type = type;
        this.level = level;
    }
}
