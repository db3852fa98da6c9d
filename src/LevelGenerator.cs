/*
 * Builds a grid level from a seed. It picks start and exit cells in opposite corner regions and
 * lays a main path of rooms between them. It then adds an optional second main path, short side
 * paths above existing paths, extra upward links, predefined structs, blocked connections, caves
 * and pregenerated room types, and finally tiles a randomized background behind everything. All
 * randomness comes from UnityEngine.Random: the public GenerateLevel seeds it with seed divided by
 * the level number and restores the caller's state afterwards. Paths are lists of adjacent cells
 * made by StraightCells and chained through waypoints by HarmonicPath and RandomPath, and
 * GeneratePath turns them into rooms and connections. LoadLevel instead rebuilds rooms from saved
 * LevelData and only regenerates the background.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using UnityEngine.Rendering;

public class LevelGenerator : MonoBehaviour
{
    /// <summary>
    /// Size of one room in the units the background is measured in; GenerateBackground multiplies
    /// the level size in rooms by these to find how far the tiles must reach.
    /// </summary>
    public const int ROOM_STEP_X = 250;
    public const int ROOM_STEP_Y = 150;

    /// <summary>
    /// Passed to Level.Expand as the very last step, after every path, struct and room replacement
    /// has been made in unexpanded coordinates.
    /// </summary>
    const int LEVEL_EXPAND_VALUE = 2;

    [HideInInspector]
    public GameObject levelHolder;

    /// <summary>
    /// Common background tiles. Element 0 also fixes the tile spacing for the whole grid, so every
    /// sprite here and in rareBackgroundSprites is laid out on that one size.
    /// </summary>
    [SerializeField]
    Sprite[] backgroundSprites;
    /// <summary>
    /// Alternative tiles mixed into the grid; must hold at least one sprite whenever the rare
    /// branch can be taken.
    /// </summary>
    [SerializeField]
    Sprite[] rareBackgroundSprites;
    [SerializeField]
    Transform backgroundHolder;

    /// <summary>
    /// Pool of tile renderers under backgroundHolder, reused across calls; GenerateBackground sizes
    /// it for the current tile count and fills only the active entries.
    /// </summary>
    List<SpriteRenderer> backgroundRenderers = new List<SpriteRenderer>();

    /// <summary>
    /// Tiles the area from 6 rooms left of and 10 rooms below the level to 6 rooms right of and 10
    /// rooms above it, plus one tile of margin, with random sprites. The generator is reseeded with
    /// seed and its earlier state put back at the end, so the tiles depend only on seed and size.
    /// Example: 100 x 100 tiles at scale 1 and size (10, 8) give cells (-16, -16) to (41, 28), that
    /// is 58 x 45 = 2610 tiles.
    /// </summary>
    void GenerateBackground(Vector2 size, int seed)
    {
        var state = UnityEngine.Random.state;
        UnityEngine.Random.InitState(seed);
        // Tile size comes from the sprite rect in pixels; the cell range divides by it times the
        // holder's scale, while positions below multiply by it unscaled because they are local to
        // the holder.
        var backgroundTileSize = backgroundSprites[0].rect.size;

        Vector2 backgroundFirstCellCoords = new Vector2(-ROOM_STEP_X * 6, -ROOM_STEP_Y * 10);
        Vector2 backgroundSecondCellCoords = new Vector2(size.x * ROOM_STEP_X + ROOM_STEP_X * 6, size.y * ROOM_STEP_Y + ROOM_STEP_Y * 10);

        Cell firstCell = new Cell((int)(backgroundFirstCellCoords.x / (backgroundTileSize.x * backgroundHolder.localScale.x) - 1),
        (int)(backgroundFirstCellCoords.y / (backgroundTileSize.y * backgroundHolder.localScale.y)) - 1);

        Cell secondCell = new Cell((int)(backgroundSecondCellCoords.x / (backgroundTileSize.x * backgroundHolder.localScale.x) + 1),
        (int)(backgroundSecondCellCoords.y / (backgroundTileSize.y * backgroundHolder.localScale.y)) + 1);

        Utility.NormalizeItemsPool(ref backgroundRenderers, backgroundHolder, (secondCell.x - firstCell.x + 1) * (secondCell.y - firstCell.y + 1));

        // i walks the tile indices downward; each active renderer takes the next one, so inactive
        // pool entries are skipped without using up an index.
        int i = (secondCell.x - firstCell.x + 1) * (secondCell.y - firstCell.y + 1) - 1;
        foreach (var x in backgroundRenderers)
        {
            if (!x.gameObject.activeSelf)
            {
                continue;
            }
            // Range(0, 4) excludes 4, so a rare sprite is chosen with a 1 in 4 chance.
            if (UnityEngine.Random.Range(0, 4) == 0)
            {
                x.sprite = rareBackgroundSprites[UnityEngine.Random.Range(0, rareBackgroundSprites.Length)];
            }
            else
            {
                x.sprite = backgroundSprites[UnityEngine.Random.Range(0, backgroundSprites.Length)];
            }
            x.sortingOrder = -50;
            // Indices map column by column: column = i / height and row = i % height, both offset
            // by firstCell. With height 45, i = 100 lands at column 2, row 10, which is cell (-14,
            // -6).
            x.transform.localPosition = new Vector3((i / (secondCell.y - firstCell.y + 1) + firstCell.x) * backgroundTileSize.x, (i % (secondCell.y - firstCell.y + 1) + firstCell.y) * backgroundTileSize.y);
            i--;
            // Stops once every tile index is used, leaving any further renderers as they were.
            if (i < 0)
            {
                break;
            }
        }

        // Restores the generator so the caller continues its own sequence as if no background had
        // been drawn.
        UnityEngine.Random.state = state;
    }

    /// <summary>
    /// Rebuilds a level from saved LevelData rather than generating it: start, exit and rooms are
    /// used as stored, so no layout randomness is drawn, and only the background comes from the
    /// seed.
    /// </summary>
    public Level LoadLevel(LevelData levelData, LevelDescription levelDescription, int seed)
    {
        // Derives the background seed the same way GenerateLevel does; integer division, so a
        // levelData.number of 0 throws DivideByZeroException.
        seed /= levelData.number;
        Level level = new Level(levelData.startCell, levelData.exitCell, levelDescription.dimensionX + 4, levelDescription.dimensionY + 4, levelData.number, levelDescription); // +4 is fields for background and extra tiles

        foreach (var x in levelData.rooms)
        {
            // Each stored room is recreated at its saved location with its saved type; no items
            // are passed and the remaining flags are the same for every room.
            level.GenerateRoom(x.type, x.location, null, false, false, true, false, false);
        }

        GenerateBackground(level.Size, seed);

        return level;
    }

    /// <summary>
    /// Generates a new level deterministically from seed and levelNumber. The caller's random state
    /// is saved, the generator is seeded with seed / levelNumber, and the saved state is restored
    /// before returning. Every layout decision draws from this one sequence, so adding, removing or
    /// reordering a Random call anywhere in the private GenerateLevel or its helpers changes every
    /// later layout for the same seed.
    /// </summary>
    public Level GenerateLevel(int levelNumber, LevelDescription levelDescription, int seed)
    {
        // Integer division: seed 1000 gives 500 for level 2 and 333 for level 3; levelNumber 0
        // throws.
        seed /= levelNumber;

        var state = UnityEngine.Random.state;
        UnityEngine.Random.InitState(seed);

        var level = GenerateLevel(levelNumber, levelDescription);

        // GenerateBackground reseeds with the same value, so the background does not depend on how
        // many draws the layout consumed.
        GenerateBackground(level.Size, seed);

        UnityEngine.Random.state = state;

        return level;
    }

    /// <summary>
    /// Walks the cells in order, creating missing rooms as Unknown and linking each cell to the
    /// previous one with a two-way passage.
    /// </summary>
    void GeneratePath(Path path, Level level)
    {
        Room prevRoom = null;
        foreach (var x in path.cells)
        {
            if (level.GetRoom(x) == null)
            {
                // Existing rooms, including ones from earlier paths, are kept and only linked,
                // which is how crossing paths join each other.
                level.GenerateRoom(RoomType.Unknown, x);
            }
            // Back-to-back equal cells occur where path segments meet or where the exit is
            // appended again; skipping them means a room is never connected to its own cell.
            if (prevRoom != null && prevRoom.location != x)
            {
                level.GenerateConnection(prevRoom.location, x, true);
            }
            prevRoom = level.GetRoom(x);
        }
    }

    /// <summary>
    /// Builds the rooms of a short path, then links its first and last cells to the cells directly
    /// below. Short paths are laid one row above existing path cells, so these two links join both
    /// ends back to the path cells they grew from. The links pass false as the third argument,
    /// where GeneratePath passes true for links along the path.
    /// </summary>
    void GenerateAdditionalPath(Path path, Level level)
    {
        GeneratePath(path, level);
        level.GenerateConnection(path.cells[0], new Cell(path.cells[0].x, path.cells[0].y - 1), false);
        level.GenerateConnection(path.cells[path.cells.Count - 1], new Cell(path.cells[path.cells.Count - 1].x, path.cells[path.cells.Count - 1].y - 1), false);
    }

    /// <summary>
    /// Runs the layout phases in a fixed order on the already-seeded generator: start and exit
    /// choice, main path, optional second main path, short paths, upward links, start and exit
    /// rooms, structs, blocked connections, caves and pregenerated rooms, then enemy cleanup and
    /// expansion. Later phases read the rooms and connections earlier ones made, so moving a phase
    /// changes which candidates it sees.
    /// </summary>
    Level GenerateLevel(int levelNumber, LevelDescription levelDescription)
    {
        List<Cell> potentialExitCells = new List<Cell>();

        for (int x = 0; x < levelDescription.dimensionX; x++)
        {
            for (int y = 0; y < levelDescription.dimensionY; y++)
            {
                // Keeps cells in the outer thirds of both axes, the four corner regions. For
                // dimensionX = 10 the limits are 9 / 3 = 3 and 9 * 2 / 3 = 6, so x is 0..3 or
                // 6..9.
                if ((x <= (levelDescription.dimensionX - 1) / 3f || x >= (levelDescription.dimensionX - 1) * 2f / 3f)
                 && (y <= (levelDescription.dimensionY - 1) / 3f || y >= (levelDescription.dimensionY - 1) * 2f / 3f))
                {
                    potentialExitCells.Add(new Cell(x, y));
                }
            }
        }

        // The start is any corner-region cell, chosen uniformly.
        var startCell = potentialExitCells[UnityEngine.Random.Range(0, potentialExitCells.Count)];

        // Iterates backward so removals do not shift indices still to be checked. Cells whose
        // SqrMagnitude offset from start is below a quarter of dimensionX² + dimensionY² are
        // dropped; for a 10 x 10 level the threshold is 50, so a cell at squared offset 45 goes
        // and one at 72 stays.
        for (int i = potentialExitCells.Count - 1; i >= 0; i--)
        {
            if ((potentialExitCells[i] - startCell).SqrMagnitude < (levelDescription.dimensionX * levelDescription.dimensionX + levelDescription.dimensionY * levelDescription.dimensionY) * 0.25f)
            {
                potentialExitCells.Remove(potentialExitCells[i]);
            }
        }

        // The exit is drawn from the remaining far cells; at least one must survive the filter for
        // this pick.
        var exitCell = potentialExitCells[UnityEngine.Random.Range(0, potentialExitCells.Count)];

        // Waypoint bounds for the main path: one cell before the lower-left of start and exit
        // (clamped at 0), sized to their span plus 2 but at least two thirds of the level and at
        // most dimension - 1. With dimensionX = 10 and x values 1 and 8, xMin is 0 and width is
        // min(max(9, 6), 9) = 9.
        var levelCenterBounds = new Rect(new Vector2(Mathf.Max(0, Mathf.Min(startCell.x, exitCell.x) - 1), Mathf.Max(0, Mathf.Min(startCell.y, exitCell.y) - 1)),
                                                        new Vector2(Mathf.Min(Mathf.Max(Mathf.Abs(startCell.x - exitCell.x) + 2, (int)(levelDescription.dimensionX / 1.5f)),
                                                                      levelDescription.dimensionX - 1),
                                                                   Mathf.Min(Mathf.Max(Mathf.Abs(startCell.y - exitCell.y) + 2, (int)(levelDescription.dimensionY / 1.5f)),
                                                                      levelDescription.dimensionY - 1)));
        // Shifts the rect back when it overruns so yMax ends at dimensionY - 1: yMin 6 with height
        // 6 gives yMax 12 on a 10-high level, so y moves down by 3 to 3 and yMax becomes 9.
        if (levelCenterBounds.yMax >= levelDescription.dimensionY)
        {
            levelCenterBounds.y -= levelCenterBounds.yMax - levelDescription.dimensionY + 1;
        }
        if (levelCenterBounds.xMax >= levelDescription.dimensionX)
        {
            levelCenterBounds.x -= levelCenterBounds.xMax - levelDescription.dimensionX + 1;
        }


        // The final start and exit are re-chosen among the first and last sixth of the path's
        // cells; with 18 cells the start is index 0..3 and the exit index 14..17, so they need not
        // be the path's ends.
        var mainPath = HarmonicPath(startCell, exitCell, levelCenterBounds);
        startCell = mainPath.cells[UnityEngine.Random.Range(0, 1 + mainPath.cells.Count / 6)];
        exitCell = mainPath.cells[UnityEngine.Random.Range(mainPath.cells.Count - 1 - mainPath.cells.Count / 6, mainPath.cells.Count)];

        var level = new Level(startCell, exitCell, levelNumber, levelDescription);

        GeneratePath(mainPath, level);


        Path additionalMainPath = null;

        // The second main path joins the same start and exit through waypoints anywhere in the
        // level, kept off the rows the main path uses.
        if (levelDescription.additionalMainPath)
        {
            additionalMainPath = RandomPath(startCell, exitCell, new Rect(Vector2.zero, new Vector2(levelDescription.dimensionX, levelDescription.dimensionY)), mainPath);
            GeneratePath(additionalMainPath, level);
        }


        // Every short path made below; reused as candidate cells for structs, blocked connections
        // and big rooms.
        List<Path> shortPaths = new List<Path>();

        // Each iteration grows one short path above existing path cells. Candidates are path cells
        // whose upper neighbour is inside the level and still empty. The list keeps the previous
        // short path's candidates and gains main and additional path cells each time, so a new
        // short path can sprout from the latest short path but not from older ones.
        if (levelDescription.additionalPathsNum > 0)
        {
            List<Cell> possibleShortPathsStarts = new List<Cell>();
            for (int i = 0; i < levelDescription.additionalPathsNum; i++)
            {
                foreach (var x in mainPath.cells)
                {
                    if (x.y < levelDescription.dimensionY - 1 && level.GetRoom(x.x, x.y + 1) == null) //If room's up cell is free
                    {
                        possibleShortPathsStarts.Add(x);
                    }
                }

                if (additionalMainPath != null)
                {
                    foreach (var x in additionalMainPath.cells)
                    {
                        if (x.y < levelDescription.dimensionY - 1 && level.GetRoom(x.x, x.y + 1) == null)
                        {
                            possibleShortPathsStarts.Add(x);
                        }
                    }
                }

                // Removes duplicates by Cell equality, since cells shared by both main paths or by
                // a short path are added more than once.
                possibleShortPathsStarts = new HashSet<Cell>(possibleShortPathsStarts).ToList();

                // Two distinct cells are needed, one for each end of the short path.
                if (possibleShortPathsStarts.Count < 2) break;

                var start = possibleShortPathsStarts[UnityEngine.Random.Range(0, possibleShortPathsStarts.Count)];

                possibleShortPathsStarts.Remove(start);

                // With the rest sorted by distance from start, the end comes from the near-middle
                // of the list: 12 remaining cells give Range(3, 5), so index 3 or 4, neither the
                // nearest nor a far cell.
                possibleShortPathsStarts.Sort((a, b) => (a - start).SqrMagnitude.CompareTo((b - start).SqrMagnitude));

                var end = possibleShortPathsStarts[UnityEngine.Random.Range(possibleShortPathsStarts.Count / 4, possibleShortPathsStarts.Count / 3 + 1)];

                // Both ends are moved one row up onto the free cells above start and end, and the
                // L-shaped run includes both of them.
                Path shortPath = new Path(StraightCells(start + new Cell(0, 1), end + new Cell(0, 1)));

                // If the run touches any existing room, ends included, the other L shape (invert)
                // is used instead, whether or not that one is clear.
                if (shortPath.IsIntersecting(level, false, false))
                {
                    shortPath = new Path(StraightCells(start + new Cell(0, 1), end + new Cell(0, 1), false, true));
                }

                shortPaths.Add(shortPath);

                GenerateAdditionalPath(shortPath, level);

                // Replaces the candidates with this short path's free-above cells, which the next
                // iteration extends.
                possibleShortPathsStarts.Clear();
                foreach (var x in shortPath.cells)
                {
                    if (x.y < levelDescription.dimensionY - 1 && level.GetRoom(x.x, x.y + 1) == null) //If room's up cell is free
                    {
                        possibleShortPathsStarts.Add(x);
                    }
                }
            }
        }

        // Adds no rooms: links main and additional path cells to an existing room directly above
        // that is not yet connected to them.
        if (levelDescription.shortPathsNum > 0)
        {
            List<Cell> possibleBordersPathStarts = new List<Cell>();
            for (int i = 0; i < mainPath.cells.Count; i++)
            {
                var x = mainPath.cells[i];
                if (x.y + 1 < levelDescription.dimensionY && level.GetRoom(x.x, x.y + 1) != null)
                {
                    // Uses IsConnected with its default arguments, unlike the three-flag form used
                    // for blocked connections.
                    if (!level.GetRoom(x.x, x.y + 1).IsConnected(level.GetRoom(x)))
                    {
                        possibleBordersPathStarts.Add(x);
                    }
                }
            }

            if (additionalMainPath != null)
            {
                for (int i = 0; i < additionalMainPath.cells.Count; i++)
                {
                    var x = additionalMainPath.cells[i];
                    if (x.y + 1 < levelDescription.dimensionY && level.GetRoom(x.x, x.y + 1) != null)
                    {
                        if (!level.GetRoom(x.x, x.y + 1).IsConnected(level.GetRoom(x)))
                        {
                            possibleBordersPathStarts.Add(x);
                        }
                    }
                }
            }

            possibleBordersPathStarts = new HashSet<Cell>(possibleBordersPathStarts).ToList();

            for (int i = 0; i < levelDescription.shortPathsNum; i++)
            {
                if (possibleBordersPathStarts.Count == 0)
                    break;
                var start = possibleBordersPathStarts[UnityEngine.Random.Range(0, possibleBordersPathStarts.Count)];
                // The link runs from the upper room down to the path cell; the third argument is
                // true or false with even odds, since Range(0, 2) yields 0 or 1.
                level.GenerateConnection(start + new Cell(0, 1), start, UnityEngine.Random.Range(0, 2) == 0 ? false : true);
                // Removed so the same pair cannot be linked twice.
                possibleBordersPathStarts.Remove(start);
            }
        }

        // Start and exit rooms overwrite the path rooms at those cells; the start gets the enter
        // item only from level 2 on, while the exit always gets the exit item.
        level.ReplaceRoom(levelDescription.StartRoomType, startCell, levelNumber > 1 ? new Item[] { PrefabManager.Instance.enterItemPrefab } : null, false, false, true, false, true);
        level.ReplaceRoom(levelDescription.ExitRoomType, exitCell, new Item[] { PrefabManager.Instance.exitItemPrefab }, false, true, true, false, false, true);


        // Cells of placed non-inline structs; anchor cells for later entries with
        // isOnGeneratedStructs and candidates for caves and themed rooms.
        List<Cell> fittedStructLocations = new List<Cell>();
        // Handed to TryFit for non-inline structs; filled from structs whose
        // allowAlignStructsOnTop is false.
        List<Cell> inlineStructsLocations = new List<Cell>();
        // Handed to TryFit for inline structs; filled from structs whose allowInlineStructsOnTop
        // is false, and also excluded from caves and themed rooms.
        List<Cell> inlineStructNotAlignedLocations = new List<Cell>();


        // Entries run in list order, so an entry can anchor on, or be restricted by, structs
        // placed by earlier entries.
        foreach (var x in levelDescription.structProbabilities)
        {
            // Quantity is minQuantity plus one for each of the maxQuantity - minQuantity trials
            // that succeeds with probability percent. Min 1, max 4, probability 50 gives 1 to 4
            // with an average of 2.5; probability 100 always gives the maximum and 0 the minimum.
            int structQuantity = x.minQuantity;
            for (int i = 0; i < x.maxQuantity - x.minQuantity; i++)
            {
                if (UnityEngine.Random.Range(0, 100) < x.probability)
                {
                    structQuantity++;
                }
            }

            for (int i = 0; i < structQuantity; i++)
            {
                // Anchor cells are rebuilt for each copy, so with isOnGeneratedStructs a copy can
                // anchor on one placed just before it.
                var fittingCells = new List<Cell>();
                if (x.isOnMainPath)
                {
                    fittingCells.AddRange(mainPath.cells);
                }
                if (x.isOnAdditionalPath && additionalMainPath != null)
                {
                    fittingCells.AddRange(additionalMainPath.cells);
                }
                if (x.isOnShortPaths)
                {
                    foreach (var y in shortPaths)
                    {
                        fittingCells.AddRange(y.cells);
                    }
                }
                if (x.isOnGeneratedStructs)
                {
                    fittingCells.AddRange(fittedStructLocations);
                }

                fittingCells = new HashSet<Cell>(fittingCells).ToList();


                List<StructPosition> potentialPlacements = new List<StructPosition>();


                // An anchor can yield several placements (variation and flips), and the pick is
                // uniform over all of them, so anchors with more fitting placements are chosen
                // more often.
                foreach (var y in fittingCells)
                {
                    potentialPlacements.AddRange(x.levelStructInfo.TryFit(y, level, x.levelStructInfo.isInline ? inlineStructNotAlignedLocations : inlineStructsLocations));
                }

                // When nothing fits, this copy is skipped without retrying.
                if (potentialPlacements.Count > 0)
                {
                    var placement = potentialPlacements[UnityEngine.Random.Range(0, potentialPlacements.Count)];

                    SpawnStruct(x.levelStructInfo, placement, level);
                    // Recorded cells use the same InvertLocalCell transform plus
                    // placement.location as SpawnStruct, so they match the spawned rooms exactly.
                    if (!x.levelStructInfo.isInline)
                    {
                        foreach (var y in x.levelStructInfo.structVariations[placement.variationIndex].rooms)
                        {
                            fittedStructLocations.Add(x.levelStructInfo.structVariations[placement.variationIndex].InvertLocalCell(y.location, placement.isInvertedHorizontal, placement.isInvertedVertical) + placement.location);
                        }

                        if (!x.levelStructInfo.allowAlignStructsOnTop)
                        {
                            foreach (var y in x.levelStructInfo.structVariations[placement.variationIndex].rooms)
                            {
                                inlineStructsLocations.Add(x.levelStructInfo.structVariations[placement.variationIndex].InvertLocalCell(y.location, placement.isInvertedHorizontal, placement.isInvertedVertical) + placement.location);
                            }
                        }

                        if (!x.levelStructInfo.allowInlineStructsOnTop)
                        {
                            foreach (var y in x.levelStructInfo.structVariations[placement.variationIndex].rooms)
                            {
                                // Only the Unknown rooms of a non-inline struct are closed to later
                                // inline structs.
                                if (y.type == RoomType.Unknown)
                                {
                                    inlineStructNotAlignedLocations.Add(x.levelStructInfo.structVariations[placement.variationIndex].InvertLocalCell(y.location, placement.isInvertedHorizontal, placement.isInvertedVertical) + placement.location);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Inline structs are not added to fittedStructLocations, and when they
                        // close cells to later inline structs every room counts, not only Unknown
                        // ones.
                        if (!x.levelStructInfo.allowAlignStructsOnTop)
                        {
                            foreach (var y in x.levelStructInfo.structVariations[placement.variationIndex].rooms)
                            {
                                inlineStructsLocations.Add(x.levelStructInfo.structVariations[placement.variationIndex].InvertLocalCell(y.location, placement.isInvertedHorizontal, placement.isInvertedVertical) + placement.location);
                            }
                        }

                        if (!x.levelStructInfo.allowInlineStructsOnTop)
                        {
                            foreach (var y in x.levelStructInfo.structVariations[placement.variationIndex].rooms)
                            {
                                inlineStructNotAlignedLocations.Add(x.levelStructInfo.structVariations[placement.variationIndex].InvertLocalCell(y.location, placement.isInvertedHorizontal, placement.isInvertedVertical) + placement.location);
                            }
                        }
                    }
                }
            }
        }

        // Collects, for every main, additional and short path cell, the directions in which a
        // blocking connection could go, then places up to blockConnectionsNum of them. Up and
        // right accept an empty neighbour or one not connected under IsConnected(..., true, true,
        // true); down and left accept only an empty neighbour. Struct cells are not scanned.
        if (levelDescription.blockConnectionsNum > 0)
        {
            List<Cell> possibleBlockingConnectionCellsUpDirection = new List<Cell>();
            List<Cell> possibleBlockingConnectionCellsRightDirection = new List<Cell>();
            List<Cell> possibleBlockingConnectionCellsBottomDirection = new List<Cell>();
            List<Cell> possibleBlockingConnectionCellsLeftDirection = new List<Cell>();

            for (int i = 0; i < mainPath.cells.Count; i++)
            {
                var x = mainPath.cells[i];
                TryAddUpRightBlockingConnectionCell(x, levelDescription, level,
                                                    ref possibleBlockingConnectionCellsUpDirection,
                                                    ref possibleBlockingConnectionCellsRightDirection);
                TryAddBottomLeftBlockingConnectionCell(x, level,
                                                       ref possibleBlockingConnectionCellsBottomDirection,
                                                       ref possibleBlockingConnectionCellsLeftDirection);
            }

            if (additionalMainPath != null)
            {
                for (int i = 0; i < additionalMainPath.cells.Count; i++)
                {
                    var x = additionalMainPath.cells[i];
                    TryAddUpRightBlockingConnectionCell(x, levelDescription, level,
                                                        ref possibleBlockingConnectionCellsUpDirection,
                                                        ref possibleBlockingConnectionCellsRightDirection);
                    TryAddBottomLeftBlockingConnectionCell(x, level,
                                                           ref possibleBlockingConnectionCellsBottomDirection,
                                                           ref possibleBlockingConnectionCellsLeftDirection);
                }
            }

            foreach (var x in shortPaths)
            {
                for (int i = 0; i < x.cells.Count; i++)
                {
                    var y = x.cells[i];
                    TryAddUpRightBlockingConnectionCell(y, levelDescription, level,
                                                        ref possibleBlockingConnectionCellsUpDirection,
                                                        ref possibleBlockingConnectionCellsRightDirection);
                    TryAddBottomLeftBlockingConnectionCell(y, level,
                                                           ref possibleBlockingConnectionCellsBottomDirection,
                                                           ref possibleBlockingConnectionCellsLeftDirection);
                }
            }

            possibleBlockingConnectionCellsUpDirection = new HashSet<Cell>(possibleBlockingConnectionCellsUpDirection).ToList();
            possibleBlockingConnectionCellsRightDirection = new HashSet<Cell>(possibleBlockingConnectionCellsRightDirection).ToList();
            possibleBlockingConnectionCellsBottomDirection = new HashSet<Cell>(possibleBlockingConnectionCellsBottomDirection).ToList();
            possibleBlockingConnectionCellsLeftDirection = new HashSet<Cell>(possibleBlockingConnectionCellsLeftDirection).ToList();

            // Counts are kept apart from the lists and decremented with each removal, so they keep
            // matching the list sizes.
            var possibleBlockingConnectionCellsUpDirectionCount = possibleBlockingConnectionCellsUpDirection.Count;
            var possibleBlockingConnectionCellsRightDirectionCount = possibleBlockingConnectionCellsRightDirection.Count;
            var possibleBlockingConnectionCellsBottomDirectionCount = possibleBlockingConnectionCellsBottomDirection.Count;
            var possibleBlockingConnectionCellsLeftDirectionCount = possibleBlockingConnectionCellsLeftDirection.Count;

            for (int i = 0; i < levelDescription.blockConnectionsNum; i++)
            {
                if (possibleBlockingConnectionCellsUpDirectionCount + possibleBlockingConnectionCellsRightDirectionCount + possibleBlockingConnectionCellsBottomDirectionCount + possibleBlockingConnectionCellsLeftDirectionCount == 0)
                {
                    break;
                }

                // One index over the four lists laid end to end picks a cell and direction
                // uniformly, so directions with more candidates are chosen more often. With counts
                // 3, 2, 0, 4, index 6 passes Up (6 ≥ 3), Right (3 ≥ 2) and Bottom (1 ≥ 0) and
                // picks Left[1].
                var index = UnityEngine.Random.Range(0, possibleBlockingConnectionCellsUpDirectionCount + possibleBlockingConnectionCellsRightDirectionCount + possibleBlockingConnectionCellsBottomDirectionCount + possibleBlockingConnectionCellsLeftDirectionCount);

                if (index < possibleBlockingConnectionCellsUpDirectionCount)
                {
                    var start = possibleBlockingConnectionCellsUpDirection[index];
                    // The flags sit where SpawnStruct passes isBilateral, isLocked, isLockable and
                    // isBlock, so this is a one-way, unlocked, non-lockable blocking connection.
                    level.GenerateConnection(start, start + new Cell(0, 1), false, false, false, true);

                    possibleBlockingConnectionCellsUpDirection.Remove(start);
                    possibleBlockingConnectionCellsUpDirectionCount--;
                    continue;
                }
                else if (index - possibleBlockingConnectionCellsUpDirectionCount < possibleBlockingConnectionCellsRightDirectionCount)
                {
                    var start = possibleBlockingConnectionCellsRightDirection[index - possibleBlockingConnectionCellsUpDirectionCount];
                    level.GenerateConnection(start, start + new Cell(1, 0), false, false, false, true);

                    possibleBlockingConnectionCellsRightDirection.Remove(start);
                    possibleBlockingConnectionCellsRightDirectionCount--;
                    continue;
                }
                else if (index - possibleBlockingConnectionCellsUpDirectionCount - possibleBlockingConnectionCellsRightDirectionCount < possibleBlockingConnectionCellsBottomDirectionCount)
                {
                    var start = possibleBlockingConnectionCellsBottomDirection[index - possibleBlockingConnectionCellsUpDirectionCount - possibleBlockingConnectionCellsRightDirectionCount];
                    level.GenerateConnection(start, start + new Cell(0, -1), false, false, false, true);

                    possibleBlockingConnectionCellsBottomDirection.Remove(start);
                    possibleBlockingConnectionCellsBottomDirectionCount--;
                    continue;
                }
                else
                {
                    var start = possibleBlockingConnectionCellsLeftDirection[index - possibleBlockingConnectionCellsUpDirectionCount - possibleBlockingConnectionCellsRightDirectionCount - possibleBlockingConnectionCellsBottomDirectionCount];
                    level.GenerateConnection(start, start + new Cell(-1, 0), false, false, false, true);

                    possibleBlockingConnectionCellsLeftDirection.Remove(start);
                    possibleBlockingConnectionCellsLeftDirectionCount--;
                    continue;
                }
            }
        }

        // Only path or struct cells that are still Unknown and are not closed to inline structs can
        // become caves or themed rooms.
        List<Cell> potentialBigRoomsCells = new List<Cell>();

        // Cells that start, exit or structs already gave a type fail the Unknown check.
        foreach (var x in mainPath.cells)
        {
            if (level.GetRoom(x).Type == RoomType.Unknown && !inlineStructNotAlignedLocations.Contains(x))
            {
                potentialBigRoomsCells.Add(x);
            }
        }
        if (additionalMainPath != null)
        {
            foreach (var x in additionalMainPath.cells)
            {
                if (level.GetRoom(x).Type == RoomType.Unknown && !inlineStructNotAlignedLocations.Contains(x))
                {
                    potentialBigRoomsCells.Add(x);
                }
            }
        }
        foreach (var x in shortPaths)
        {
            foreach (var y in x.cells)
            {
                if (level.GetRoom(y).Type == RoomType.Unknown && !inlineStructNotAlignedLocations.Contains(y))
                {
                    potentialBigRoomsCells.Add(y);
                }
            }
        }
        foreach (var x in fittedStructLocations)
        {
            if (level.GetRoom(x).Type == RoomType.Unknown && !inlineStructNotAlignedLocations.Contains(x))
            {
                potentialBigRoomsCells.Add(x);
            }
        }

        potentialBigRoomsCells = new HashSet<Cell>(potentialBigRoomsCells).ToList();

        // Writes the room count into the shared LevelDescription, then turns as many candidates
        // into caves as that count exceeds medianRoomQuantity, capped by the candidates: 40 rooms,
        // median 30 and 25 candidates give 10 caves; 28 rooms give none.
        if (levelDescription.spawnCavesInBigLevels)
        {
            levelDescription.currentRoomQuantity = level.RoomCount;

            int leftForBigRoomPlaceholders = Mathf.Min(potentialBigRoomsCells.Count, levelDescription.currentRoomQuantity - levelDescription.medianRoomQuantity);

            if (leftForBigRoomPlaceholders > 0)
            {
                for (int i = 0; i < leftForBigRoomPlaceholders; i++)
                {
                    var index = UnityEngine.Random.Range(0, potentialBigRoomsCells.Count);
                    level.ReplaceRoom(RoomType.Cave, potentialBigRoomsCells[index]);

                    // Removing the used cell keeps it from being picked again for a cave or a
                    // themed room.
                    potentialBigRoomsCells.RemoveAt(index);
                }
            }
        }

        // Integer arithmetic: 15 remaining cells at 30 percent give 450 / 100 = 4 rooms; the
        // quantity stays within the candidate count while the percentage is at most 100.
        var pregeneratedRoomsQuantity = potentialBigRoomsCells.Count * levelDescription.generatedRoomsPercentage / 100;
        for (int i = 0; i < pregeneratedRoomsQuantity; i++)
        {
            var index = UnityEngine.Random.Range(0, potentialBigRoomsCells.Count);
            // The table is pregeneratedRoomProbabilities when overloadRoomProbabilities is set,
            // otherwise baseRoomProbabilities.
            level.ReplaceRoom(
                Utility.RandomRoom(levelDescription.overloadRoomProbabilities ? levelDescription.pregeneratedRoomProbabilities : levelDescription.baseRoomProbabilities),
                potentialBigRoomsCells[index]);

            potentialBigRoomsCells.RemoveAt(index);
        }


        // Cleanup and expansion run last, once every room and connection exists.
        level.RemoveRedundantEnemies();
        level.Expand(LEVEL_EXPAND_VALUE);
        return level;
    }

    /// <summary>
    /// Adds cellInPath to the up list when the cell above lies within dimensionY and is either
    /// empty or not connected to it under IsConnected(..., true, true, true), and to the right list
    /// by the same test within dimensionX. Bounds are the unexpanded dimensions from
    /// levelDescription.
    /// </summary>
    void TryAddUpRightBlockingConnectionCell(Cell cellInPath, LevelDescription levelDescription, Level level,
        ref List<Cell> blockConnectionsFromToUpDirection,
        ref List<Cell> blockConnectionsFromToRightDirection)
    {
        if (cellInPath.y + 1 < levelDescription.dimensionY)
        {
            if (level.GetRoom(cellInPath.x, cellInPath.y + 1) == null || !level.GetRoom(cellInPath.x, cellInPath.y + 1).IsConnected(level.GetRoom(cellInPath), true, true, true))
            {
                blockConnectionsFromToUpDirection.Add(cellInPath);
            }
        }
        if (cellInPath.x + 1 < levelDescription.dimensionX)
        {
            if (level.GetRoom(cellInPath.x + 1, cellInPath.y) == null || !level.GetRoom(cellInPath.x + 1, cellInPath.y).IsConnected(level.GetRoom(cellInPath), true, true, true))
            {
                blockConnectionsFromToRightDirection.Add(cellInPath);
            }
        }
    }

    /// <summary>
    /// Counterpart for down and left: only the lower bound 0 needs checking, so no dimensions are
    /// passed, and only empty neighbours qualify, with no connectivity test.
    /// </summary>
    void TryAddBottomLeftBlockingConnectionCell(Cell cellInPath, Level level,
        ref List<Cell> blockConnectionsFromToBottomDirection,
        ref List<Cell> blockConnectionsFromToLeftDirection)
    {
        if (cellInPath.y - 1 >= 0)
        {
            if (level.GetRoom(cellInPath.x, cellInPath.y - 1) == null)
            {
                blockConnectionsFromToBottomDirection.Add(cellInPath);
            }
        }
        if (cellInPath.x - 1 >= 0)
        {
            if (level.GetRoom(cellInPath.x - 1, cellInPath.y) == null)
            {
                blockConnectionsFromToLeftDirection.Add(cellInPath);
            }
        }
    }

    /// <summary>
    /// Creates one chosen struct variation at a placement. Each room's items are looked up by
    /// prefab name through PrefabManager, and its local cell is flipped by InvertLocalCell and then
    /// shifted by placement.location. Inline structs replace rooms already on the grid and add no
    /// connections; other structs add new rooms, then their internal connections and
    /// exitConnections, with every flag passed through unchanged.
    /// </summary>
    void SpawnStruct(LevelStructInfo structInfo, StructPosition structPosition, Level level)
    {
        var structVariation = structInfo.structVariations[structPosition.variationIndex];
        foreach (var x in structVariation.rooms)
        {
            var items = new List<Item>();

            foreach (var y in x.items)
            {
                items.Add(PrefabManager.Instance.GetPrefab(y.prefabName).GetComponent<Item>());
            }

            var cell = structVariation.InvertLocalCell(x.location, 
                                                       structPosition.isInvertedHorizontal,
                                                       structPosition.isInvertedVertical);
            if (structInfo.isInline)
            {
                level.ReplaceRoom(x.type, structPosition.location + cell, items.ToArray());
            }
            else
            {
                level.GenerateRoom(x.type, cell + structPosition.location, items.ToArray());
            }
        }

        if (!structInfo.isInline)
        {
            foreach (var x in structVariation.connections)
            {
                var from = structVariation.InvertLocalCell(x.from,
                                                           structPosition.isInvertedHorizontal,
                                                           structPosition.isInvertedVertical);
                var to = structVariation.InvertLocalCell(x.to, 
                                                         structPosition.isInvertedHorizontal,
                                                         structPosition.isInvertedVertical);

                level.GenerateConnection(structPosition.location + from,
                                         structPosition.location + to,
                                         x.isBilateral, x.isLocked, x.isLockable, x.isBlock);
            }

            foreach (var x in structVariation.exitConnections)
            {
                var from = structVariation.InvertLocalCell(x.from,
                                                           structPosition.isInvertedHorizontal,
                                                           structPosition.isInvertedVertical);
                var to = structVariation.InvertLocalCell(x.to,
                                                         structPosition.isInvertedHorizontal,
                                                         structPosition.isInvertedVertical);

                level.GenerateConnection(structPosition.location + from,
                                         structPosition.location + to,
                                         x.isBilateral, x.isLocked, x.isLockable, x.isBlock);
            }
        }
    }

    #region pathfinding

    /// <summary>
    /// Ordered cells of a route; the builders here produce adjacent cells, though one cell can
    /// repeat back-to-back where segments meet.
    /// </summary>
    public class Path
    {
        public List<Cell> cells = new List<Cell>();

        public Path()
        {
        }

        /// <summary>
        /// Keeps the given list itself, not a copy, so later changes to that list show in the path.
        /// </summary>
        public Path(List<Cell> cells)
        {
            this.cells = cells;
        }

        /// <summary>
        /// Linear scan using Cell's == operator.
        /// </summary>
        public bool HasCell(Cell comparedCell)
        {
            foreach (var cell in cells)
            {
                if (cell == comparedCell)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reports whether any cell already holds a room in level, optionally ignoring the first
        /// and/or last cell. With both ignored, a path of two or fewer cells checks nothing and
        /// returns false, because Take with a count of 0 or less yields nothing.
        /// </summary>
        public bool IsIntersecting(Level level, bool excludeStart = true, bool excludeFinish = true)
        {
            if (excludeStart && excludeFinish)
            {
                foreach (var x in cells.Skip(1).Take(cells.Count - 2))
                {
                    if (level.GetRoom(x) != null)
                    {
                        return true;
                    }
                }
            }
            else if (excludeStart)
            {
                foreach (var x in cells.Skip(1))
                {
                    if (level.GetRoom(x) != null)
                    {
                        return true;
                    }
                }
            }
            else if (excludeFinish)
            {
                foreach (var x in cells.Take(cells.Count - 1))
                {
                    if (level.GetRoom(x) != null)
                    {
                        return true;
                    }
                }
            }
            else
            {
                foreach (var x in cells)
                {
                    if (level.GetRoom(x) != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same test against another path's cells, comparing every pair, so the cost grows with the
        /// product of both lengths.
        /// </summary>
        public bool IsIntersecting(Path path, bool excludeStart = true, bool excludeFinish = true)
        {

            if (excludeStart && excludeFinish)
            {
                foreach (var x in cells.Skip(1).Take(cells.Count - 2))
                {
                    foreach (var y in path.cells)
                    {
                        if (y == x)
                        {
                            return true;
                        }
                    }
                }
            }
            else if (excludeStart)
            {
                foreach (var x in cells.Skip(1))
                {
                    foreach (var y in path.cells)
                    {
                        if (y == x)
                        {
                            return true;
                        }
                    }
                }
            }
            else if (excludeFinish)
            {
                foreach (var x in cells.Take(cells.Count - 1))
                {
                    foreach (var y in path.cells)
                    {
                        if (y == x)
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                foreach (var x in cells)
                {
                    foreach (var y in path.cells)
                    {
                        if (y == x)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Joins consecutive waypoints with L-shaped StraightCells runs that leave out their end when
    /// they bend, then appends the last waypoint; cells must be non-empty. The first run goes from
    /// cells[0] to itself and yields just that cell. A straight run includes its end and the next
    /// run starts with it, so duplicates can appear back-to-back, which GeneratePath skips.
    /// </summary>
    Path ConnectCells(List<Cell> cells)
    {
        Path path = new Path();

        var prevCell = cells[0];

        foreach (var x in cells)
        {
            path.cells.AddRange(StraightCells(prevCell, x, true));
            prevCell = x;
        }

        path.cells.Add(cells[cells.Count - 1]);

        return path;
    }

    /// <summary>
    /// Builds a wandering route: scatters about one waypoint per 8 cells of bounds, then walks
    /// greedily from start to the nearest remaining point until it reaches exit. The walk stops as
    /// soon as exit is the nearest point, so some waypoints may never be visited. Example: a 10 x
    /// 10 rect gives 100 / 8 = 12 waypoints.
    /// </summary>
    Path RandomPath(Cell start, Cell exit, Rect bounds, Path avoidedPath = null)
    {
        Path path = new Path();

        List<Cell> cells = new List<Cell>();

        int pointQuantity = (int)((bounds.xMax - bounds.xMin) * (bounds.yMax - bounds.yMin) / 8);

        List<int> availableYs = new List<int>();

        for (int y = (int)bounds.yMin; y < (int)bounds.yMax; y++)
        {
            availableYs.Add(y);
        }

        // Waypoints avoid every row used by avoidedPath; the runs between them may still cross
        // those rows.
        if (avoidedPath != null)
        {
            foreach (var x in avoidedPath.cells)
            {
                availableYs.Remove(x.y);
            }

            // With fewer than two rows left, all rows of bounds are added back and one occurrence
            // each of the start and exit rows is removed.
            if (availableYs.Count < 2)
            {
                for (int y = (int)bounds.yMin; y < (int)bounds.yMax; y++)
                {
                    availableYs.Add(y);
                }
                availableYs.Remove(start.y);
                availableYs.Remove(exit.y);
            }
        }

        for (int i = 0; i < pointQuantity; i++)
        {
            cells.Add(new Cell(UnityEngine.Random.Range((int)bounds.xMin, (int)bounds.xMax), availableYs[UnityEngine.Random.Range(0, availableYs.Count)]));
        }

        cells.Add(exit);

        Cell currentPoint = start;

        // Ends because each step removes the point it moves to and exit is among the points.
        while (currentPoint != exit)
        {
            cells.Sort((a, b) => (a - currentPoint).SqrMagnitude.CompareTo((b - currentPoint).SqrMagnitude));
            path.cells.AddRange(StraightCells(currentPoint, cells[0], true));
            currentPoint = cells[0];
            cells.Remove(currentPoint);
        }

        // Appends exit, which the last run left out unless it was straight.
        path.cells.Add(exit);

        return path;
    }

    /// <summary>
    /// Builds a route that advances steadily along the longer axis, with ties counting as
    /// horizontal. About one waypoint per three cells is drawn at distinct positions strictly
    /// between the ends on that axis, each with a random cross-axis value inside bounds, then
    /// sorted in travel order and joined by ConnectCells. Each L run between sorted points moves
    /// one way on both axes, so the route never backtracks along the main axis. Example: (1, 2) to
    /// (9, 7) is horizontal with 8 / 3 + 1 = 3 waypoints from x 2..8.
    /// </summary>
    Path HarmonicPath(Cell start, Cell exit, Rect bounds)
    {
        bool isVertical = Mathf.Abs(start.x - exit.x) < Mathf.Abs(start.y - exit.y);
        List<Cell> cells = new List<Cell>();
        int pointQuantity = (isVertical ? Mathf.Abs(start.y - exit.y) : Mathf.Abs(start.x - exit.x)) / 3 + 1;

        if (isVertical)
        {
            List<int> availableYs = new List<int>();
            for (int y = (start.y < exit.y ? start.y : exit.y) + 1; y < (start.y > exit.y ? start.y : exit.y); y++)
            {
                availableYs.Add(y);
            }
            for (int i = 0; i < pointQuantity; i++)
            {
                // Stops early when fewer positions lie between the ends than requested; adjacent
                // ends give no waypoints at all.
                if (availableYs.Count == 0) break;
                var y = availableYs[UnityEngine.Random.Range(0, availableYs.Count)];
                availableYs.Remove(y);
                cells.Add(new Cell(UnityEngine.Random.Range((int)bounds.xMin, (int)bounds.xMax), y));
            }
        }
        else
        {
            List<int> availableXs = new List<int>();
            for (int x = (start.x < exit.x ? start.x : exit.x) + 1; x < (start.x > exit.x ? start.x : exit.x); x++)
            {
                availableXs.Add(x);
            }
            for (int i = 0; i < pointQuantity; i++)
            {
                if (availableXs.Count == 0) break;
                var x = availableXs[UnityEngine.Random.Range(0, availableXs.Count)];
                availableXs.Remove(x);
                cells.Add(new Cell(x, UnityEngine.Random.Range((int)bounds.yMin, (int)bounds.yMax)));
            }
        }

        cells.Add(start);
        cells.Add(exit);

        if (isVertical)
        {
            // Only the main-axis coordinate is compared; waypoints are distinct and strictly
            // between the ends, so start sorts first and exit last in either direction.
            cells.Sort((a, b) => (start.y <= exit.y ? 1 : -1) * a.y.CompareTo(b.y));
        }
        else
        {
            cells.Sort((a, b) => (start.x <= exit.x ? 1 : -1) * a.x.CompareTo(b.x));
        }


        return ConnectCells(cells);
    }


    /// <summary>
    /// Returns an L-shaped run of adjacent cells from start to exit, first along the longer axis
    /// (horizontal on ties) and then the other; invert swaps that order. Example: (0, 0) to (3, 1)
    /// gives (0,0),(1,0),(2,0),(3,0),(3,1), and with invert (0,0),(0,1),(1,1),(2,1),(3,1). Start is
    /// always included; excludeExitCell drops exit only when the run bends, because a straight run
    /// reaches exit in its first leg.
    /// </summary>
    List<Cell> StraightCells(Cell start, Cell exit, bool excludeExitCell = false, bool invert = false)
    {
        bool isVertical;
        if (invert)
        {
            isVertical = Mathf.Abs(start.x - exit.x) >= Mathf.Abs(start.y - exit.y);
        }
        else
        {
            isVertical = Mathf.Abs(start.x - exit.x) < Mathf.Abs(start.y - exit.y);
        }

        List<Cell> cells = new List<Cell>();

        if (!isVertical)
        {
            if (start.x < exit.x)
            {
                for (int i = 0; start.x + i <= exit.x; i++)
                {
                    cells.Add(new Cell(start.x + i, start.y));
                }
            }
            else
            {
                for (int i = 0; start.x - i >= exit.x; i++)
                {
                    cells.Add(new Cell(start.x - i, start.y));
                }
            }

            // The second leg begins one step past the corner, so the corner cell is not listed
            // twice.
            if (excludeExitCell)
            {
                if (start.y < exit.y)
                {
                    for (int i = 1; start.y + i < exit.y; i++)
                    {
                        cells.Add(new Cell(exit.x, start.y + i));
                    }
                }
                else
                {
                    for (int i = 1; start.y - i > exit.y; i++)
                    {
                        cells.Add(new Cell(exit.x, start.y - i));
                    }
                }
            }
            else
            {
                if (start.y < exit.y)
                {
                    for (int i = 1; start.y + i <= exit.y; i++)
                    {
                        cells.Add(new Cell(exit.x, start.y + i));
                    }
                }
                else
                {
                    for (int i = 1; start.y - i >= exit.y; i++)
                    {
                        cells.Add(new Cell(exit.x, start.y - i));
                    }
                }
            }
        }
        else
        {
            if (start.y < exit.y)
            {
                for (int i = 0; start.y + i <= exit.y; i++)
                {
                    cells.Add(new Cell(start.x, start.y + i));
                }
            }
            else
            {
                for (int i = 0; start.y - i >= exit.y; i++)
                {
                    cells.Add(new Cell(start.x, start.y - i));
                }
            }

            if (excludeExitCell)
            {
                if (start.x < exit.x)
                {
                    for (int i = 1; start.x + i < exit.x; i++)
                    {
                        cells.Add(new Cell(start.x + i, exit.y));
                    }
                }
                else
                {
                    for (int i = 1; start.x - i > exit.x; i++)
                    {
                        cells.Add(new Cell(start.x - i, exit.y));
                    }
                }
            }
            else
            {
                if (start.x < exit.x)
                {
                    for (int i = 1; start.x + i <= exit.x; i++)
                    {
                        cells.Add(new Cell(start.x + i, exit.y));
                    }
                }
                else
                {
                    for (int i = 1; start.x - i >= exit.x; i++)
                    {
                        cells.Add(new Cell(start.x - i, exit.y));
                    }
                }
            }
        }

        return cells;
    }

    #endregion
}
