/// <summary>
/// Three card kinds, numbered 0 to 2 in declaration order.
/// </summary>
public enum CardType
{
    Room,
    Equipment,
    Consumable
}
