/*
 * Drives the card-detail panel beside an inventory. When a mini card is clicked, it fills a large
 * card preview and rewires up to four buttons according to the serialized action type. Inventory
 * and end-screen clicks are deferred through the game manager's delay function, while shop and
 * battle clicks run at once. Button listeners are cleared and re-added on each click, and their
 * closures capture the clicked card and inventory, so buy, sell, recycle, equip and backpack moves
 * act on the card that was showing. selectedCard is the only state kept between clicks; after a
 * trade it is used to recompute whether the shop button is still affordable.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public partial class InventoryClickHandler : MonoBehaviour, IMultilingual
{
    /// <summary>
    /// Selects which of the four handlers OnClick dispatches to; a value matching none of them
    /// makes a click do nothing.
    /// </summary>
    [SerializeField]
    private InventoryActionType actionType;

    [SerializeField] private UICard uiCard;

    [SerializeField] private Text noCardSelectedText;

    [SerializeField] private Button button1;
    [SerializeField] private Text button1Text;

    [SerializeField] private Button button2;
    [SerializeField] private Text button2Text;

    [SerializeField] private Button button3;
    [SerializeField] private Text button3Text;
    
    [SerializeField] private Button button4;
    [SerializeField] private Text button4Text;

    /// <summary>
    /// Written only by the shop handler, including with null when nothing is selected. It is read
    /// after a buy or sell to re-evaluate button1 against the card still on display.
    /// </summary>
    private UIMiniCard selectedCard;

    public InventoryActionType ActionType
    {
        get { return actionType; }
    }

    /// <summary>
    /// Skips the placeholder text when none is assigned in the inspector.
    /// </summary>
    public void UpdateLanguage()
    {
        if (noCardSelectedText != null)
        {
            noCardSelectedText.text = LanguageManager.Instance.GetTextValue("INVENTORY_NO_CARD_SELECTED");
        }
    }

    /// <summary>
    /// clickedCard may be null, meaning nothing is selected; each handler deals with that case
    /// itself.
    /// </summary>
    public void OnClick(UIMiniCard clickedCard, UIInventory inventory)
    {
        if (actionType == InventoryActionType.Inventory)
        {
            GameManager.Instance.DelayFunction(() => OnInventoryClick(clickedCard, inventory));
        }
        else if (actionType == InventoryActionType.EndScreen)
        {
            GameManager.Instance.DelayFunction(() => OnEndScreenClick(clickedCard, inventory));
        }
        else if (actionType == InventoryActionType.Shop)
        {
            OnShopClick(clickedCard, inventory);
        }
        else if (actionType == InventoryActionType.Battle)
        {
            OnBattleClick(clickedCard, inventory);
        }
    }

    /// <summary>
    /// Only a successful consumable action shows the item on the character, removes it, refreshes
    /// the battle screen and reports the use; a failed action leaves the card in the inventory. The
    /// cast requires the card's info to be a ConsumableCardInfo, otherwise it throws
    /// InvalidCastException.
    /// </summary>
    private void OnBattleClick(UIMiniCard clickedCard, UIInventory inventory)
    {
        if (clickedCard != null && Spawner.ConsumableAction(
            (ConsumableCardInfo) clickedCard.Card.cardInfo, GameManager.Instance.ActivePlayer))
        {
            GameManager.Instance.ActivePlayer.characterVisuals.ShowItem(clickedCard.Card);
            GameManager.Instance.ActivePlayer.inventory.RemoveCard(clickedCard.Card);
            UIManager.Instance.UpdateScreen(ScreenType.Battle);
            GameManager.Instance.OnUseItemInBattle();
        }
    }

    private void OnShopClick(UIMiniCard clickedCard, UIInventory inventory)
    {
        // Stored before the null check, so a deselect also clears selectedCard and later trades
        // skip the affordability refresh.
        selectedCard = clickedCard;
        
        if (clickedCard == null)
        {
            button1.gameObject.SetActive(false);
            button2.gameObject.SetActive(false);
            button3.gameObject.SetActive(false);
            button4.gameObject.SetActive(false);
            uiCard.gameObject.SetActive(false);
            noCardSelectedText.enabled = true;
            return;
        }

        // Shop mode uses only button1, for either buying or selling.
        button1.gameObject.SetActive(true);
        button2.gameObject.SetActive(false);
        button3.gameObject.SetActive(false);
        button4.gameObject.SetActive(false);
        uiCard.gameObject.SetActive(true);
        noCardSelectedText.enabled = false;
        
        uiCard.Init(clickedCard.Card);
        
        // Without clearing, listeners from earlier clicks would accumulate and one press would
        // trade several cards.
        button1.onClick.RemoveAllListeners();
        
        // A shop inventory offers buying at the shop's sell price, enabled only if the player's
        // money covers it. For example, a price of 30 with 25 money leaves the button disabled.
        if (inventory.isShop)
        {
            button1Text.text = LanguageManager.Instance.GetTextValue("INVENTORY_BUY_CARD") + " " +
                               ShopUI.shopInventory.GetShopSellPrice(clickedCard.Card) + "₴";
            button1.interactable = GameManager.Instance.ActivePlayer.inventory.Money >=
                                   ShopUI.shopInventory.GetShopSellPrice(clickedCard.Card);
            button1.onClick.AddListener(() => {BuyCard(clickedCard.Card, inventory);
                SoundManager.Play(UIManager.Instance.shopBuySound);
            });
        }
        else
        {
            // The player's own inventory offers selling at the shop's buy price, enabled only
            // while the shop has enough money to pay that price.
            button1Text.text = LanguageManager.Instance.GetTextValue("INVENTORY_SELL_CARD") + " " +
                               ShopUI.shopInventory.GetShopBuyPrice(clickedCard.Card) + "₴";
            button1.interactable = ShopUI.shopInventory.Money >=
                                   ShopUI.shopInventory.GetShopBuyPrice(clickedCard.Card);
            button1.onClick.AddListener(() =>
            {
                SellCard(clickedCard.Card, inventory);
                SoundManager.Play(UIManager.Instance.shopSellSound);
            });
        }
    }

    private void OnEndScreenClick(UIMiniCard clickedCard, UIInventory inventory)
    {
        // Button2 is always visible on the end screen; button1, button3 and button4 are shown only
        // by the branches below.
        button1.gameObject.SetActive(false);
        button2.gameObject.SetActive(true);
        button3.gameObject.SetActive(false);
        button4.gameObject.SetActive(false);

        PlayerInventory playerInventory = GameManager.Instance.ActivePlayer.inventory;
        
        // With no card or an empty slot, the buttons become bulk moves: button2 empties the
        // backpack into the inventory and is enabled only when the backpack holds items.
        if (clickedCard == null || clickedCard.Card == null)
        {
            button4.gameObject.SetActive(true);

            button2Text.text = LanguageManager.Instance.GetTextValue("ALL_TO_INVENTORY");
            button2.interactable = playerInventory.BackpackItemsCount(false) > 0;
            button2.onClick.RemoveAllListeners();
            button2.onClick.AddListener(() =>
            {
                playerInventory.EmptyBackpack();
                inventory.UpdateInventory(false);
                inventory.UpdatePairedInventories();
            });

            button4Text.text = LanguageManager.Instance.GetTextValue("ALL_TO_BACKPACK");
            // Moving everything to the backpack needs a non-empty inventory and enough free
            // backpack space for all of it. For example, capacity 10 with 6 in the backpack leaves
            // 4 free, so 5 inventory items keep the button disabled.
            button4.interactable = playerInventory.InventoryItemsCount(false) > 0 && (playerInventory.BackpackCapacity - playerInventory.BackpackItemsCount(false)) >= playerInventory.InventoryItemsCount(false);
            button4.onClick.RemoveAllListeners();
            button4.onClick.AddListener(() =>
            {
                playerInventory.FillBackpack();
                inventory.UpdateInventory(false);
                inventory.UpdatePairedInventories();
            });
        }
        else
        {
            // Recycling is offered only when the inventory view is not filtered to the backpack.
            if (!inventory.Filter.backpack)
            {
                button1.gameObject.SetActive(true);
                button1Text.text = LanguageManager.Instance.GetTextValue("INVENTORY_RECYCLE_CARD") + " " + clickedCard.Card.RecyclePrice + "₴";
                button1.onClick.RemoveAllListeners();
                button1.onClick.AddListener(PlayRecycleSound);
                button1.onClick.AddListener(() => RecycleCard(clickedCard.Card, inventory));
            }

            // Enabled only while the first paired inventory is not full; an empty
            // pairedInventories list would throw here.
            button2.interactable = !inventory.pairedInventories[0].IsFull();
            button2Text.text = inventory.Filter.backpack
                ? LanguageManager.Instance.GetTextValue("TO_INVENTORY")
                : LanguageManager.Instance.GetTextValue("TO_BACKPACK");
            button2.onClick.RemoveAllListeners();
            if (inventory.Filter.backpack)
            {
                button2.onClick.AddListener(() =>
                {
                    playerInventory.TakeFromBackpack(clickedCard.Card);
                    inventory.UpdateInventory(false);
                    inventory.UpdatePairedInventories();
                });
            }
            else
            {
                button2.onClick.AddListener(() =>
                {
                    playerInventory.PutToBackpack(clickedCard.Card);
                    inventory.UpdateInventory(false);
                    inventory.UpdatePairedInventories();
                    // Re-running the handler with the same card rebuilds the buttons for the
                    // card's new location; the take-from-backpack branch does not do this.
                    OnEndScreenClick(clickedCard, inventory);
                });
            }

            button3.gameObject.SetActive(true);
            button3Text.text = LanguageManager.Instance.GetTextValue("INVENTORY_CARD_INFO");
            button3.onClick.RemoveAllListeners();
            button3.onClick.AddListener(() => HighlightCard(clickedCard));
        }

        // Disabled buttons get labels at half alpha. This also applies to hidden buttons, whose
        // interactable state may be left over from earlier clicks.
        button1Text.color = button1.interactable ? Color.white : new Color(1, 1, 1, 0.5f);
        button2Text.color = button2.interactable ? Color.white : new Color(1, 1, 1, 0.5f);
        button3Text.color = button3.interactable ? Color.white : new Color(1, 1, 1, 0.5f);
        button4Text.color = button4.interactable ? Color.white : new Color(1, 1, 1, 0.5f);
    }

    private void OnInventoryClick(UIMiniCard clickedCard, UIInventory inventory)
    {
        Player player = GameManager.Instance.ActivePlayer;

        // Reset because the equipment branch may have disabled button2 on an earlier click.
        button2.interactable = true;

        button1.gameObject.SetActive(false);
        button2.gameObject.SetActive(false);
        button3.gameObject.SetActive(false);
        button4.gameObject.SetActive(false);

        if (clickedCard == null)
        {
            uiCard.gameObject.SetActive(false);
            noCardSelectedText.text = LanguageManager.Instance.GetTextValue("INVENTORY_NO_CARD_SELECTED");
            noCardSelectedText.enabled = true;
            return;
        }

        // A mini card without a card, such as an empty slot, gets a different message than having
        // no selection.
        if (clickedCard.Card == null)
        {
            uiCard.gameObject.SetActive(false);
            noCardSelectedText.text = LanguageManager.Instance.GetTextValue("INVENTORY_NO_EQUIPMENT");
            noCardSelectedText.enabled = true;
            return;
        }

        uiCard.gameObject.SetActive(true);
        noCardSelectedText.enabled = false;
        uiCard.Init(clickedCard.Card);

        button1Text.text = LanguageManager.Instance.GetTextValue("INVENTORY_RECYCLE_CARD") + " " + clickedCard.Card.RecyclePrice + "₴";
        button1.onClick.RemoveAllListeners();
        
        // Pressing recycle writes a console message, plays the sound and then recycles, because
        // three listeners are attached.
        button1.onClick.AddListener(
            delegate
            {
                UIManager.Instance.WriteConsole(new ConsoleMessage("CONSOLE_MESSAGE_RECYCLED_CARD", new []{LanguageManager.Instance.GetTextValue(clickedCard.Card.cardInfo.TitleLanguageKey), clickedCard.Card.cardInfo.recyclePrice.ToString()}, MessageType.Regular), 0f);
            });
        
        button1.onClick.AddListener(PlayRecycleSound);
        
        button1.onClick.AddListener(() => RecycleCard(clickedCard.Card, inventory));
        
        button1.gameObject.SetActive(true);

        // A use button appears only for consumables flagged ForLevel that are not boss items.
        if (clickedCard.Card.cardInfo.Type == CardType.Consumable && clickedCard.Card.cardInfo.ForLevel)
        {
            ConsumableCardInfo cardInfo = (ConsumableCardInfo) clickedCard.Card.cardInfo;

            if (cardInfo.consumableType != ConsumableType.BossItem)
            {
                button2Text.text = LanguageManager.Instance.GetTextValue("INVENTORY_USE_CARD");
                button2.onClick.RemoveAllListeners();
                button2.onClick.AddListener(() => UseConsumableCard(clickedCard.Card, inventory));
                
                button2.gameObject.SetActive(true);
            }
        }

        if (clickedCard.Card.cardInfo.Type == CardType.Equipment)
        {
            button2.onClick.RemoveAllListeners();

            // The sound listener is added in every equipment case. When the button is disabled for
            // lacking the Mine skill, it is the only listener.
            button2.onClick.AddListener(() => SoundManager.Play(UIManager.Instance.equipSound));
            
            if (player.inventory.IsEquipped(clickedCard.Card))
            {
                button2Text.text = LanguageManager.Instance.GetTextValue("INVENTORY_UNEQUIP_CARD");
                button2.onClick.AddListener(() =>
                {
                    player.inventory.Unequip(clickedCard.Card);

                    // The inventory view is refreshed with true, and then the player's equipment
                    // is refreshed after the change.
                    inventory.UpdateInventory(true);

                    player.UpdateEquipment();
                });
            }
            else
            {
                button2Text.text = LanguageManager.Instance.GetTextValue("INVENTORY_EQUIP_CARD");
                
                // Utility equipment needs the Mine skill; without it the equip button stays
                // visible but disabled.
                if (((EquipmentCardInfo) clickedCard.Card.cardInfo).equipmentType == EquipmentType.Utility && !player.HasSkill(SkillType.Mine))
                {
                    button2.interactable = false;
                }
                else
                {
                    button2.onClick.AddListener(() =>
                    {
                        player.inventory.Equip(clickedCard.Card);

                        inventory.UpdateInventory(true);

                        player.UpdateEquipment();
                    });
                }
            }

            button2.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Opens a modal dialog whose content is a freshly spawned full card, with a single Continue
    /// button.
    /// </summary>
    private void HighlightCard(UIMiniCard clickedCard)
    {
        ModalDialogDetails details =
            new ModalDialogDetails(string.Empty, new EventButtonDetails(LanguageManager.Instance.GetTextValue("CONTINUE")), false, true, null)
            {
                contentObjects = new[] {Spawner.Instance.SpawnCard(clickedCard.Card)},
            };

        UIManager.Instance.ShowDialog(details);
    }

    private void SellCard(Card card, UIInventory inventory)
    {
        // When only one copy is left, the selection is cleared first, because the card leaves the
        // list after the trade.
        if (card.quantity == 1)
        {
            inventory.OnDeselect();
        }

        // Both sides use the same shop buy price: the player's inventory sells the card and the
        // shop inventory buys it, so money and stock move together.
        GameManager.Instance.ActivePlayer.inventory.SellCard(card,
            ShopUI.shopInventory.GetShopBuyPrice(card));
        ShopUI.shopInventory.BuyCard(card, ShopUI.shopInventory.GetShopBuyPrice(card));

        inventory.UpdatePairedInventories();
        inventory.UpdateInventory(false);

        // After the trade, the shop's remaining money may no longer cover the displayed card's
        // price, so button1 is re-evaluated.
        if (selectedCard != null)
        {
            button1.interactable = ShopUI.shopInventory.Money >=
                                   ShopUI.shopInventory.GetShopBuyPrice(selectedCard.Card);
        }
    }

    /// <summary>
    /// Mirror of SellCard: the player buys at the shop's sell price and the shop sells at the same
    /// price, then button1 is re-checked against the player's money.
    /// </summary>
    private void BuyCard(Card card, UIInventory inventory)
    {
        if (card.quantity == 1)
        {
            inventory.OnDeselect();
        }

        GameManager.Instance.ActivePlayer.inventory.BuyCard(card,
            ShopUI.shopInventory.GetShopSellPrice(card));
        ShopUI.shopInventory.SellCard(card, ShopUI.shopInventory.GetShopSellPrice(card));

        inventory.UpdateInventory(false);
        inventory.UpdatePairedInventories();

        if (selectedCard != null)
        {
            button1.interactable = GameManager.Instance.ActivePlayer.inventory.Money >=
                                   ShopUI.shopInventory.GetShopSellPrice(selectedCard.Card);
        }
    }

    /// <summary>
    /// Recycling sells the card through the player's inventory at its recycle price with no shop
    /// counterpart. Equipment is refreshed afterwards.
    /// </summary>
    private void RecycleCard(Card card, UIInventory inventory)
    {
        if (card.quantity == 1)
        {
            inventory.OnDeselect();
        }

        GameManager.Instance.ActivePlayer.inventory.SellCard(card, card.RecyclePrice);
        inventory.UpdateInventory(false);

        GameManager.Instance.ActivePlayer.UpdateEquipment();
    }

    private void UseConsumableCard(Card card, UIInventory inventory)
    {
        // Deselects even if the consumable action then fails; the card is removed only on success.
        inventory.OnDeselect();

        if (Spawner.ConsumableAction((ConsumableCardInfo) card.cardInfo, GameManager.Instance.ActivePlayer))
        {
            GameManager.Instance.ActivePlayer.inventory.RemoveCard(card);
            inventory.UpdateInventory(false);
        }
    }

    /// <summary>
    /// Recycling reuses the equip sound.
    /// </summary>
    private void PlayRecycleSound()
    {
        SoundManager.Play(UIManager.Instance.equipSound);
    }
}
