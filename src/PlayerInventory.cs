/*
 * Player inventory split into a loose card list, a backpack list and six equipment slots. Cards
 * move between the loose list and the backpack through the AddCard and RemoveCard overrides, so
 * every move invokes the change callback given to the constructor. Equipping takes a card out of
 * the loose list and unequipping puts it back, and each is followed by a room status update.
 * Equipment cards feed stat bonuses through GetEquipmentBonus and lose durability through
 * DamageEquipment, which unequips and removes them once broken. Saving first empties the backpack
 * into the loose list and then stores the slots as card data.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SmartLocalization;
using UnityEngine;

public class PlayerInventory : Inventory
{
    /// <summary>
    /// Backpack contents; GetCards returns them for a backpack filter, and EmptyBackpack merges
    /// them back into the loose cards.
    /// </summary>
    private List<Card> backpackCards = new List<Card>();

    /// <summary>
    /// Invoked with the added card after each add and with null after each remove.
    /// </summary>
    private Action <Card> onInventoryChangedAction;

    public PlayerInventory(Action <Card> onInventoryChangedAction) {
        this.onInventoryChangedAction = onInventoryChangedAction;
    }

    /// <summary>
    /// Unavailable constructor due to onInventoryChangedAction being required.
    /// </summary>
    private PlayerInventory() { }

    #region Equipment

    private Card weapon;
    private Card armor;
    private Card ring1;
    private Card ring2;
    private Card backpack;
    private Card utility;

    public override void SetState(IData data) {
        base.SetState(data);
        // Throws InvalidCastException if data is not a PlayerInventoryData.
        PlayerInventoryData d = (PlayerInventoryData)data;
        this.data = d;

        // Every slot is rebuilt from data, so restoring state over a live inventory replaces the
        // equipped cards and their durability, and clears slots whose saved value is null.
        if (d.weapon == null) weapon = null;
        else weapon = new Card(d.weapon);

        if (d.armor == null) armor = null;
        else armor = new Card(d.armor);

        if (d.ring1 == null) ring1 = null;
        else ring1 = new Card(d.ring1);

        if (d.ring2 == null) ring2 = null;
        else ring2 = new Card(d.ring2);

        if (d.backpack == null) backpack = null;
        else backpack = new Card(d.backpack);

        if (d.utility == null) utility = null;
        else utility = new Card(d.utility);
    }

    /// <summary>
    /// Save the state of the inventory into a data struct, and store it in data variable.
    /// </summary>
    public override void CreateSnapshot() {
        // A fresh data object replaces the old one, so this call does not write into earlier
        // snapshots.
        PlayerInventoryData d = new PlayerInventoryData();
        data = d;

        // Backpack cards are not saved separately: snapshotting moves them into the loose list,
        // which also changes the live inventory.
        EmptyBackpack();

        if (weapon == null) d.weapon = null;
        else {
            weapon.CreateSnapshot();
            d.weapon = (CardData)weapon.GetState();
        }

        if (armor == null) d.armor = null;
        else {
            armor.CreateSnapshot();
            d.armor = (CardData)armor.GetState();
        }

        if (ring1 == null) d.ring1 = null;
        else {
            ring1.CreateSnapshot();
            d.ring1 = (CardData)ring1.GetState();
        }

        if (ring2 == null) d.ring2 = null;
        else {
            ring2.CreateSnapshot();
            d.ring2 = (CardData)ring2.GetState();
        }

        if (backpack == null) d.backpack = null;
        else {
            backpack.CreateSnapshot();
            d.backpack = (CardData)backpack.GetState();
        }

        if (utility == null) d.utility = null;
        else {
            utility.CreateSnapshot();
            d.utility = (CardData)utility.GetState();
        }

        // Runs last, after data already points at the new object.
        base.CreateSnapshot();
    }

    public override InventoryType Type => InventoryType.Player;

    /// <summary>
    /// Filter precedence: no filter returns all loose cards; a backpack filter returns the backpack
    /// list and ignores cardType; otherwise it returns loose cards of filter.cardType, restricted
    /// to battle cards when forBattle is set. Sorting uses Card's own comparison.
    /// </summary>
    public override List<Card> GetCards(InventoryFilter filter = null, bool sort = false) {
        List<Card> listToReturn = new List<Card>();

        if (filter == null) {
            listToReturn.AddRange(cards);
        }
        else if (filter.backpack) {
            listToReturn.AddRange(backpackCards);
        }
        else {
            foreach (Card card in cards) {
                if (card.cardInfo.Type == filter.cardType) {
                    if (!filter.forBattle || card.cardInfo.ForBattle) listToReturn.Add(card);
                }
            }
        }

        if (sort) listToReturn.Sort();

        return listToReturn;
    }

    public void GiveMoney(int value) {
        money += value;
    }

    /// <summary>
    /// The Capacity stat is cast down to an int, so 7.9 becomes 7.
    /// </summary>
    public int BackpackCapacity => (int)GameManager.Instance.ActivePlayer.GetStat(StatType.Capacity, true, true, true, false);

    public int BackpackItemsCount(bool stackItems = false) {
        // stackItems = true ? number of unique items in backpack, false ? total number of items in backpack
        if (stackItems) return backpackCards.Count;

        // Example: entries with quantities 3 and 1 give 2 when stacked and 4 otherwise.
        int result = 0;
        foreach (Card card in backpackCards) {
            for (int i = 0; i < card.quantity; i++) {
                result += 1;
            }
        }
        return result;
    }

    /// <summary>
    /// Returns stat value of player with all equipment cards' bonuses
    /// </summary>
    public float GetEquipmentBonus(float statValue, StatType statType) {
        // Additive modifiers go to the front and multipliers to the back, so multipliers scale the
        // base plus all flat bonuses and compound on earlier multipliers. Example: statValue 10
        // with +2 and x1.5 gives 2, then 2 + 12 x 0.5 = 8; the result is only the bonus, not the
        // final stat.
        float result = 0;
        List<StatModifier> mods = new List<StatModifier>();
        foreach (var card in GetEquipment()) {
            // Empty slots are skipped; a filled slot must hold an EquipmentCardInfo or the cast
            // throws.
            if (card == null) continue;
            StatModifier statModifier = ((EquipmentCardInfo)card.cardInfo).GetStatModifier(statType);

            if (statModifier != null) {
                if (!statModifier.isMultiplier) mods.Insert(0, statModifier);
                else mods.Add(statModifier);
            }
        }

        foreach (var statModifier in mods) {
            if (statModifier.isMultiplier) result += (statValue + result) * (statModifier.value - 1);
            else result += statModifier.value;
        }
        
        return result;
    }

    /// <summary>
    /// Returns all player's equipment cards
    /// </summary>
    /// <returns>an array of player's equipment cards</returns>
    public Card[] GetEquipment() {
        // Fixed order weapon, armor, ring1, ring2, backpack, utility, with empty slots as null.
        return new Card[] { weapon, armor, ring1, ring2, backpack, utility };
    }

    /// <summary>
    /// Returns player's equipment cards of the given equipment type
    /// </summary>
    /// <param name="type">type of equipment</param>
    /// <returns>an array of player's equipment cards</returns>
    public Card[] GetEquipment(EquipmentType type) {
        switch (type) {
            case EquipmentType.Weapon:
                return new Card[] { weapon };
            case EquipmentType.Armor:
                return new Card[] { armor };
            case EquipmentType.Backpack:
                return new Card[] { backpack };
            case EquipmentType.Ring:
                return new Card[] { ring1, ring2 };
            case EquipmentType.Utility:
                return new Card[] { utility };
            default:
                // Unlisted types get null rather than an empty array.
                return null;
        }
    }

    public bool IsEquipped(Card card) {
        if (card == null) return false;
        if (weapon == card) return true;
        if (armor == card) return true;
        if (ring1 == card) return true;
        if (ring2 == card) return true;
        if (backpack == card) return true;
        if (utility == card) return true;
        return false;
    }

    /// <summary>
    /// Matches any slot whose card has the given CardInfo, so another copy of an equipped item also
    /// counts.
    /// </summary>
    public bool IsEquipped(CardInfo cardInfo) {
        if (cardInfo == null) return false;
        if (weapon != null && weapon.cardInfo == cardInfo) return true;
        if (armor != null && armor.cardInfo == cardInfo) return true;
        if (ring1 != null && ring1.cardInfo == cardInfo) return true;
        if (ring2 != null && ring2.cardInfo == cardInfo) return true;
        if (backpack != null && backpack.cardInfo == cardInfo) return true;
        if (utility != null && utility.cardInfo == cardInfo) return true;
        
        return false;
    }

    /// <summary>
    /// Damages player's equipment card due to its durability
    /// </summary>
    /// <param name="equipmentType">type of equipment card</param>
    /// <returns>true - if player's card after its durability damage was broken, false - otherwise</returns>
    public bool DamageEquipment(EquipmentType equipmentType, float modifier = 1f) {
        switch (equipmentType) {
            case EquipmentType.Armor:
                return DamageEquipment(armor, modifier);

            case EquipmentType.Backpack:
                return DamageEquipment(backpack, modifier);

            case EquipmentType.Ring:
                // || short-circuits, so ring2 is damaged only when ring1 did not break, including
                // when ring1 is empty or not durable.
                return DamageEquipment(ring1, modifier) || DamageEquipment(ring2, modifier);

            case EquipmentType.Utility:
                return DamageEquipment(utility, modifier);

            case EquipmentType.Weapon:
                return DamageEquipment(weapon, modifier);

            default:
                return false;
        }
    }

    /// <summary>
    /// Damages player's equipment card due to its durability
    /// </summary>
    /// <param name="card">player's equipment card</param>
    /// <returns>true - if player's card after its durability damage was broken, false - otherwise</returns>
    private bool DamageEquipment(Card card, float modifier = 1f) {
        if (card == null || !((EquipmentCardInfo)card.cardInfo).isDurable) return false;

        // The card with id "visionring" loses no durability while the player's room is lit.
        if (card.cardInfo.id == "visionring" && GameManager.Instance.ActivePlayer.LocationRoom.IsLighten) {
            return false;
        }

        card.durability -= ((EquipmentCardInfo)card.cardInfo).durabilityDamagePerUse * modifier;
        // A small threshold counts near-zero float results as broken; the card is then logged to
        // both the level and battle consoles, unequipped back into the loose list, and removed.
        if (card.durability <= 0.001f) {
            UIManager.Instance.WriteConsole(ConsoleType.Level, new ConsoleMessage("CONSOLE_MESSAGE_ITEM_BROKEN", new string[] { LanguageManager.Instance.GetTextValue(card.cardInfo.TitleLanguageKey) }, MessageType.Negative));
            UIManager.Instance.WriteConsole(ConsoleType.Battle, new ConsoleMessage("CONSOLE_MESSAGE_ITEM_BROKEN", new string[] { LanguageManager.Instance.GetTextValue(card.cardInfo.TitleLanguageKey) }, MessageType.Negative));
            Unequip(card);
            RemoveCard(card);
            return true;
        }

        return false;
    }

    public bool IsEquipped(EquipmentType equipmentType) {
        switch (equipmentType) {
            case EquipmentType.Armor:
                return armor != null;

            case EquipmentType.Backpack:
                return backpack != null;

            case EquipmentType.Ring:
                return ring1 != null || ring2 != null;

            case EquipmentType.Utility:
                return utility != null;

            case EquipmentType.Weapon:
                return weapon != null;

            default:
                return false;
        }
    }

    /// <summary>
    /// Both moves go through the overrides, so the callback fires once for the removal and once for
    /// the addition.
    /// </summary>
    public void PutToBackpack(Card card) {
        RemoveCard(card, cards);
        AddCard(card, backpackCards);
    }

    public void TakeFromBackpack(Card card) {
        RemoveCard(card, backpackCards);
        AddCard(card, cards);
    }

    /// <summary>
    /// Each backpack entry is re-added once per unit of its quantity before the list is cleared.
    /// </summary>
    public void EmptyBackpack() {
        foreach (Card backpackedCard in backpackCards) {
            int quantity = backpackedCard.quantity;
            for (int i = 0; i < quantity; i++) {
                AddCard(backpackedCard, cards);
            }
        }
        backpackCards.Clear();
    }

    public void FillBackpack() {
        // All or nothing: when free capacity is smaller than InventoryItemsCount, nothing moves;
        // otherwise every loose card goes to the backpack directly, without the change callback.
        if (BackpackCapacity - BackpackItemsCount() < InventoryItemsCount()) {
            return;
        }

        backpackCards.AddRange(cards);
        cards.Clear();
    }

    /// <summary>
    /// The card must carry an EquipmentCardInfo. An occupied single slot is unequipped first, which
    /// returns its old card to the loose list; rings fill ring1, then ring2, and after that replace
    /// ring2. The new card leaves the loose list only after its slot is set.
    /// </summary>
    public void Equip(Card card) {
        TutorialManager.Instance.OnTutorialEvent(TutorialEvent.ItemEquipped);

        switch (((EquipmentCardInfo)card.cardInfo).equipmentType) {
            case EquipmentType.Weapon:
                if (weapon != null) Unequip(weapon);
                weapon = card;
                break;

            case EquipmentType.Armor:
                if (armor != null) Unequip(armor);
                armor = card;
                break;

            case EquipmentType.Utility:
                if (utility != null) Unequip(utility);
                utility = card;
                UIManager.Instance.UpdateScreen();
                break;

            case EquipmentType.Backpack:
                if (backpack != null) Unequip(backpack);
                backpack = card;
                break;

            case EquipmentType.Ring:
                if (ring1 == null) ring1 = card;
                else if (ring2 == null) ring2 = card;
                else {
                    Unequip(ring2);
                    ring2 = card;
                }
                break;

            default:
                // unavailable card with assigned type Undefined equipment
                break;
        }

        cards.Remove(card);

        GameManager.Instance.ActivePlayer.LocationRoom.UpdateStatuses();
    }

    public void Unequip(Card card) {
        switch (((EquipmentCardInfo)card.cardInfo).equipmentType) {
            case EquipmentType.Weapon:
                weapon = null;
                break;

            case EquipmentType.Armor:
                armor = null;
                break;

            case EquipmentType.Utility:
                utility = null;
                UIManager.Instance.UpdateScreen();
                break;

            case EquipmentType.Backpack:
                backpack = null;
                break;

            case EquipmentType.Ring:
                if (ring1 == card) ring1 = null;
                else if (ring2 == card) ring2 = null;
                break;

            default:
                // unavailable card with assigned type Undefined equipment
                break;
        }

        // The card returns to the loose list whatever slot it came from.
        cards.Add(card);

        GameManager.Instance.ActivePlayer.LocationRoom.UpdateStatuses();
    }
    #endregion

    /// <summary>
    /// The callback receives the card passed in, not the value returned by the base call.
    /// </summary>
    protected override Card AddCard(Card card, List<Card> cardsInventory) {
        var addedCard = base.AddCard(card, cardsInventory);

        onInventoryChangedAction(card);

        return addedCard;
    }

    protected override void RemoveCard(Card card, List<Card> cardsInventory) {
        // Removing an equipped card first unequips it, which puts it in the loose list, before the
        // base removal runs.
        if (card.cardInfo.Type == CardType.Equipment && IsEquipped(card)) {
            Unequip(card);
        }

        base.RemoveCard(card, cardsInventory);

        onInventoryChangedAction(null);
    }
}
