using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A shop's assortment: a number of cards drawn from the list, each entry as likely as any other,
/// and its gold, raised by the level's inflation.
/// </summary>
[CreateAssetMenu(menuName = "Shop data")]
public class ShopInfo : ScriptableObject
{
    [SerializeField]
    private List<CardInfo> cards = new List<CardInfo>();
    [SerializeField]
    private int minCards;
    [SerializeField]
    private int maxCards;
    [SerializeField]
    private int minGold;
    [SerializeField]
    private int maxGold;

    public List<CardInfo> RandomCards() {
        List<CardInfo> result = new List<CardInfo>();
        int count = Random.Range(minCards, maxCards + 1);
        for (int i = 0; i < count; i++) {
            result.Add(cards[Random.Range(0, cards.Count)]);
        }
        return result;
    }

    public int RandomGold(int levelNumber) {
        return (int)(Random.Range(minGold, maxGold + 1) * GameManager.Instance.CurrentInflation(levelNumber));
    }
}
