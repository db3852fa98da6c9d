/// <summary>
/// Fourteen room kinds; Unknown is zero, and NULL and Default are ordinary members.
/// </summary>
public enum RoomType
{
    Unknown,
    Corridor,
    Treasury,
    Bedroom,
    Chapel,
    Stockpile,
    Prison,
    Library,
    Shop,
    Cave,
    Kitchen,
    Arsenal,
    NULL,
    Default
}
