/// <summary>
/// Two modes, Level and Battle, with implicit values 0 and 1.
/// </summary>
public enum ConsoleType
{
    Level,
    Battle
}
