/*
 * Tests how items and cards behave in play: chests, food, libraries, plants, traps, potions,
 * torches, equipment, shops, the backpack, ladders, stacking and saving the inventory. Each test
 * starts a game through Play, sets up the case with Give, Place or Build, then drives the UI with
 * clicks and checks the screen text and the inventory. Player and Here are read again on every
 * access, so they follow the hero after moves and after a restart. OpenShop and Price set up a
 * shop and read prices out of its button labels.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class ItemTests : GameTest
{
    /// <summary>
    /// Read fresh from GameManager.Instance each time, so after Restart and CONTINUE it returns the
    /// loaded player.
    /// </summary>
    Player Player => GameManager.Instance.ActivePlayer;

    Room Here => Player.LocationRoom;

    /// <summary>
    /// A new game with the tutorial already done, so no slide covers the screen.
    /// </summary>
    void Play()
    {
        // The preference is set before PLAY, so the tutorial slides never open and never take the
        // clicks that follow.
        Utility.SetBoolPlayerPrefs("TUTORIAL_DONE", true);
        Do("click PLAY");
    }

    Card Give(string id, int units = 1)
    {
        Card card = null;
        // Returns the card from the last AddCard. With a stackable card this is the one stack that
        // holds all units, and with a non-stackable card only the last separate card is returned.
        for (int i = 0; i < units; i++)
            card = Player.inventory.AddCard(Spawner.Instance.GetCardInfo(id));
        return card;
    }

    /// <summary>
    /// Puts the item into the player's room.
    /// </summary>
    T Place<T>(string prefab) where T : Item
    {
        Assert.True(Here.PlaceItem(Prefab(prefab)));
        // Takes the last component of type T in the hierarchy, which is assumed to be the item
        // just placed.
        return Here.GetComponentsInChildren<T>().Last();
    }

    [Fact]
    public void OpeningAChestShowsTheGoldAndPutsTheCardsAndMoneyInTheInventory()
    {
        Play();
        LootItem chest = Place<LootItem>("chest");

        string screen = Click(chest.gameObject);

        int gold = Player.inventory.Money;
        // Gold in the range 5 to 20 and 1 to 3 cards is what a first-floor chest yields in this
        // setup.
        Assert.InRange(gold, 5, 20);
        Assert.Contains("You found cards, " + gold + " gold", screen);
        Assert.Contains("You found " + gold + " gold.", screen);
        int cards = Player.inventory.InventoryItemsCount();
        Assert.InRange(cards, 1, 3);

        // Closes the loot dialog, so the second click reaches the chest again.
        Do("click BUTTON1");
        screen = Click(chest.gameObject);
        Assert.DoesNotContain("You found cards", screen);
        Assert.Equal(gold, Player.inventory.Money);
        Assert.Equal(cards, Player.inventory.InventoryItemsCount());
    }

    [Fact]
    public void AChestThatRollsNoLootSaysItIsEmpty()
    {
        Play();
        LootItem chest = Place<LootItem>("chest");
        // Zeroes the card and gold ranges of the loot entry returned by GetProperty(1), so the
        // roll cannot produce anything.
        Loot loot = Scene.Get<LootLevelProperties>(Scene.Get<LootInfo>(chest, "loot"), "loot").GetProperty(1);
        loot.minCards = loot.maxCards = loot.minGold = loot.maxGold = 0;

        Assert.Contains("The chest is empty.", Click(chest.gameObject));
        Assert.Equal(0, Player.inventory.Money);
        Assert.Equal(0, Player.inventory.InventoryItemsCount());
    }

    [Fact]
    public void FoodIsEatenOnce()
    {
        Play();
        FoodItem food = Place<FoodItem>("food");
        // With hunger set to 10, eating shows the bar at 40%. The second click shows the same 40%,
        // so the food was eaten only once.
        Player.Hunger = 10;

        Assert.Contains("hungerImage: 40%", Click(food.gameObject));
        Assert.Contains("hungerImage: 40%", Click(food.gameObject));
    }

    [Fact]
    public void ALibraryGivesTwoSkillPointsOnce()
    {
        Play();
        LibraryItem library = Place<LibraryItem>("library");

        Click(library.gameObject);
        Assert.Equal(2, Player.SkillPoints);
        // A second use still leaves 2 points, so the library pays out only once.
        Click(library.gameObject);
        Assert.Equal(2, Player.SkillPoints);
    }

    [Fact]
    public void AnObjectInAnotherRoomIsNotUsedAndTheClickGoesToItsRoom()
    {
        Play();
        // Builds a neighbouring corridor that holds a library, which the hero is not yet standing
        // in.
        Room next = Build(RoomType.Corridor, false, null, "library");
        LibraryItem library = next.GetComponentInChildren<LibraryItem>();

        // The first click only moves the hero into the library's room. The second click, from
        // inside the room, is the one that uses it.
        Click(library.gameObject);
        Assert.Equal(0, Player.SkillPoints);
        Assert.Same(next, Here);

        Click(library.gameObject);
        Assert.Equal(2, Player.SkillPoints);
    }

    [Fact]
    public void SeedsPlantedInALitCaveGrowIntoBerriesToHarvest()
    {
        Play();
        Give("seeds");
        // The torch makes the cave lit, which planting needs. The click moves the hero into the
        // cave.
        Click(Build(RoomType.Cave, false, null, "torch").gameObject);

        Assert.Contains("You planted seeds.", Do("click ROOM_CARD1"));
        PlantItem plant = Here.GetComponentInChildren<PlantItem>();
        Assert.Equal(0, Player.inventory.InventoryItemsCount());

        Assert.Contains("The plant has not grown yet.", Click(plant.gameObject));
        // Five WAIT turns are enough for the plant to grow.
        for (int i = 0; i < 5; i++)
            Do("click WAIT");
        Assert.Contains("You harvested the plant.", Click(plant.gameObject));
        Assert.Equal("berries", Player.inventory.GetCards().Single().cardInfo.id);
        Assert.Null(Here.GetComponentInChildren<PlantItem>());
    }

    [Fact]
    public void APlantSownAgainAfterAHarvestIsSavedAsTheNewPlant()
    {
        Play();
        Give("seeds", 2);
        Click(Build(RoomType.Cave, false, null, "torch").gameObject);
        Do("click ROOM_CARD1");
        // Saves while the first plant is still growing, so the later save-and-quit has to
        // overwrite it with the replanted one.
        GameManager.Instance.SaveGame();
        for (int i = 0; i < 5; i++)
            Do("click WAIT");
        Assert.Contains("You harvested the plant.", Click(Here.GetComponentInChildren<PlantItem>().gameObject));

        // The harvested berries come first in the quick bar, the seeds after them.
        Assert.Contains("You planted seeds.", Do("click ROOM_CARD2"));
        Do("click MENU");
        Do("click SAVE_AND_QUIT");
        Restart();
        Do("click CONTINUE");

        // After loading, the plant is still not grown. This shows the save holds the new sowing
        // and not the harvested plant.
        Assert.Contains("The plant has not grown yet.", Click(Here.GetComponentInChildren<PlantItem>().gameObject));
    }

    [Fact]
    public void SpikesHitUnlessEvadedAndAHitMakesThePlayerBleed()
    {
        Play();
        Room trap = Build(RoomType.Corridor, false, null, "spikes");
        // Setting evasion to 0 forces a hit, and setting it to 100 later forces an evasion.
        Scene.Set(Player, "evasion", 0f);

        Assert.Contains("You were hit by a trap.", Click(trap.gameObject));
        Assert.True(Player.HasStatus(StatusType.Bleeding));

        trap = Build(RoomType.Corridor, false, null, "spikes");
        Scene.Set(Player, "evasion", 100f);
        string screen = Click(trap.gameObject);
        Assert.Contains("You evaded a trap.", screen);
        // The screen still holds the first hit message. Exactly one match means the second trap
        // did not hit.
        Assert.Single(Regex.Matches(screen, "hit by a trap"));
    }

    [Fact]
    public void AHealingPotionUsedFromTheInventoryHealsAndIsUsedUp()
    {
        Play();
        Give("healingpotion");
        // Health 10 is set low enough that the heal shows up as 70% on the bar.
        Player.Health = 10;

        Do("click INVENTORY");
        Assert.Contains("[button] ACTION2 \"Use\"", Do("click CARD#7"));
        string screen = Do("click ACTION2");

        Assert.Contains("Hero used Healing potion.", screen);
        Assert.Contains("healthImage: 70%", screen);
        Assert.Empty(Player.inventory.GetCards());
    }

    [Fact]
    public void ATorchFromTheQuickBarLightsTheDarkRoom()
    {
        Play();
        Give("torch");
        // The corridor is built without a torch, so it starts dark.
        Click(Build(RoomType.Corridor, false, null).gameObject);
        Assert.False(Here.IsLighten);

        Assert.Contains("You placed a torch.", Do("click ROOM_CARD1"));
        Assert.True(Here.IsLighten);
        Assert.False(Player.HasStatus(StatusType.BadVision));
        Assert.Empty(Player.inventory.GetCards());
        // The torch was the only card, so its quick-bar slot disappears once it is placed.
        Assert.DoesNotContain("ROOM_CARD1", Do("look"));
    }

    [Fact]
    public void AHealingPotionUsedInBattleHealsAndIsUsedUp()
    {
        Play();
        Give("healingpotion");
        Player.Health = 10;
        // Raises the corridor prefab's enemy chance to 100, so entering the new corridor always
        // starts a battle.
        Scene.Set(PrefabManager.Instance.GetPrefab(RoomType.Corridor).enemyProbability, "defaultValue", 100f);
        Click(Build(RoomType.Corridor, true, null).gameObject);
        Assert.True(GameManager.Instance.IsInBattle);

        // In battle the single card in hand is clicked as CARD, not as an inventory slot.
        string screen = Do("click CARD");

        Assert.Contains("Hero used Healing potion.", screen);
        Assert.True(Player.Health > 10);
        Assert.Empty(Player.inventory.GetCards());
    }

    [Fact]
    public void EquippingAndUnequippingASwordChangesTheDamageAndTheWeaponSlot()
    {
        Play();
        Give("sword");
        float damage = Player.Damage;

        Do("click INVENTORY");
        Assert.Contains("[button] ACTION2 \"Equip\"", Do("click CARD#7"));
        Do("click ACTION2");
        // The sword adds exactly 3 damage, and unequipping takes it away again.
        Assert.Equal(damage + 3, Player.Damage);
        string slot = Do("click CARD#1");
        Assert.Contains("Sword", slot);
        Assert.Contains("[button] ACTION2 \"Unequip\"", slot);

        Do("click ACTION2");
        Assert.Equal(damage, Player.Damage);
        Assert.Contains("No equipment", Do("click CARD#1"));
    }

    [Fact]
    public void RecyclingACardGivesItsPrice()
    {
        Play();
        Give("map");

        Do("click INVENTORY");
        // A map recycles for 5 gold. The screen shows the new money as a line of its own.
        Assert.Contains("[button] ACTION1 \"Recycle 5₴\"", Do("click CARD#7"));
        string screen = Do("click ACTION1");

        Assert.Contains("Map recycled for 5 gold.", screen);
        Assert.Contains("\n  5₴\n", screen);
        Assert.Equal(5, Player.inventory.Money);
        Assert.Empty(Player.inventory.GetCards());
    }

    /// <summary>
    /// Stocks the shops with one unit of the card, and opens the one built next to the player.
    /// </summary>
    string OpenShop(string stock)
    {
        // The stock, the minimum card count and the maximum card count are all set, so the shop
        // holds exactly one unit of the chosen card.
        Scene.Set(SceneItems.Shop, "cards", new List<CardInfo> { Spawner.Instance.GetCardInfo(stock) });
        Scene.Set(SceneItems.Shop, "minCards", 1);
        Scene.Set(SceneItems.Shop, "maxCards", 1);
        Room shop = Build(RoomType.Shop, true, null);
        Click(shop.gameObject);
        // Clicking the room moves the hero in, and clicking the trader opens the trade screen.
        return Click(shop.RoomCharacter.gameObject);
    }

    static int Price(string screen, string action)
    {
        // Reads the number from a label such as ACTION1 "Buy 12₴". int.Parse throws if no such
        // button is on the screen.
        return int.Parse(Regex.Match(screen, "ACTION1 \"" + action + " (\\d+)₴\"").Groups[1].Value);
    }

    [Fact]
    public void TheShopBuysAndSellsAtItsPricesAndSellsOnlyForTheMoney()
    {
        Play();
        Give("map");
        Assert.Contains("Best offer", OpenShop("note"));

        // The player has no money yet, so the Buy button for the note shows as disabled.
        Assert.Contains("\"Buy " + Price(Do("click Note"), "Buy") + "₴\" (disabled)", Do("look"));

        // Selling the map has to move exactly its sell price from the shop's money to the player,
        // whose money starts at 0.
        int sold = Price(Do("click Map"), "Sell");
        int shopMoney = ShopUI.shopInventory.Money;
        Do("click ACTION1");
        Assert.Equal(sold, Player.inventory.Money);
        Assert.Equal(shopMoney - sold, ShopUI.shopInventory.Money);

        int bought = Price(Do("click Note"), "Buy");
        Do("click ACTION1");
        Assert.Equal(sold - bought, Player.inventory.Money);
        Assert.Equal("note", Player.inventory.GetCards().Single().cardInfo.id);
        Assert.Equal("map", ShopUI.shopInventory.GetCards().Single().cardInfo.id);
    }

    [Fact]
    public void PackedCardsGoAlongToTheNextFloorAndTheRestAreRecycled()
    {
        Play();
        Card backpack = Give("backpack");
        Player.inventory.Equip(backpack);
        Give("map", 5);

        string screen = EndOfFloor();
        // With the backpack equipped the capacity is 4. Five maps are more than that, so All to
        // backpack is disabled.
        Assert.Contains("4 capacity", screen);
        Assert.Contains("[button] ACTION4 \"All to backpack\" (disabled)", screen);
        Do("click CARD#1");
        Do("click ACTION2");
        Assert.Equal(1, Player.inventory.BackpackItemsCount());

        Assert.Contains("Cards left outside the backpack will be recycled.", Do("click PROCEED"));
        screen = Do("click BUTTON1");

        // The four maps left outside are recycled at 5 gold each, for 20 gold in total.
        Assert.Contains("Cards recycled for 20 gold. | You reached floor 2.", screen);
        Assert.Equal(20, Player.inventory.Money);
        Assert.Equal(1, Player.inventory.InventoryItemsCount());
        // Packing one card into a backpack of capacity 4 wears it by 0.25/4, which leaves a
        // durability of 0.9375.
        Assert.Equal(1 - 0.25f / 4, backpack.durability, 4);
    }

    [Fact]
    public void TheBackpackTakesCardsOnlyUpToItsCapacity()
    {
        Play();
        Give("map", 5);
        string screen = EndOfFloor();
        Assert.Contains("0 capacity", screen);
        Assert.Contains("[button] ACTION2 \"To backpack\" (disabled)", Do("click CARD#1"));

        Do("click BACK");
        Player.inventory.Equip(Give("backpack"));
        // Clicking the door in the room reopens the end-of-floor screen, now with the equipped
        // backpack's 4 capacity.
        Assert.Contains("4 capacity", Click(Here.GetComponentInChildren<DoorItem>().gameObject));
        for (int i = 0; i < 4; i++)
        {
            // The label ending right after the text, on a newline, means this button is enabled,
            // unlike the later one marked (disabled).
            Assert.Contains("[button] ACTION2 \"To backpack\"\n", Do("click CARD#1"));
            Do("click ACTION2");
        }
        Assert.Contains("[button] ACTION2 \"To backpack\" (disabled)", Do("click CARD#1"));

        Do("click ACTION1");
        Assert.Contains("[button] ACTION2 \"All to inventory\"\n", Do("look"));
        Assert.Contains("[button] ACTION4 \"All to backpack\"\n", Do("click ACTION2"));
        Do("click ACTION4");
        Assert.Equal(4, Player.inventory.BackpackItemsCount());
        Assert.Equal(0, Player.inventory.InventoryItemsCount());
    }

    [Fact]
    public void ALadderIsPlacedUnderAHoleAndRefusedWhereNoHoleIsLeft()
    {
        Play();
        Give("ladder", 2);
        Room above = GameManager.Instance.CurrentLevel.GetRoom(Here.location + new Cell(0, 1));
        // The start room has a hole above it, so the first ladder can link it to the room above.
        Assert.True(Here.HasHoleAbove());

        Do("click INVENTORY");
        Do("click CARD#7");
        Assert.Contains("You placed a ladder.", Do("click ACTION2"));
        Assert.True(Here.IsConnected(above));

        Do("click CARD#7");
        Assert.Contains("There is no hole to place a ladder in.", Do("click ACTION2"));
        // The refused ladder stays in the inventory, leaving one card.
        Assert.Equal(1, Player.inventory.InventoryItemsCount());
    }

    [Fact]
    public void SeedsAreRefusedWithoutSoilOrLightAndKept()
    {
        Play();
        Give("seeds");
        Room cave = Build(RoomType.Cave, false, null);

        Do("click INVENTORY");
        Do("click CARD#7");
        // The hero is still in the start room, which has no soil. Moving into the dark cave then
        // gives the darkness refusal instead.
        Assert.Contains("There is no soil here.", Do("click ACTION2"));
        Do("click CLOSE");
        Click(cave.gameObject);
        Do("click INVENTORY");
        Do("click CARD#7");
        Assert.Contains("It is too dark here.", Do("click ACTION2"));
        Assert.Single(Player.inventory.GetCards());
    }

    [Fact]
    public void StackableCardsStackAndLeaveOneUnitAtATime()
    {
        Play();
        Card map = Give("map", 3);
        Card sword = Give("sword", 2);

        Assert.Equal(3, map.quantity);
        // With true the count is per stack: one map stack plus two sword cards gives 3. Without
        // it, units are counted: 3 maps and 2 swords give 5.
        Assert.Equal(3, Player.inventory.InventoryItemsCount(true));
        Assert.Equal(5, Player.inventory.InventoryItemsCount());
        Assert.Equal(2, Player.inventory.GetCards().Count(card => card.cardInfo.id == "sword"));

        // RemoveCard takes one unit from a stack. The sword is not stackable, so removing one card
        // leaves the other.
        Player.inventory.RemoveCard(map);
        Assert.Equal(2, map.quantity);
        Player.inventory.RemoveCard(map);
        Player.inventory.RemoveCard(map);
        Player.inventory.RemoveCard(sword);
        Assert.Equal("sword", Player.inventory.GetCards().Single().cardInfo.id);
    }

    [Fact]
    public void ShopPricesRiseWithTheFloorAndTheTraderSkillButKeepTheirMargins()
    {
        Play();
        ShopTable table = new ShopTable();
        // The map has buy and sell modifiers of 1. The note has lower ones, which keeps its prices
        // at 2 and 3 on every floor checked.
        table.items.Add(new ShopTable.ShopItem { id = "map", shopBuyModifier = 1, shopSellModifier = 1 });
        table.items.Add(new ShopTable.ShopItem { id = "note", shopBuyModifier = 0.8f, shopSellModifier = 0.4f });
        ShopInventory shop = new ShopInventory();
        Card map = new Card(Spawner.Instance.GetCardInfo("map"));
        Card note = new Card(Spawner.Instance.GetCardInfo("note"));

        shop.SetState(new ShopInventoryData { levelNum = 1, shopTable = table });
        Assert.Equal(new[] { 10, 20, 2, 3 }, new[] { shop.GetShopBuyPrice(map), shop.GetShopSellPrice(map), shop.GetShopBuyPrice(note), shop.GetShopSellPrice(note) });
        shop.SetState(new ShopInventoryData { levelNum = 2, shopTable = table });
        // On floor 2 the map's prices go from 10 and 20 up to 12 and 24.
        Assert.Equal(new[] { 12, 24, 2, 3 }, new[] { shop.GetShopBuyPrice(map), shop.GetShopSellPrice(map), shop.GetShopBuyPrice(note), shop.GetShopSellPrice(note) });

        Player.SkillPoints = 2;
        Do("click SKILLS");
        Do("click SKILL_FORTUNE");
        Do("click LEARN");
        Do("click SKILL_TRADER");
        Do("click LEARN");
        Assert.True(Player.HasSkill(SkillType.Trader));
        // With Trader learned, the map's buy price rises to 13 and its sell price falls to 21.
        Assert.Equal(new[] { 13, 21, 2, 3 }, new[] { shop.GetShopBuyPrice(map), shop.GetShopSellPrice(map), shop.GetShopBuyPrice(note), shop.GetShopSellPrice(note) });
    }

    [Fact]
    public void AnEquippedSwordWearsWithEachUseAndBreaksAtTheTenth()
    {
        Play();
        Card sword = Give("sword");
        Player.inventory.Equip(sword);
        float damage = Player.Damage;

        // Each use wears the sword by 0.1, so nine uses leave 0.1 and the damage bonus is
        // unchanged.
        for (int i = 0; i < 9; i++)
            Assert.False(Player.DamageEquipment(EquipmentType.Weapon));
        Assert.Equal(0.1f, sword.durability, 4);
        Assert.Equal(damage, Player.Damage);

        // The tenth use returns true, the sword breaks, and its 3 damage is lost.
        Assert.True(Player.DamageEquipment(EquipmentType.Weapon));
        Assert.Contains("Sword broke.", Do("look"));
        Assert.Equal(damage - 3, Player.Damage);
        Assert.Empty(Player.inventory.GetCards());
        Assert.False(Player.inventory.IsEquipped(EquipmentType.Weapon));
    }

    [Fact]
    public void TheInventoryIsKeptInTheSave()
    {
        Play();
        Give("map", 2);
        Player.inventory.Equip(Give("sword"));
        // One use wears the sword to 0.9, which the loaded game has to restore exactly.
        Player.DamageEquipment(EquipmentType.Weapon);
        Player.inventory.GiveMoney(7);

        Do("click MENU");
        Do("click SAVE_AND_QUIT");
        Restart();
        Do("click CONTINUE");

        // Both maps come back as a single stack of quantity 2.
        Assert.Equal(2, Player.inventory.GetCards().Single().quantity);
        Card sword = Player.inventory.GetEquipment(EquipmentType.Weapon)[0];
        Assert.Equal("sword", sword.cardInfo.id);
        Assert.Equal(0.9f, sword.durability, 4);
        Assert.Equal(7, Player.inventory.Money);
    }
}
