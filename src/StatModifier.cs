using System;
using SmartLocalization;

/// <summary>
/// One change of one stat: a flat value added, or a multiplier applied after the flat values.
/// </summary>
[Serializable]
public class StatModifier
{
    public StatType statType;
    public bool isMultiplier;
    public float value;

    /// <summary>
    /// Reads like "+5 Damage", "x1.5 Damage" or "+10% Evasion", with the localized stat name.
    /// </summary>
    public override string ToString()
    {
        bool isPercent = statType == StatType.Accuracy || statType == StatType.CritChance || statType == StatType.Luck || statType == StatType.Evasion;
        return (isMultiplier ? "x" : value > 0 ? "+" : string.Empty) + value + (isPercent && !isMultiplier ? "%" : string.Empty) + " " +
            LanguageManager.Instance.GetTextValue(statType.ToString().ToUpper());
    }
}
