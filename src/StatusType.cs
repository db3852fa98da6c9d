/// <summary>
/// Six status effects, numbered 0 to 5 in declaration order.
/// </summary>
public enum StatusType
{
    NeedRest,
    Tired,
    Stunned,
    Bleeding,
    BadVision,
    Blessed
}
