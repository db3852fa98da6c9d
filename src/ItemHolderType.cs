/// <summary>
/// Four holder kinds; Floor is first, so it is the zero default.
/// </summary>
public enum ItemHolderType
{
    Floor,
    Wall,
    Decoration,
    EntireRoom
}
