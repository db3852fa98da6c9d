/*
 * Registers a room prefab with its enemy chance for each room type, the room connection prefab
 * with its four sprites, the generator's backdrops, one lever struct, and three floor assets. The
 * floors share one room probability list and the struct, and are then handed to GameManager.
 * roomTypes and enemyChances are read in parallel by index, so their order has to match. Floor and
 * RoomPrefab are factories that set private fields by name through Scene.Set.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The floors' data: three floors, a room prefab for each room type they use, the room connection,
/// a struct with a lever-locked treasury, and the level generator's backdrop sprites.
/// </summary>
public static class SceneFloors
{
    /// <summary>
    /// The floors in order. The start sets the first as the main menu's background floor.
    /// </summary>
    public static List<LevelInfo> Floors { get; private set; }

    /// <summary>
    /// Unknown and Cave get prefabs here but have no weight in the room probabilities below.
    /// </summary>
    static readonly RoomType[] roomTypes = { RoomType.Unknown, RoomType.Corridor, RoomType.Bedroom, RoomType.Kitchen, RoomType.Treasury, RoomType.Library, RoomType.Shop, RoomType.Chapel, RoomType.Prison, RoomType.Cave };
    /// <summary>
    /// Paired by index with roomTypes: Treasury, at index 4, gets 40, Prison 50 and Cave 30.
    /// </summary>
    static readonly float[] enemyChances = { 0, 0, 20, 20, 40, 20, 0, 0, 50, 30 };

    public static void Build()
    {
        PrefabManager prefabManager = GameStart.PrefabManager;
        for (int i = 0; i < roomTypes.Length; i++)
        {
            // The loop runs over roomTypes, so enemyChances needs at least as many entries.
            prefabManager.roomPrefabs.Add(RoomPrefab(roomTypes[i], enemyChances[i]));
        }

        RoomConnection connection = Scene.Prefab<RoomConnection>("RoomConnection");
        Scene.Set(connection, "spriteRenderer", connection.gameObject.AddComponent<SpriteRenderer>());
        // Each sprite is named after the field it fills.
        foreach (string sprite in new[] { "oneWaySprite", "bilateralSprite", "lockedSprite", "blockSprite" })
        {
            Scene.Set(connection, sprite, new Sprite(sprite));
        }
        Scene.Set(prefabManager, "roomConnectionPrefab", connection);

        LevelGenerator generator = GameStart.LevelGenerator;
        // One ordinary and one rare backdrop, each 1000 by 1000.
        Scene.Set(generator, "backgroundSprites", new[] { new Sprite("Background", 1000, 1000) });
        Scene.Set(generator, "rareBackgroundSprites", new[] { new Sprite("Rare background", 1000, 1000) });
        Scene.Set(generator, "backgroundHolder", Scene.Object("Background", generator.transform).transform);

        // Anchored on a main path room: a corridor above it holds the lever that opens the
        // treasury beside it.
        LevelStructInfo leverStruct = Scene.Asset<LevelStructInfo>("Lever struct");
        // Cells are relative to the anchor at (0, 0): the lever corridor sits at (0, 1) and the
        // treasury at (1, 1).
        StructVariation variation = new StructVariation();
        RoomData leverRoom = new RoomData { type = RoomType.Corridor, location = new Cell(0, 1) };
        leverRoom.items.Add(new ItemData { prefabName = "lever" });
        variation.rooms.Add(leverRoom);
        variation.rooms.Add(new RoomData { type = RoomType.Treasury, location = new Cell(1, 1) });
        // The corridor-treasury link goes both ways and starts locked and lockable.
        variation.connections.Add(new ConnectionData { from = new Cell(0, 1), to = new Cell(1, 1), isBilateral = true, isLocked = true, isLockable = true });
        // The struct's only exit connection, from the anchor to the lever corridor.
        variation.exitConnections.Add(new ConnectionData { from = new Cell(0, 0), to = new Cell(0, 1), isBilateral = true });
        leverStruct.structVariations.Add(variation);

        // Weights sum to 100 (30 + 15 + 15 + 15 + 10 + 5 + 5 + 5), so under a proportional draw a
        // corridor comes up 30 times in 100.
        List<RoomProbability> roomProbabilities = new List<RoomProbability>
        {
            new RoomProbability(RoomType.Corridor, 30), new RoomProbability(RoomType.Bedroom, 15),
            new RoomProbability(RoomType.Kitchen, 15), new RoomProbability(RoomType.Treasury, 15),
            new RoomProbability(RoomType.Library, 10), new RoomProbability(RoomType.Shop, 5),
            new RoomProbability(RoomType.Chapel, 5), new RoomProbability(RoomType.Prison, 5)
        };

        // Sizes grow from 6 by 5 to 7 by 5 to 8 by 6, and only the third floor adds a second main
        // path. All three hold the same list and struct objects, so changing one changes them all.
        Floors = new List<LevelInfo>
        {
            Floor(1, 6, 5, false, roomProbabilities, leverStruct),
            Floor(2, 7, 5, false, roomProbabilities, leverStruct),
            Floor(3, 8, 6, true, roomProbabilities, leverStruct)
        };
        Scene.Set(GameStart.GameManager, "levelsInfo", Floors);
        // The test level is the first floor.
        Scene.Set(GameStart.GameManager, "testLevelInfo", Floors[0]);
    }

    static LevelInfo Floor(int number, int dimensionX, int dimensionY, bool additionalMainPath, List<RoomProbability> roomProbabilities, LevelStructInfo leverStruct)
    {
        LevelDescription description = new LevelDescription();
        // Every floor starts and exits in a corridor.
        Scene.Set(description, "startRoomType", RoomType.Corridor);
        Scene.Set(description, "exitRoomType", RoomType.Corridor);
        description.baseRoomProbabilities = roomProbabilities;
        description.pregeneratedRoomProbabilities = new List<RoomProbability>();
        description.dimensionX = dimensionX;
        description.dimensionY = dimensionY;
        description.additionalMainPath = additionalMainPath;
        // The same on every floor: one additional path, one short path and two blocked
        // connections.
        description.additionalPathsNum = 1;
        description.shortPathsNum = 1;
        description.blockConnectionsNum = 2;
        // Exactly one lever struct per floor, placed on the main path.
        description.structProbabilities = new[]
        {
            new LevelDescription.LevelStructProbability { minQuantity = 1, maxQuantity = 1, levelStructInfo = leverStruct, isOnMainPath = true }
        };

        // Named "Floor 1" and so on. The description is added to the list the asset already holds,
        // which is read back through Scene.Get.
        LevelInfo floor = Scene.Asset<LevelInfo>("Floor " + number);
        floor.number = number;
        Scene.Get<List<LevelDescription>>(floor, "descriptions").Add(description);
        return floor;
    }

    static Room RoomPrefab(RoomType type, float enemyChance)
    {
        // Named from the type: "KitchenRoom".
        Room room = Scene.Prefab<Room>(type + "Room");
        Scene.Set(room, "type", type);
        // A default chance with no per-level overrides, so a room type keeps one enemy chance on
        // every floor.
        room.enemyProbability = new FloatLevelProperties();
        Scene.Set(room.enemyProbability, "defaultValue", enemyChance);
        Scene.Set(room.enemyProbability, "overrideProperties", new List<LevelFloat>());

        Scene.Set(room, "backgroundRenderer", Scene.Add<SpriteRenderer>("Background", room.transform));
        Scene.Set(room, "placeholderRenderer", Scene.Add<SpriteRenderer>("Darkness", room.transform));
        Scene.Set(room, "boxCollider", room.gameObject.AddComponent<BoxCollider2D>());
        Scene.Set(room, "animator", room.gameObject.AddComponent<Animator>());
        Scene.Set(room, "audioSource", room.gameObject.AddComponent<AudioSource>());
        // Four holders each for floor, wall and decoration, and one for the entire room.
        Scene.Set(room, "floorHolders", Holders("Floor", 4, room));
        Scene.Set(room, "wallHolders", Holders("Wall", 4, room));
        Scene.Set(room, "decorationsHolders", Holders("Decoration", 4, room));
        Scene.Set(room, "entireRoomHolders", Holders("Entire room", 1, room));
        Scene.Set(room, "leftCharacterHolder", Scene.Object("Left", room.transform));
        Scene.Set(room, "rightCharacterHolder", Scene.Object("Right", room.transform));
        return room;
    }

    static GameObject[] Holders(string name, int count, Room room)
    {
        GameObject[] holders = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            // Numbered from 1: "Wall 1" to "Wall 4".
            holders[i] = Scene.Object(name + " " + (i + 1), room.transform);
        }
        return holders;
    }
}
