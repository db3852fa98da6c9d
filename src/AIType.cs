/// <summary>
/// Enumerates four named behaviours; with no explicit values, they number 0 to 3.
/// </summary>
public enum AIType
{
    PunchAndStab,
    Retreat,
    Heal,
    RoarAndSwitch
}
