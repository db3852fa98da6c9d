using System;
using System.Collections.Generic;

/// <summary>
/// What a chest holds on a level: a card count and a gold amount, each drawn between its bounds,
/// and the cards drawn from, each entry as likely as any other.
/// </summary>
[Serializable]
public class Loot
{
    public int minCards;
    public int maxCards;
    public int minGold;
    public int maxGold;
    public List<CardInfo> cards = new List<CardInfo>();
}
