/*
 * A serializable pair of an experience threshold and its StatModifier array.
 */
using System;

[Serializable]
public struct PlayerLevel
{
    public int experienceNeeded;
    public StatModifier[] statModifiers;
}
