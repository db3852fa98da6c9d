using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A group of rooms placed on a floor as one piece. An inline struct gives new types to rooms
/// that already stand; any other struct builds new rooms on free cells next to its anchor.
/// </summary>
public class LevelStructInfo : ScriptableObject
{
    public bool isInline;
    public bool allowAlignStructsOnTop;
    public bool allowInlineStructsOnTop;
    public List<StructVariation> structVariations = new List<StructVariation>();

    /// <summary>
    /// Every variation and mirroring whose rooms fit when anchored at the cell.
    /// </summary>
    public List<StructPosition> TryFit(Cell cell, Level level, List<Cell> forbiddenCells)
    {
        List<StructPosition> result = new List<StructPosition>();
        for (int i = 0; i < structVariations.Count; i++)
        {
            for (int inversion = 0; inversion < 4; inversion++)
            {
                StructPosition position = new StructPosition { location = cell, variationIndex = i, isInvertedHorizontal = inversion % 2 == 1, isInvertedVertical = inversion > 1 };
                if (structVariations[i].rooms.TrueForAll(room => Fits(structVariations[position.variationIndex].InvertLocalCell(room.location, position.isInvertedHorizontal, position.isInvertedVertical) + cell, level, forbiddenCells)))
                {
                    result.Add(position);
                }
            }
        }
        return result;
    }

    bool Fits(Cell cell, Level level, List<Cell> forbiddenCells)
    {
        if (forbiddenCells.Contains(cell))
        {
            return false;
        }
        // Inline structs leave the start and exit rooms, with their doors, as they are.
        if (isInline)
        {
            return level.GetRoom(cell) != null && cell != level.startCell && cell != level.exitCell;
        }
        return level.GetRoom(cell) == null && cell.x >= 0 && cell.y >= 0 && cell.x < level.Size.x && cell.y < level.Size.y;
    }
}
