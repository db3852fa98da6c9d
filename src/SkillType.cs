/// <summary>
/// Twenty skill kinds, numbered 0 to 19 in order; None is the zero default.
/// </summary>
public enum SkillType
{
    None,
    Attack,
    Retreat,
    Switch,
    Roar,
    Mine,
    Lightweight,
    Fast,
    Punch,
    Bleed,
    NightVision,
    DeepVision,
    Dodger,
    Strong,
    Assassin,
    Fortune,
    Trader,
    Discoverer,
    SecondChance,
    Undead
}
