using System;

/// <summary>
/// A card held in an inventory: its info, how many are stacked and, for equipment, the durability
/// left (1 is new, 0 is broken).
/// </summary>
[Serializable]
public class Card : ISerializable, IComparable<Card>
{
    public CardInfo cardInfo;
    public int quantity = 1;
    public float durability = 1f;

    private CardData data;

    public Card(CardInfo cardInfo) {
        this.cardInfo = cardInfo;
    }

    public Card(CardData data) {
        SetState(data);
    }

    public int RecyclePrice => cardInfo.recyclePrice;

    public int ShopBuyPrice(int levelNum) {
        return cardInfo.ShopBuyPrice(levelNum);
    }

    public int ShopSellPrice(int levelNum) {
        return cardInfo.ShopSellPrice(levelNum);
    }

    /// <summary>
    /// Uses the consumable as the active player; the card leaves the inventory only when the action
    /// says it was used.
    /// </summary>
    public void Use() {
        if (Spawner.ConsumableAction((ConsumableCardInfo)cardInfo, GameManager.Instance.ActivePlayer)) {
            GameManager.Instance.ActivePlayer.inventory.RemoveCard(this);
        }
    }

    /// <summary>
    /// Cards are ordered by type, then by id.
    /// </summary>
    public int CompareTo(Card other) {
        if (cardInfo.Type != other.cardInfo.Type) {
            return cardInfo.Type.CompareTo(other.cardInfo.Type);
        }
        return string.CompareOrdinal(cardInfo.id, other.cardInfo.id);
    }

    public IData GetState() {
        return data;
    }

    public void SetState(IData _data) {
        data = (CardData)_data;
        cardInfo = Spawner.Instance.GetCardInfo(data.id);
        quantity = data.quantity;
        durability = data.durability;
    }

    public void CreateSnapshot() {
        data = new CardData();
        data.id = cardInfo.id;
        data.quantity = quantity;
        data.durability = durability;
    }
}
