using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cards and money of a character. Stackable cards with the same id share one card with a
/// quantity; every other card is its own entry.
/// </summary>
[Serializable]
public abstract class Inventory : ISerializable
{
    [SerializeField]
    protected List<Card> cards = new List<Card>();
    [SerializeField]
    protected int money;

    protected InventoryData data = new InventoryData();

    public int Money => money;

    public abstract InventoryType Type { get; }

    public abstract List<Card> GetCards(InventoryFilter filter = null, bool sort = false);

    public virtual IData GetState() {
        return data;
    }

    public virtual void SetState(IData _data) {
        data = (InventoryData)_data;

        cards.Clear();
        foreach (CardData cardData in data.cards) {
            cards.Add(new Card(cardData));
        }
        money = data.money;
    }

    /// <summary>
    /// Writes the cards and money into the current data object.
    /// </summary>
    public virtual void CreateSnapshot() {
        data.cards = new List<CardData>();
        foreach (Card card in cards) {
            card.CreateSnapshot();
            data.cards.Add((CardData)card.GetState());
        }
        data.money = money;
    }

    public Card AddCard(CardInfo cardInfo) {
        return AddCard(new Card(cardInfo), cards);
    }

    /// <summary>
    /// Adds one unit of the card: a stackable card joins the stack with its id, any other card is
    /// added as a new card of quantity 1 that keeps the durability. Returns the card in the list.
    /// </summary>
    protected virtual Card AddCard(Card card, List<Card> cardsInventory) {
        if (card.cardInfo.isStackable) {
            Card stack = GetCard(card.cardInfo.id, cardsInventory);
            if (stack != null) {
                stack.quantity++;
                return stack;
            }
        }

        Card newCard = new Card(card.cardInfo);
        newCard.durability = card.durability;
        cardsInventory.Add(newCard);
        return newCard;
    }

    public void RemoveCard(Card card) {
        RemoveCard(card, cards);
    }

    /// <summary>
    /// Removes one unit: the last one takes the card out of the list.
    /// </summary>
    protected virtual void RemoveCard(Card card, List<Card> cardsInventory) {
        if (card.quantity > 1) {
            card.quantity--;
        }
        else {
            cardsInventory.Remove(card);
        }
    }

    /// <summary>
    /// The room card for the given room type, or null.
    /// </summary>
    public Card GetCard(RoomType roomType) {
        foreach (Card card in cards) {
            if (card.cardInfo.Type == CardType.Room && ((RoomCardInfo)card.cardInfo).roomType == roomType) {
                return card;
            }
        }
        return null;
    }

    protected Card GetCard(string id, List<Card> cardsInventory) {
        foreach (Card card in cardsInventory) {
            if (card.cardInfo.id == id) {
                return card;
            }
        }
        return null;
    }

    /// <summary>
    /// Counts the cards outside the backpack and equipment: stacks when stackItems is true, units
    /// otherwise.
    /// </summary>
    public int InventoryItemsCount(bool stackItems = false) {
        if (stackItems) return cards.Count;

        int result = 0;
        foreach (Card card in cards) {
            result += card.quantity;
        }
        return result;
    }

    /// <summary>
    /// This side gives one unit of the card away and is paid the price.
    /// </summary>
    public void SellCard(Card card, int price) {
        RemoveCard(card, cards);
        money += price;
    }

    /// <summary>
    /// This side takes one unit of the card and pays the price.
    /// </summary>
    public void BuyCard(Card card, int price) {
        AddCard(card, cards);
        money -= price;
    }

    /// <summary>
    /// Sells every card outside the backpack and equipment at its recycle price and returns the
    /// gold earned.
    /// </summary>
    public int RecycleInventory() {
        int gold = 0;
        foreach (Card card in new List<Card>(cards)) {
            int quantity = card.quantity;
            for (int i = 0; i < quantity; i++) {
                gold += card.RecyclePrice;
                SellCard(card, card.RecyclePrice);
            }
        }
        return gold;
    }
}
