/*
 * Shows an Inventory as mini card tiles under this transform, reusing existing tiles where it can
 * instead of rebuilding them. SetOwner must run before UpdateInventory, which reads the owner's
 * money, card count and cards. A player inventory can also get six equipment slot tiles placed
 * ahead of the item tiles. Selection is kept per panel but coordinated across paired panels:
 * selecting in one clears the others, and every select or deselect is passed to an
 * InventoryClickHandler. Equipment slot tiles and item tiles are kept in two lists, and Toggle and
 * Interactable act on both.
 */
using SmartLocalization;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIInventory : MonoBehaviour, IMultilingual
{
    [SerializeField] GameObject miniCardPrefab;
    [SerializeField] GameObject columnMiniCardPrefab;
    [SerializeField] Color itemsBackgroundColor;
    [SerializeField] Text emptyInventoryText;
    [SerializeField] Text moneyText;
    [SerializeField] Text itemsNumberText;
    [SerializeField] InventoryClickHandler inventoryClickHandler;

    /// <summary>
    /// Panels whose selection excludes this one's. UpdatePairedInventories refreshes them,
    /// OnDeselect sends a null click to the handler for each, and UpdateInventory asks them before
    /// clearing a stale selection.
    /// </summary>
    [SerializeField] public UIInventory[] pairedInventories;
    
    /// <summary>
    /// Besides choosing the column prefab, this makes tiles get a shop price. isShop then picks the
    /// sell price over the buy price.
    /// </summary>
    [SerializeField] bool showInColumn;
    
    [SerializeField] public bool isShop;

    /// <summary>
    /// When set, UpdateInventory returns after the equipment slots and never builds item tiles.
    /// </summary>
    [SerializeField] bool showEquippedItems;
    /// <summary>
    /// True gives one tile per card with its quantity shown. False gives one tile per unit, so a
    /// card with quantity 3 becomes three tiles.
    /// </summary>
    [SerializeField] bool stackItems;
    /// <summary>
    /// Together with ItemsLimit, this pads the panel with empty tiles up to the limit and lets
    /// IsFull report true.
    /// </summary>
    [SerializeField] bool isLimited;
    [SerializeField] Sprite[] emptySlotSprites;

    public int ItemsLimit { get; set; }

    /// <summary>
    /// Six slot tiles in fixed slot order, indexes 0 to 5, or empty when no slots are shown.
    /// </summary>
    List<UIMiniCard> equipmentCards = new List<UIMiniCard>();
    /// <summary>
    /// Item tiles and empty padding tiles built by the latest UpdateInventory, in display order.
    /// </summary>
    List<UIMiniCard> spawnedCards = new List<UIMiniCard>();
    /// <summary>
    /// Only the parameterless Toggle flips this. Toggle(bool) shows or hides tiles without updating
    /// it.
    /// </summary>
    bool isEnabled = true;

    [SerializeField] private bool filterEnabled;
    [SerializeField] InventoryFilter filter;
    public InventoryFilter Filter
    {
        get
        {
            return filter;
        }
    }

    Inventory inventory;

    UIMiniCard selectedCard;

    public UIMiniCard SelectedCard => selectedCard;

    public void Toggle()
    {
        isEnabled = !isEnabled;

        Toggle(isEnabled);
    }

    public void Toggle(bool active)
    {
        foreach (UIMiniCard card in equipmentCards)
        {
            card.gameObject.SetActive(active);
        }

        foreach (UIMiniCard card in spawnedCards)
        {
            card.gameObject.SetActive(active);
        }
    }

    bool interactable;
    public bool Interactable
    {
        get { return interactable; }
        set 
        { 
            interactable = value;
            foreach (UIMiniCard card in equipmentCards)
            {
                card.Interactable = value;
            }
            foreach (UIMiniCard card in spawnedCards)
            {
                card.Interactable = value;
            }
        }
    }
    
    public void UpdateLanguage()
    {
        if (emptyInventoryText != null)
        {
            emptyInventoryText.text = LanguageManager.Instance.GetTextValue("INVENTORY_NO_CARDS");
        }

        inventoryClickHandler.UpdateLanguage();
    }

    /// <summary>
    /// The deselect only runs while a GameManager instance exists. It clears this panel's highlight
    /// and sends null clicks for this panel and its paired panels.
    /// </summary>
    private void OnDisable()
    {
        if (GameManager.Instance != null)
        {
            OnDeselect();
        }
    }

    public void SetOwner(Inventory ownerInventory)
    {
        inventory = ownerInventory;
    }

    public void UpdatePairedInventories()
    {
        foreach (UIInventory inv in pairedInventories)
        {
            inv.UpdateInventory();
        }
    }

    /// <summary>
    /// A type of -1 turns filtering off. Any other value is cast to CardType and becomes a new
    /// filter. The filterEnabled state stays in place for later calls to UpdateInventory().
    /// </summary>
    public void UpdateInventory(int type)
    {
        if(type == -1)
        {
            filterEnabled = false;

            UpdateInventory();
        }
        else
        {
            filterEnabled = true;
            filter = new InventoryFilter((CardType)type);

            UpdateInventory();
        }
    }

    /// <summary>
    /// Takes a tile from the usedCards pool when one fits and only instantiates a tile when none
    /// does. A null inventoryCard, used for padding, takes only a pool tile that holds no card. A
    /// real card takes the first pool tile that is either empty or has the same cardInfo id. A
    /// reused tile moves to sibling index orderNumber and goes from the pool into spawnedCards.
    /// </summary>
    void TrySpawnCard(Card inventoryCard, int orderNumber, List<UIMiniCard> usedCards)
    {
        bool replaced = false;

        foreach (UIMiniCard card in usedCards)
        {
            //if one of cards are empty place there
            if (inventoryCard == null || card.Card == null)
            {
                
                if (card.Card == null)
                {
                    replaced = true;

                    card.InitInventoryCard(inventoryCard, itemsBackgroundColor, OnSelect, showInColumn ? (isShop ? ShopUI.shopInventory.GetShopSellPrice(inventoryCard) : ShopUI.shopInventory.GetShopBuyPrice(inventoryCard)) : 0, stackItems);
                    card.transform.SetSiblingIndex(orderNumber);
                    spawnedCards.Add(card);
                    // Removing from the list being enumerated is only safe because the break comes
                    // next. Another MoveNext on the changed List would throw.
                    usedCards.Remove(card);

                    break;
                }
            }
            //if they are same update
            else if (inventoryCard.cardInfo.id == card.Card.cardInfo.id)
            {
                replaced = true;

                card.InitInventoryCard(inventoryCard, itemsBackgroundColor, OnSelect, showInColumn ? (isShop ? ShopUI.shopInventory.GetShopSellPrice(inventoryCard) : ShopUI.shopInventory.GetShopBuyPrice(inventoryCard)) : 0, stackItems);
                card.transform.SetSiblingIndex(orderNumber);
                spawnedCards.Add(card);
                usedCards.Remove(card);

                break;
            }
        }

        if (!replaced)
        {
            spawnedCards.Add(SpawnCard(inventoryCard, orderNumber));
        }
    }

    /// <summary>
    /// Full refresh order: money and count labels, then equipment slots, then item tiles rebuilt
    /// from the pool, then padding, then a selection check, then cleanup of unused tiles and the
    /// empty-text toggle. forceDeselect clears the selection even when the selected tile is still
    /// present.
    /// </summary>
    public void UpdateInventory(bool forceDeselect = false)
    {
        if(moneyText != null)
        {
            moneyText.text = inventory.Money + "₴";
        }

        if (itemsNumberText != null)
        {
            itemsNumberText.text = inventory.InventoryItemsCount(false) + " " + LanguageManager.Instance.GetTextValue("CARDS").ToLower();
        }

        int orderNumber = 0;
        // Slots only apply to a player inventory on a panel set to show equipment. Any other panel
        // drops its slot tiles in the last branch.
        if (inventory.Type == InventoryType.Player && showEquippedItems)
        {
            // Slots are shown when there is no filter, or when the filter is for equipment that is
            // not the backpack.
            if(!filterEnabled || (filter.cardType == CardType.Equipment && !filter.backpack))
            {
                var currentEquipment = ((PlayerInventory)inventory).GetEquipment();
                // Item tiles start at sibling index 6 so they follow the six slot tiles.
                orderNumber = 6;

                // Existing slot tiles are re-initialised in place. An empty slot gets placeholder
                // sprites 0, 1, 2, 2, 3, 4 in slot order, so slots 2 and 3, both rings, share a
                // sprite.
                if (equipmentCards.Count > 0)
                {
                    if (currentEquipment[0] == null)
                    {
                        equipmentCards[0].InitEmptyCard(emptySlotSprites[0], itemsBackgroundColor, OnSelect);
                    }
                    else
                    {
                        equipmentCards[0].InitInventoryCard(currentEquipment[0], itemsBackgroundColor, OnSelect, 0, true);
                    }

                    if (currentEquipment[1] == null)
                    {
                        equipmentCards[1].InitEmptyCard(emptySlotSprites[1], itemsBackgroundColor, OnSelect);
                    }
                    else
                    {
                        equipmentCards[1].InitInventoryCard(currentEquipment[1], itemsBackgroundColor, OnSelect, 0, true);
                    }

                    if (currentEquipment[2] == null)
                    {
                        equipmentCards[2].InitEmptyCard(emptySlotSprites[2], itemsBackgroundColor, OnSelect);
                    }
                    else
                    {
                        equipmentCards[2].InitInventoryCard(currentEquipment[2], itemsBackgroundColor, OnSelect, 0, true);
                    }

                    if (currentEquipment[3] == null)
                    {
                        equipmentCards[3].InitEmptyCard(emptySlotSprites[2], itemsBackgroundColor, OnSelect);
                    }
                    else
                    {
                        equipmentCards[3].InitInventoryCard(currentEquipment[3], itemsBackgroundColor, OnSelect, 0, true);
                    }

                    if (currentEquipment[4] == null)
                    {
                        equipmentCards[4].InitEmptyCard(emptySlotSprites[3], itemsBackgroundColor, OnSelect);
                    }
                    else
                    {
                        equipmentCards[4].InitInventoryCard(currentEquipment[4], itemsBackgroundColor, OnSelect, 0, true);
                    }

                    if (currentEquipment[5] == null)
                    {
                        equipmentCards[5].InitEmptyCard(emptySlotSprites[4], itemsBackgroundColor, OnSelect);
                    }
                    else
                    {
                        equipmentCards[5].InitInventoryCard(currentEquipment[5], itemsBackgroundColor, OnSelect, 0, true);
                    }
                }
                else
                {
                    // On the first show, one tile per slot is spawned at sibling indexes 0 to 5:
                    // weapon, armor, two rings, backpack, utility. Empty slots pick their
                    // placeholder through the EquipmentType overload.
                    if (currentEquipment[0] == null)
                    {
                        equipmentCards.Add(SpawnCard(EquipmentType.Weapon, 0));
                    }
                    else
                    {
                        equipmentCards.Add(SpawnCard(currentEquipment[0], 0));
                    }

                    if (currentEquipment[1] == null)
                    {
                        equipmentCards.Add(SpawnCard(EquipmentType.Armor, 1));
                    }
                    else
                    {
                        equipmentCards.Add(SpawnCard(currentEquipment[1], 1));
                    }

                    if (currentEquipment[2] == null)
                    {
                        equipmentCards.Add(SpawnCard(EquipmentType.Ring, 2));
                    }
                    else
                    {
                        equipmentCards.Add(SpawnCard(currentEquipment[2], 2));
                    }

                    if (currentEquipment[3] == null)
                    {
                        equipmentCards.Add(SpawnCard(EquipmentType.Ring, 3));
                    }
                    else
                    {
                        equipmentCards.Add(SpawnCard(currentEquipment[3], 3));
                    }

                    if (currentEquipment[4] == null)
                    {
                        equipmentCards.Add(SpawnCard(EquipmentType.Backpack, 4));
                    }
                    else
                    {
                        equipmentCards.Add(SpawnCard(currentEquipment[4], 4));
                    }

                    if (currentEquipment[5] == null)
                    {
                        equipmentCards.Add(SpawnCard(EquipmentType.Utility, 5));
                    }
                    else
                    {
                        equipmentCards.Add(SpawnCard(currentEquipment[5], 5));
                    }
                }
            }
            //if filter is not equipment, destroy cards
            else if(equipmentCards.Count > 0)
            {
                foreach (UIMiniCard card in equipmentCards)
                {
                    Destroy(card.gameObject);
                }

                equipmentCards.Clear();
            }
        }
        //destroy equipment
        else if(equipmentCards.Count > 0)
        {
            foreach (UIMiniCard card in equipmentCards)
            {
                Destroy(card.gameObject);
            }

            equipmentCards.Clear();
        }

        // Panels that show equipment stop here, so spawnedCards is never built for them. A forced
        // deselect is still honoured.
        if(showEquippedItems)
        {
            if(forceDeselect)
                OnDeselect();

            return;
        }

        // With no filter, null is passed along with true as the second argument.
        List<Card> cardCollection = inventory.GetCards(filterEnabled ? filter : null, filterEnabled ? !filter.backpack : true);

        // The previous tiles become a reuse pool. spawnedCards is cleared so it can be rebuilt in
        // the new display order.
        List<UIMiniCard> usedCards = new List<UIMiniCard>(spawnedCards);
        spawnedCards.Clear();

        foreach (Card card in cardCollection)
        {
            if (stackItems)
            {
                TrySpawnCard(card, orderNumber, usedCards);
                orderNumber++;
            }
            else
            {
                // A quantity of 0 produces no tile here.
                for (int i = 0; i < card.quantity; i++)
                {
                    TrySpawnCard(card, orderNumber, usedCards);
                    orderNumber++;
                }
            }
        }

        // The current count is captured before the loop because spawnedCards grows inside it.
        // Example: ItemsLimit 8 with 5 tiles gives 3 empty tiles. A limit at or below the count
        // adds none.
        if (isLimited && ItemsLimit > spawnedCards.Count)
        {
            int amountOfCardsToSpawn = spawnedCards.Count;

            for (int i = 0; i < ItemsLimit - amountOfCardsToSpawn; i++)
            {
                TrySpawnCard(null, orderNumber, usedCards);
                orderNumber++;
            }
        }

        //Deselecting active card if it isnt present in inventory
        if (forceDeselect)
        {
            OnDeselect();
        }
        else if(IsDeselectNeeded())
        {
            bool shouldDeselect = true;
            //if any of paired are containing card, leave it alone
            foreach (var inv in pairedInventories)
            {
                if(!inv.IsDeselectNeeded())
                {
                    shouldDeselect = false;
                    break;
                }
            }

            if(shouldDeselect)
            {
                OnDeselect();
            }
        }

        //destroy leftover cards
        foreach (UIMiniCard card in usedCards)
        {
            if(!spawnedCards.Contains(card))
                Destroy(card.gameObject);
        }

        usedCards.Clear();

        if(emptyInventoryText != null)
        {
            // Padding tiles count as content, so a limited panel with a positive limit never shows
            // the empty text.
            emptyInventoryText.enabled = IsEmpty();
        }
    }

    /// <summary>
    /// True when nothing is selected or when the selected tile is in neither list any more, for
    /// example after cleanup destroyed it.
    /// </summary>
    public bool IsDeselectNeeded()
    {
        return selectedCard == null || (!spawnedCards.Contains(selectedCard) && !equipmentCards.Contains(selectedCard));
    }

    UIMiniCard SpawnCard(Card inventoryCard, int orderNumber)
    {
        UIMiniCard newMiniCard;

        if(showInColumn)
        {
            newMiniCard = Instantiate(columnMiniCardPrefab, transform, false).GetComponent<UIMiniCard>();            
        }
        else
        {
            newMiniCard = Instantiate(miniCardPrefab, transform, false).GetComponent<UIMiniCard>();
        }

        // New tiles are created as children of this transform and placed at the given sibling
        // index.
        newMiniCard.transform.SetSiblingIndex(orderNumber);
        newMiniCard.InitInventoryCard(inventoryCard, itemsBackgroundColor, OnSelect, showInColumn ? (isShop ? ShopUI.shopInventory.GetShopSellPrice(inventoryCard) : ShopUI.shopInventory.GetShopBuyPrice(inventoryCard)) : 0, stackItems);

        return newMiniCard;
    }

    UIMiniCard SpawnCard(EquipmentType type, int orderNumber)
    {
        UIMiniCard newMiniCard;

        if (showInColumn)
        {
            newMiniCard = Instantiate(columnMiniCardPrefab, transform, false).GetComponent<UIMiniCard>();
        }
        else
        {
            newMiniCard = Instantiate(miniCardPrefab, transform, false).GetComponent<UIMiniCard>();
        }

        newMiniCard.transform.SetSiblingIndex(orderNumber);
        // The EquipmentType value is cast directly to an index into emptySlotSprites.
        newMiniCard.InitEmptyCard(emptySlotSprites[(int)type], itemsBackgroundColor, OnSelect);

        return newMiniCard;
    }

    public bool IsEmpty()
    {
        return spawnedCards.Count == 0;
    }

    /// <summary>
    /// A limited panel counts as full only when at least ItemsLimit shown cards hold a real card.
    /// Having fewer mini cards than the limit returns false before any counting is done.
    /// </summary>
    public bool IsFull()
    {
        if(!isLimited)
        {
            return false;
        }
        else if(spawnedCards.Count < ItemsLimit)
        {
            return false;
        }

        int counter = 0;

        // Padding tiles hold no Card and are not counted. Example: limit 4 with four tiles, one of
        // them padding, gives counter 3, so the result is false.
        foreach (var card in spawnedCards)
        {
            if(card.Card != null)
            {
                counter++;
            }
        }

        return counter >= ItemsLimit;
    }

    /// <summary>
    /// Clears this panel's highlight and selection, then sends a null click for this panel and for
    /// each paired panel. The paired panels' own selectedCard fields and highlights are left as
    /// they are.
    /// </summary>
    public void OnDeselect()
    {
        if(selectedCard != null)
        {
            selectedCard.Deselect();
        }

        selectedCard = null;

        inventoryClickHandler.OnClick(null, this);

        foreach (UIInventory inv in pairedInventories)
        {
            inventoryClickHandler.OnClick(null, inv);
        }
    }

    /// <summary>
    /// Called back by a tile's OnClick with that tile, or with null. With paired panels, a null
    /// click clears selection and then re-sends the first paired panel that still reports a
    /// selected card. A real click makes every paired panel deselect before this click is
    /// forwarded. Without paired panels the click is forwarded directly.
    /// </summary>
    public void OnSelect(UIMiniCard clickedCard)
    {
        if (selectedCard != null)
        {
            selectedCard.Deselect();
        }

        selectedCard = clickedCard;

        if(pairedInventories != null && pairedInventories.Length > 0)
        {
            if (selectedCard == null)
            {
                OnDeselect();

                foreach (UIInventory inv in pairedInventories)
                {
                    if (inv.SelectedCard != null)
                    {
                        inventoryClickHandler.OnClick(inv.SelectedCard, inv);
                        break;
                    }
                }
            }
            else
            {
                foreach (UIInventory inv in pairedInventories)
                {
                    inv.OnDeselect();
                }

                inventoryClickHandler.OnClick(clickedCard, this);
            }
        }
        else
        {
            inventoryClickHandler.OnClick(clickedCard, this);
        }

        if(selectedCard != null)
        {
            // Under the Roulette action the click is still forwarded, but the tile gets no
            // highlight.
            if(inventoryClickHandler.ActionType != InventoryActionType.Roulette)
            {
                selectedCard.Select();
            }
        }
    }
}
