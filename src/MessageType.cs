/// <summary>
/// Seven message categories numbered 0 to 6; Regular is the default.
/// </summary>
public enum MessageType
{
    Regular,
    Negative,
    Positive,
    Good,
    Bad,
    Neutral,
    DontCare
}
