/*
 * Card-listing filter settings: one card type plus flags such as battle-only.
 */
using System;

[Serializable]
public class InventoryFilter
{
    public CardType cardType;
    public bool backpack;
    public bool highlight;
    public bool forBattle;

    public InventoryFilter(CardType type){
        cardType = type;
    }
}
