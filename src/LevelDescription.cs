/*
 * Holds the serialized settings for one generated level and estimates that level's balance
 * figures. UpdateLevelStats builds a batch of test levels through GameManager and stores the
 * median room count. CalculateStats then reads that median, splits the rooms into start, exit,
 * pregenerated and base shares, and weights each room type's loot, food, gold and enemy figures
 * from PrefabManager's prefabs into a LevelStat. UpdateLevelStats therefore has to run first, or
 * the estimate uses whatever medianRoomQuantity was last serialized.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LevelDescription
{
    /// <summary>
    /// Sets how many test levels UpdateLevelStats generates, and also enters the revealed-room
    /// experience formula in CalculateStats.
    /// </summary>
    public const int MAX_STORED_ROOM_QUANTITIES = 100;
    public const int MIN_STORED_ROOM_QUANTITIES = 20;

    /// <summary>
    /// Default means the StartRoomType property draws a random type on each read instead of
    /// returning this value.
    /// </summary>
    [SerializeField]
    private RoomType startRoomType = RoomType.Default;
    [SerializeField]
    private RoomType exitRoomType = RoomType.Default;

    public List<RoomProbability> baseRoomProbabilities;
    public int dimensionX, dimensionY;
    public bool additionalMainPath;
    public int additionalPathsNum;
    public int shortPathsNum;
    public int blockConnectionsNum;
    /// <summary>
    /// Percentage of the non-start, non-exit rooms that are taken from
    /// pregeneratedRoomProbabilities when overloadRoomProbabilities is set. It also lowers the
    /// experience from revealed rooms.
    /// </summary>
    public int generatedRoomsPercentage;
    public bool overloadRoomProbabilities;
    public List<RoomProbability> pregeneratedRoomProbabilities;

    public LevelStructProbability[] structProbabilities;    
    public bool spawnCavesInBigLevels;

    /// <summary>
    /// Filled by UpdateLevelStats with one room count per test level; its median goes to
    /// medianRoomQuantity, which CalculateStats uses as the level size.
    /// </summary>
    public List<int> previousRoomQuantities = new List<int>();
    public int currentRoomQuantity;
    public int medianRoomQuantity;

    public RoomType StartRoomType
    {
        get
        {
            // With Default, every read makes a fresh random draw from the base probabilities, so
            // two reads can differ; a fixed list of four room types is passed as the second
            // argument.
            return (startRoomType == RoomType.Default) ? Utility.RandomRoom(baseRoomProbabilities, new List<RoomType>() { RoomType.Chapel, RoomType.Prison, RoomType.Library, RoomType.Shop }) : startRoomType;
        }
    }
    public RoomType ExitRoomType
    {
        get
        {
            return (exitRoomType == RoomType.Default) ? Utility.RandomRoom(baseRoomProbabilities, new List<RoomType>() { RoomType.Chapel, RoomType.Prison, RoomType.Library, RoomType.Shop }) : exitRoomType;
        }
    }

    /// <summary>
    /// Returns expected, fractional per-level totals rather than results from any single generated
    /// level.
    /// </summary>
    public LevelStat CalculateStats(int levelNum, AttackerStat playerStat)
    {
        float totalProbability = 0;
        foreach (var probability in baseRoomProbabilities)
        {
            totalProbability += probability.probability;
        }
        // Exact float comparison; a mismatch is only logged and the calculation still goes on.
        if (totalProbability != 100)
        {
            Debug.LogError("Base room probabilities: " + totalProbability + " != 100 on level " + levelNum);
        }
        totalProbability = 0;
        if (overloadRoomProbabilities)
        {
            foreach (var probability in pregeneratedRoomProbabilities)
            {
                totalProbability += probability.probability;
            }
            if (totalProbability != 100)
            {
                Debug.LogError("Pregenerated room probabilities: " + totalProbability + " != 100 on level " + levelNum);
            }
        }

        LevelStat levelStat = new LevelStat();
        levelStat.playerStat = playerStat;
        // foodPerRoom later divides by this value, so it depends on medianRoomQuantity having been
        // set.
        levelStat.levelSize = medianRoomQuantity;

        // Values are expected room counts and may be fractional.
        Dictionary<RoomType, float> roomTypeQuantities = new Dictionary<RoomType, float>();
        roomTypeQuantities.Add(startRoomType, 1);
        // When the start and exit types match, they share one key with a count of 2.
        if (roomTypeQuantities.ContainsKey(exitRoomType))
        {
            roomTypeQuantities[exitRoomType]++;
        }
        else
        {
            roomTypeQuantities.Add(exitRoomType, 1);
        }

        // Start and exit rooms are excluded. For a median of 30 with generatedRoomsPercentage 25,
        // this gives 28 rooms, and revealed-room experience becomes 28 * 0.75 * 5 = 105.
        int remainingRooms = medianRoomQuantity - 2;
        levelStat.experienceFromRevealedRooms = remainingRooms * ((MAX_STORED_ROOM_QUANTITIES - generatedRoomsPercentage) / 100f) * 5;
        if (overloadRoomProbabilities)
        {
            // Truncated to whole rooms: 28 * 0.25 = 7, leaving 21 rooms for the base
            // probabilities.
            int pregeneratedNumber = (int)(remainingRooms * (generatedRoomsPercentage / 100f));
            foreach (var probability in pregeneratedRoomProbabilities)
            {
                float quantity = pregeneratedNumber * (probability.probability / 100f);
                if (roomTypeQuantities.ContainsKey(probability.roomType))
                {
                    roomTypeQuantities[probability.roomType] += quantity;
                }
                else
                {
                    roomTypeQuantities.Add(probability.roomType, quantity);
                }
            }
            remainingRooms -= pregeneratedNumber;
        }
        foreach (var probability in baseRoomProbabilities)
        {
            // A base probability of 40 on 21 remaining rooms adds 8.4 rooms of that type.
            float quantity = remainingRooms * (probability.probability / 100f);
            if (roomTypeQuantities.ContainsKey(probability.roomType))
            {
                roomTypeQuantities[probability.roomType] += quantity;
            }
            else
            {
                roomTypeQuantities.Add(probability.roomType, quantity);
            }
        }

        levelStat.lootNumber = new StrFloatDictionary();
        levelStat.lootCategoryNumber = new StrFloatDictionary();

        // Every prefab whose Type matches adds its full loot figures, so several prefabs of one
        // type are each counted at that type's quantity.
        foreach (var roomPrefab in PrefabManager.Instance.roomPrefabs)
        {
            foreach (var roomTypeQty in roomTypeQuantities)
            {
                if (roomTypeQty.Key == roomPrefab.Type)
                {
                    // CalculateStats is called on the prefab before GetStat reads its per-level
                    // stats.
                    roomPrefab.CalculateStats();
                    RoomStat roomStat = roomPrefab.GetStat(levelNum);

                    foreach (var lootNum in roomStat.lootNumber.values)
                    {
                        levelStat.lootNumber.AddToKey(lootNum.key, lootNum.value * roomTypeQty.Value);
                    }

                    foreach (var lootCategoryNum in roomStat.lootCategoryNumber.values)
                    {
                        levelStat.lootCategoryNumber.AddToKey(lootCategoryNum.key, lootCategoryNum.value * roomTypeQty.Value);
                    }
                }
            }
        }

        foreach (var itemPrefab in PrefabManager.Instance.itemPrefabs)
        {
            if (itemPrefab.IsFood)
            {
                foreach (var roomTypeQty in roomTypeQuantities)
                {
                    ItemProbability itemPrefabRoomProbability = itemPrefab.RoomProbability(roomTypeQty.Key, levelNum);

                    // Expected item count per room is minNum plus probability percent of the
                    // range. For example, min 1, max 3 and probability 50 give 2, which is then
                    // multiplied by the number of rooms of that type.
                    levelStat.foodFromRooms += (itemPrefabRoomProbability.minNum
                        + (itemPrefabRoomProbability.maxNum - itemPrefabRoomProbability.minNum)
                        * (itemPrefabRoomProbability.probability / 100f)) * roomTypeQty.Value;
                }
            }

            if (itemPrefab.IsLootable)
            {
                foreach (var roomTypeQty in roomTypeQuantities)
                {
                    ItemProbability itemPrefabRoomProbability = itemPrefab.RoomProbability(roomTypeQty.Key, levelNum);

                    // Only loot that does not spawn further loot is counted; with ZeroLootChance
                    // 20, value is scaled by 0.8.
                    levelStat.lootValue += (itemPrefabRoomProbability.minNum
                        + (itemPrefabRoomProbability.maxNum - itemPrefabRoomProbability.minNum)
                        * (itemPrefabRoomProbability.probability / 100f)) * roomTypeQty.Value
                        * ((LootItem)itemPrefab).GetStat(levelNum).lootValue
                        * ((100 - ((LootItem)itemPrefab).ZeroLootChance(levelNum)) * 0.01f);

                    levelStat.goldFromRooms += (itemPrefabRoomProbability.minNum
                        + (itemPrefabRoomProbability.maxNum - itemPrefabRoomProbability.minNum)
                        * (itemPrefabRoomProbability.probability / 100f)) * roomTypeQty.Value
                        * ((LootItem)itemPrefab).GetStat(levelNum).goldValue
                        * ((100 - ((LootItem)itemPrefab).ZeroLootChance(levelNum)) * 0.01f);
                }
            }
        }

        foreach (var roomTypeQty in roomTypeQuantities)
        {
            // The room prefab's enemyProbability is a percentage per room, so summing it over
            // expected room counts gives the expected number of enemies.
            levelStat.enemiesNum += (PrefabManager.Instance.GetPrefab(roomTypeQty.Key).enemyProbability.GetProperty(levelNum) / 100f) * roomTypeQty.Value;
        }

        float enemySum = 0;
        foreach (var enemyPrefab in PrefabManager.Instance.enemyPrefabs)
        {
            // The modifier weights each enemy type; the running sum in enemySum later turns these
            // totals into weighted averages.
            float enemyModifier = enemyPrefab.levelProbabilityModifiers.GetProperty(levelNum);

            // Turns to kill equal health divided by the player's damage after defence, scaled by
            // hit chance. MaxHealth 20, Dps 6, Defence 1 and Evasion 20 give 20 / (5 * 0.8) = 5
            // turns.
            levelStat.enemyTurnsToKill += enemyModifier * (enemyPrefab.MaxHealth /
                ((levelStat.playerStat.Dps - enemyPrefab.Defence) * (100 - enemyPrefab.Evasion) / 100f));

            // Damage per hit after player defence, raised by the expected crit bonus (CritChance
            // 10 with multiplier 2 gives 1.1), times the turns the enemy survives and the enemy's
            // chance to hit the player.
            levelStat.enemyDamagePerLife += enemyModifier * (((enemyPrefab.Damage - levelStat.playerStat.defence)
                * (1 + (enemyPrefab.CritChance / 100f) * (enemyPrefab.CritMultiplier - 1)))
                * (enemyPrefab.MaxHealth / ((levelStat.playerStat.Dps - enemyPrefab.Defence) * (100 - enemyPrefab.Evasion) / 100f)) * ((100 - levelStat.playerStat.evasion) / 100f));

            levelStat.experienceFromEnemies += enemyModifier * enemyPrefab.ExperienceReward;
            levelStat.goldFromEnemies += enemyModifier * enemyPrefab.GoldReward;

            enemySum += enemyModifier;
        }

        // The weighted average per enemy is multiplied by the expected enemy count to give
        // per-level totals.
        levelStat.experienceFromEnemies = levelStat.enemiesNum * levelStat.experienceFromEnemies / enemySum;
        levelStat.goldFromEnemies = levelStat.enemiesNum * levelStat.goldFromEnemies / enemySum;
        levelStat.enemyTurnsToKill /= enemySum;
        levelStat.enemyDamagePerLife /= enemySum;
        levelStat.foodPerRoom = levelStat.foodFromRooms / levelStat.levelSize;

        levelStat.totalExperience = levelStat.experienceFromEnemies + levelStat.experienceFromRevealedRooms;
        levelStat.totalValue = levelStat.goldFromEnemies + levelStat.goldFromRooms + levelStat.lootValue;

        return levelStat;
    }

    public void UpdateLevelStats(int levelNumber)
    {
        // Cleared so the median reflects only this run's test levels.
        previousRoomQuantities.Clear();

        currentRoomQuantity = 0;
        medianRoomQuantity = 0;

        for (int i = 0; i < MAX_STORED_ROOM_QUANTITIES; i++)
        {
            // Each iteration generates a complete test level, so this method runs the generator
            // MAX_STORED_ROOM_QUANTITIES times.
            Level level = GameManager.Instance.LoadTestLevel(levelNumber, 0, this, true);
            currentRoomQuantity = level.RoomCount;
            previousRoomQuantities.Add(currentRoomQuantity);
        }

        medianRoomQuantity = Utility.MedianValue(previousRoomQuantities);
    }

    /// <summary>
    /// Serialized entry type for structProbabilities; this class does not read its fields.
    /// </summary>
    [System.Serializable]
    public class LevelStructProbability
    {
        public int probability;
        public int minQuantity;
        public int maxQuantity;
        public LevelStructInfo levelStructInfo;
        public bool isOnMainPath;
        public bool isOnAdditionalPath;
        public bool isOnShortPaths;
        public bool isOnGeneratedStructs;
    }
}
