/// <summary>
/// Nine stat kinds numbered 0 to 8; MaxHealth is the default.
/// </summary>
public enum StatType
{
    MaxHealth,
    Damage,
    Defence,
    CritChance,
    CritMultiplier,
    Evasion,
    Accuracy,
    Luck,
    Capacity
}
