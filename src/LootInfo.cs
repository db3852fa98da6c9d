/*
 * Asset that keeps per-level loot rules. It rolls random cards and gold for one level, and for
 * every level up to the game's maximum it precomputes the expected count of each card and each
 * card category, their recycle value and the average gold. RandomLoot and RandomGold read the same
 * rules that CalculateStats averages.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Loot data")]
public class LootInfo : ScriptableObject
{
    [SerializeField]
    private LootLevelProperties loot;

    /// <summary>
    /// One entry per level, level 1 at index 0; filled by CalculateStats.
    /// </summary>
    public List<LootStat> lootStats = new List<LootStat>();

    public List<CardInfo> RandomLoot(int levelNumber) {
        Loot levelLoot = loot.GetProperty(levelNumber);
        List<CardInfo> result = new List<CardInfo>();
        // Unity's integer Random.Range excludes its upper bound, so the +1 makes maxCards
        // reachable: min 1 and max 3 give 1, 2 or 3 cards.
        int count = Random.Range(levelLoot.minCards, levelLoot.maxCards + 1);
        for (int i = 0; i < count; i++) {
            // Cards are drawn with replacement, so the same card can come up more than once.
            result.Add(levelLoot.cards[Random.Range(0, levelLoot.cards.Count)]);
        }
        return result;
    }

    public int RandomGold(int levelNumber) {
        Loot levelLoot = loot.GetProperty(levelNumber);
        return Random.Range(levelLoot.minGold, levelLoot.maxGold + 1);
    }

    public void CalculateStats() {
        // A new list each run, so running it again does not append duplicate levels.
        lootStats = new List<LootStat>();
        for (int levelNumber = 1; levelNumber <= GameManager.Instance.MaxLevel; levelNumber++) {
            Loot levelLoot = loot.GetProperty(levelNumber);
            LootStat stat = new LootStat();
            // Mean of the inclusive range: min 1 and max 3 give 2 cards expected.
            float cardsNumber = (levelLoot.minCards + levelLoot.maxCards) / 2f;
            foreach (CardInfo card in levelLoot.cards) {
                // Each draw is uniform over the list, so each entry gets the mean count divided by
                // the list size: 2 cards over 4 entries gives 0.5 each. On an empty list the loop
                // body never runs, so this division never sees zero.
                float number = cardsNumber / levelLoot.cards.Count;
                stat.lootItemsNumber.AddToKey(card.id, number);
                stat.lootCategoryNumber.AddToKey(card.Type.ToString(), number);
                stat.lootValue += number * card.recyclePrice;
            }
            // Mean of the inclusive gold range: 10 to 20 gives 15.
            stat.goldValue = (levelLoot.minGold + levelLoot.maxGold) / 2f;
            lootStats.Add(stat);
        }
    }
}
