/// <summary>
/// A place where a struct fits: its anchor cell, the variation and how it is mirrored.
/// </summary>
public struct StructPosition
{
    public Cell location;
    public int variationIndex;
    public bool isInvertedHorizontal;
    public bool isInvertedVertical;
}
