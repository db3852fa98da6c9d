/*
 * Shop stock with per-item price modifiers. ShopTable creates a random buy and sell modifier for
 * each card id on its first lookup and keeps its entries sorted by sell modifier. ShopInventory
 * combines these with the shop level and the player's Trader skill to price cards. Generate fills
 * stock and gold for a level, and SetState and CreateSnapshot carry the level and the table.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class ShopTable
{
    [Serializable]
    public class ShopItem
    {
        public string id;
        public float shopBuyModifier;
        public float shopSellModifier;
    }

    public List<ShopItem> items = new List<ShopItem>();
    
    public float GetShopBuyModifier(string id) {
        foreach (ShopItem item in items) {
            if (item.id == id) {
                return item.shopBuyModifier;
            }
        }
        return GenerateItem(id).shopBuyModifier;
    }

    public float GetShopSellModifier(string id) {
        foreach (ShopItem item in items) {
            if (item.id == id) {
                return item.shopSellModifier;
            }
        }
        return GenerateItem(id).shopSellModifier;
    }

    /// <summary>
    /// Modifiers are drawn from 0.8 to 1.2; the list is re-sorted ascending by sell modifier after
    /// each addition, which the highlight filter relies on.
    /// </summary>
    private ShopItem GenerateItem(string id) {
        ShopItem newItem = new ShopItem();
        newItem.id = id;
        newItem.shopSellModifier = UnityEngine.Random.Range(0.8f, 1.2f);
        newItem.shopBuyModifier = UnityEngine.Random.Range(0.8f, 1.2f);
        items.Add(newItem);
        items.Sort((a, b) => a.shopSellModifier.CompareTo(b.shopSellModifier));
        return newItem;
    }
}

public class ShopInventory : Inventory
{
    private int levelNum;
    private ShopTable shopTable = new ShopTable();

    public override void SetState(IData data) {
        base.SetState(data);
        ShopInventoryData d = (ShopInventoryData)data;
        this.data = d;
        
        levelNum = d.levelNum;
        shopTable = d.shopTable;
    }

    /// <summary>
    /// Save the state of the inventory into a data struct, and store it in data variable.
    /// </summary>
    public override void CreateSnapshot() {
        ShopInventoryData d = new ShopInventoryData();
        // The table object is shared with the snapshot rather than copied, so modifiers generated
        // later also appear in it.
        d.shopTable = shopTable;


        d.levelNum = levelNum;

        data = d;

        base.CreateSnapshot();
    }

    public override InventoryType Type => InventoryType.Shop;

    public override List<Card> GetCards(InventoryFilter filter = null, bool sort = false) {
        List<Card> listToReturn = new List<Card>();

        if (filter == null) {
            listToReturn.AddRange(cards);
        }
        else if (filter.highlight) {
            // Walks the table from the lowest sell modifier and returns up to two stocked cards;
            // ids without a generated entry are never highlighted.
            int i = 2;
            foreach (ShopTable.ShopItem item in shopTable.items) {
                Card card = GetCard(item.id, cards);
                if (card != null) {
                    i--;
                    listToReturn.Add(card);

                    if (i == 0) break;
                }
            }
        }
        else {
            foreach (Card card in cards) {
                if (card.cardInfo.Type == filter.cardType) {
                    listToReturn.Add(card);
                }
            }
        }

        return listToReturn;
    }

    public void Generate(ShopInfo shopInfo, int levelNumber) {
        List<CardInfo> cardInfos = shopInfo.RandomCards();

        foreach (CardInfo info in cardInfos) {
            AddCard(info);
        }

        // levelNum stays 0 until Generate or SetState sets it, and every price uses it.
        levelNum = levelNumber;
        money = shopInfo.RandomGold(levelNumber);
    }

    public int GetShopSellPrice(Card card) {
        // The sell price is floored at one above the buy price. Example: a base buy of 50 with
        // Trader gives 55; a base sell of 60 x 0.9 modifier x 0.9 gives 48, so the result is 56.
        return Mathf.Max((int)(card.ShopSellPrice(levelNum) * shopTable.GetShopSellModifier(card.cardInfo.id) * (GameManager.Instance.ActivePlayer.HasSkill(SkillType.Trader) ? 0.9f : 1)), GetShopBuyPrice(card) + 1);
    }

    public int GetShopBuyPrice(Card card) {
        return Mathf.Max(card.RecyclePrice + 1, (int)(card.ShopBuyPrice(levelNum) * shopTable.GetShopBuyModifier(card.cardInfo.id) * (GameManager.Instance.ActivePlayer.HasSkill(SkillType.Trader) ? 1.1f : 1)));
    }
}
