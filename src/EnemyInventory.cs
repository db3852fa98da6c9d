/*
 * Enemy inventory that swaps in fresh data before taking the base snapshot, and lists its cards,
 * optionally limited to one card type and to battle cards.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class EnemyInventory : Inventory
{
    public override void CreateSnapshot(){
        data = new InventoryData();
        base.CreateSnapshot();
    }

    public override InventoryType Type => InventoryType.Enemy;

    public override List<Card> GetCards(InventoryFilter filter = null, bool sort = false)
    {
        List<Card> filteredCards = new List<Card>();
        
        // Both branches build a new list, so callers can edit it without touching cards; the
        // filter's backpack and highlight flags are not read here.
        if (filter == null){
            filteredCards.AddRange(cards);
        } else {
            foreach(var card in cards){
                if (card.cardInfo.Type == filter.cardType){
                    if (!filter.forBattle || card.cardInfo.ForBattle)
                        filteredCards.Add(card);
                }
            }
        }
        
        return filteredCards;
    }
}
