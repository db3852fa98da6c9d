/*
 * Builds the game's item data in code. Ten consumable cards, five equipment cards and one room
 * card for each roulette room type except Cave are made through Card and its Consumable, Equipment
 * and RoomCard wrappers, then passed as one list to the spawner, the chest loot and the shop.
 * Build also sets the per-level price inflation, stores the shop asset in Shop, and registers
 * every room item prefab with the prefab manager, with spawn rules made by Rule and Rules. Build
 * writes into GameStart's spawner, game manager and prefab manager, so those must exist before it
 * runs.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The room items, a card for each consumable and equipment type and for each room type the
/// roulette shows, the chest loot, the shop and the price inflation, as the scene's prefabs and
/// assets would hold them.
/// </summary>
public static class SceneItems
{
    /// <summary>
    /// Null until Build assigns the shop asset; afterwards it is the same asset whose card list and
    /// card and gold ranges Build set.
    /// </summary>
    public static ShopInfo Shop;

    /// <summary>
    /// Shared by the room cards and the decoration rules. The cards skip Cave, while every type
    /// here, Cave included, gets a decoration rule.
    /// </summary>
    static readonly RoomType[] roomTypes = { RoomType.Corridor, RoomType.Bedroom, RoomType.Kitchen, RoomType.Treasury, RoomType.Library, RoomType.Shop, RoomType.Chapel, RoomType.Prison, RoomType.Cave };

    public static void Build()
    {
        // Arguments after the type are usedInLevel, usedInBattle, then recycle, shop buy and shop
        // sell prices. For example, the map recycles for 5 and gets 10 and 20 as its shop prices.
        // Only the action potion has usedInLevel false.
        List<CardInfo> consumables = new List<CardInfo>
        {
            Consumable("map", ConsumableType.Map, true, false, 5, 10, 20),
            Consumable("note", ConsumableType.Note, true, false, 1, 2, 5),
            Consumable("ladder", ConsumableType.Ladder, true, false, 3, 6, 12),
            Consumable("bandage", ConsumableType.Bandage, true, true, 3, 6, 12),
            Consumable("healingpotion", ConsumableType.HealingPotion, true, true, 8, 15, 30),
            Consumable("blessingpotion", ConsumableType.BlessingPotion, true, true, 8, 15, 30),
            Consumable("seeds", ConsumableType.Seeds, true, false, 2, 4, 8),
            Consumable("berries", ConsumableType.Berries, true, false, 1, 3, 6),
            Consumable("torch", ConsumableType.Torch, true, false, 2, 4, 8),
            Consumable("actionpotion", ConsumableType.ActionPotion, false, true, 8, 15, 30),
        };
        // Arguments are durability damage per use, the number of world images, the three prices
        // and the stat modifiers. The ring's 0 damage makes it non-durable, and the pickaxe passes
        // no modifiers, so it gets an empty array.
        List<CardInfo> equipment = new List<CardInfo>
        {
            Equipment("sword", EquipmentType.Weapon, 0.1f, 1, 10, 20, 40, Mod(StatType.Damage, 3)),
            Equipment("armor", EquipmentType.Armor, 0.1f, 3, 10, 20, 40, Mod(StatType.Defence, 2)),
            Equipment("ring", EquipmentType.Ring, 0, 0, 10, 20, 40, Mod(StatType.Luck, 10)),
            Equipment("backpack", EquipmentType.Backpack, 0.25f, 0, 8, 15, 30, Mod(StatType.Capacity, 4)),
            Equipment("pickaxe", EquipmentType.Utility, 0.25f, 0, 8, 15, 30),
        };
        List<CardInfo> roomCards = new List<CardInfo>();
        // Eight of the nine listed types get a card, because Cave is skipped.
        foreach (RoomType type in roomTypes)
        {
            if (type != RoomType.Cave)
                roomCards.Add(RoomCard(type));
        }

        // Order is consumables, then equipment, then room cards, which gives 10 + 5 + 8 = 23
        // entries. The same list is later passed to the chest loot and the shop as well.
        List<CardInfo> cards = new List<CardInfo>(consumables);
        cards.AddRange(equipment);
        cards.AddRange(roomCards);
        Scene.Set(GameStart.Spawner, "cards", cards);

        // The inflation factor defaults to 1 and is overridden to 1.2 on level 2 and 1.4 on level
        // 3. The overrides are appended to the empty list that Property has just stored.
        FloatLevelProperties inflation = Property(1f);
        Scene.Get<List<LevelFloat>>(inflation, "overrideProperties").Add(new LevelFloat { levelNums = new[] { 2 }, value = 1.2f });
        Scene.Get<List<LevelFloat>>(inflation, "overrideProperties").Add(new LevelFloat { levelNums = new[] { 3 }, value = 1.4f });
        Scene.Set(GameStart.GameManager, "inflationLevel", inflation);

        LootInfo lootInfo = Scene.Asset<LootInfo>("Chest loot");
        // Every level uses the default: a chest gives 1 to 3 cards drawn from the full card list
        // and 5 to 20 gold. The override list is empty.
        LootLevelProperties loot = new LootLevelProperties();
        Scene.Set(loot, "defaultValue", new Loot { minCards = 1, maxCards = 3, minGold = 5, maxGold = 20, cards = cards });
        Scene.Set(loot, "overrideProperties", new List<LevelLoot>());
        Scene.Set(lootInfo, "loot", loot);

        // The shop offers 4 to 6 cards from the same list and holds 50 to 100 gold.
        Shop = Scene.Asset<ShopInfo>("Shop");
        Scene.Set(Shop, "cards", cards);
        Scene.Set(Shop, "minCards", 4);
        Scene.Set(Shop, "maxCards", 6);
        Scene.Set(Shop, "minGold", 50);
        Scene.Set(Shop, "maxGold", 100);

        PrefabManager prefabManager = GameStart.PrefabManager;

        // Each room type, Cave included, gets a rule of 0 to 2 decorations at probability 50.
        List<ItemProbability> decorationRules = new List<ItemProbability>();
        foreach (RoomType type in roomTypes)
        {
            decorationRules.Add(Rule(type, 0, 2, 50));
        }
        prefabManager.itemPrefabs.Add(ItemPrefab<Item>("decoration", ItemHolderType.Decoration, decorationRules.ToArray()));

        // Prison and Cave have no torch rule. Rooms with exactly one torch (min and max 1) carry
        // probability 0, while the ranged ones carry 50.
        Item torch = ItemPrefab<Item>("torch", ItemHolderType.Wall,
            Rule(RoomType.Corridor, 0, 1, 50), Rule(RoomType.Bedroom, 1, 1, 0), Rule(RoomType.Kitchen, 1, 1, 0), Rule(RoomType.Treasury, 0, 1, 50),
            Rule(RoomType.Library, 1, 1, 0), Rule(RoomType.Shop, 1, 1, 0), Rule(RoomType.Chapel, 1, 2, 50));
        // Marks this prefab as a light source, unlike the other room items.
        Scene.Set(torch, "isLight", true);
        prefabManager.itemPrefabs.Add(torch);

        BedItem bed = ItemPrefab<BedItem>("bed", ItemHolderType.Floor, Rule(RoomType.Bedroom, 1, 1, 0));
        Scene.Set(bed, "infiniteUse", true);
        prefabManager.itemPrefabs.Add(bed);

        // Kitchens get 1 to 2 food items at probability 50, and corridors get 0 to 1 at
        // probability 10.
        FoodItem food = ItemPrefab<FoodItem>("food", ItemHolderType.Floor, Rule(RoomType.Kitchen, 1, 2, 50), Rule(RoomType.Corridor, 0, 1, 10));
        Scene.Set(food, "usedImage", new Sprite("food used"));
        // Each food item carries 30 as its food amount.
        Scene.Set(food, "foodAmount", 30f);
        prefabManager.itemPrefabs.Add(food);

        LibraryItem library = ItemPrefab<LibraryItem>("library", ItemHolderType.Wall, Rule(RoomType.Library, 1, 1, 0));
        Scene.Set(library, "usedImage", new Sprite("library used"));
        prefabManager.itemPrefabs.Add(library);

        // Placed by the floors' lever struct only, so that it is always bound to a connection.
        LeverItem lever = ItemPrefab<LeverItem>("lever", ItemHolderType.Wall);
        // The lever gets both a used and a normal image, and infinite use lets it switch back and
        // forth.
        Scene.Set(lever, "usedImage", new Sprite("lever used"));
        Scene.Set(lever, "normalImage", new Sprite("lever"));
        Scene.Set(lever, "infiniteUse", true);
        prefabManager.itemPrefabs.Add(lever);

        // Chests spawn in treasuries (1 to 2), corridors (0 to 1) and bedrooms (0 to 1), and they
        // draw their contents from the chest loot asset configured above.
        LootItem chest = ItemPrefab<LootItem>("chest", ItemHolderType.Floor, Rule(RoomType.Treasury, 1, 2, 50), Rule(RoomType.Corridor, 0, 1, 15), Rule(RoomType.Bedroom, 0, 1, 20));
        Scene.Set(chest, "usedImage", new Sprite("chest used"));
        Scene.Set(chest, "loot", lootInfo);
        // Holds 20 on every level, because Property adds no overrides.
        Scene.Set(chest, "zeroLootChance", Property(20f));
        prefabManager.itemPrefabs.Add(chest);

        // Grows from seeds only.
        PlantItem plant = ItemPrefab<PlantItem>("plant", ItemHolderType.Floor);
        // Three growth sprites. The renderer that ItemPrefab gave the sprite named "plant" is
        // switched to the sprout so the plant shows as newly sown.
        Sprite[] plantSprites = { new Sprite("plant sprout"), new Sprite("plant young"), new Sprite("plant grown") };
        Scene.Get<SpriteRenderer[]>(plant, "spriteRenderers")[0].sprite = plantSprites[0];
        Scene.Set(plant, "plantSprites", plantSprites);
        // Two growth numbers for the two steps between the three sprites.
        Scene.Set(plant, "plantGrowNumbers", new[] { 2, 3 });
        // Takes the berries card built above from the consumables list, so harvesting yields a
        // card that is also in the shop and loot list.
        Scene.Set(plant, "harvestCard", consumables.Find(card => card.id == "berries"));
        prefabManager.itemPrefabs.Add(plant);

        // Spikes appear in corridors (0 to 1, probability 20) and prisons (0 to 1, probability
        // 30), and never in the start room.
        SpikesItem spikes = ItemPrefab<SpikesItem>("spikes", ItemHolderType.Floor, Rule(RoomType.Corridor, 0, 1, 20), Rule(RoomType.Prison, 0, 1, 30));
        spikes.noSpawnInStartRoom = true;
        Scene.Set(spikes, "usedSprite", new Sprite("spikes used"));
        // The animator is created on the prefab itself and stored in the field.
        Scene.Set(spikes, "animator", spikes.gameObject.AddComponent<Animator>());
        prefabManager.itemPrefabs.Add(spikes);

        // The doors get no spawn rules and are not added to itemPrefabs. The prefab manager holds
        // them in separate enter and exit slots instead.
        DoorItem enter = ItemPrefab<DoorItem>("enter", ItemHolderType.EntireRoom);
        Scene.Set(enter, "usedImage", new Sprite("enter used"));
        Scene.Set(enter, "infiniteUse", true);
        prefabManager.enterItemPrefab = enter;

        DoorItem exit = ItemPrefab<DoorItem>("exit", ItemHolderType.EntireRoom);
        // Only the exit door is marked as leading to the next level, and it has no used image.
        Scene.Set(exit, "nextLevelDoor", true);
        Scene.Set(exit, "infiniteUse", true);
        prefabManager.exitItemPrefab = exit;
    }

    /// <summary>
    /// An item prefab with one sprite renderer, a collider when clicks use it, and its spawn rules
    /// for every level.
    /// </summary>
    static T ItemPrefab<T>(string name, ItemHolderType holder, params ItemProbability[] rules) where T : Item
    {
        // The item gets one sprite renderer whose sprite has the prefab's name, and that single
        // renderer is its spriteRenderers array. Only ActiveItem subclasses get a BoxCollider2D,
        // so passive items such as decorations take no clicks.
        T item = Scene.Prefab<T>(name);
        item.itemHolder = holder;
        SpriteRenderer spriteRenderer = item.gameObject.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = new Sprite(name);
        Scene.Set(item, "spriteRenderers", new[] { spriteRenderer });
        if (item is ActiveItem)
            item.gameObject.AddComponent<BoxCollider2D>();
        // Always sets a rules object, even when no rules are passed, so items placed only by other
        // code (lever, plant, doors) still have an empty default.
        Scene.Set(item, "roomProbabilities", Rules(rules));
        return item;
    }

    static ItemProbabilityLevelProperties Rules(params ItemProbability[] rules)
    {
        // The given rules become the default for every level, and the override list starts empty.
        ItemProbabilityLevelProperties properties = new ItemProbabilityLevelProperties();
        Scene.Set(properties, "defaultValue", rules);
        Scene.Set(properties, "overrideProperties", new List<LevelItemProbability>());
        return properties;
    }

    static ItemProbability Rule(RoomType type, int minNum, int maxNum, int probability)
    {
        return new ItemProbability(type) { minNum = minNum, maxNum = maxNum, probability = probability };
    }

    static FloatLevelProperties Property(float value)
    {
        FloatLevelProperties property = new FloatLevelProperties();
        Scene.Set(property, "defaultValue", value);
        Scene.Set(property, "overrideProperties", new List<LevelFloat>());
        return property;
    }

    static T Card<T>(string id, int recyclePrice, int shopBuyPrice, int shopSellPrice) where T : CardInfo
    {
        // Loads the card asset by its id, reuses the id as the sprite name, and marks every card
        // built here as affected by inflation.
        T card = Scene.Asset<T>(id);
        card.id = id;
        card.image = new Sprite(id);
        card.isAffectedByInflation = true;
        card.recyclePrice = recyclePrice;
        Scene.Set(card, "shopBuyPrice", shopBuyPrice);
        Scene.Set(card, "shopSellPrice", shopSellPrice);
        return card;
    }

    static ConsumableCardInfo Consumable(string id, ConsumableType type, bool usedInLevel, bool usedInBattle, int recyclePrice, int shopBuyPrice, int shopSellPrice)
    {
        ConsumableCardInfo card = Card<ConsumableCardInfo>(id, recyclePrice, shopBuyPrice, shopSellPrice);
        // Every consumable is stackable.
        card.isStackable = true;
        card.consumableType = type;
        card.usedInLevel = usedInLevel;
        card.usedInBattle = usedInBattle;
        return card;
    }

    /// <summary>
    /// A durability damage of 0 makes the card never wear.
    /// </summary>
    static EquipmentCardInfo Equipment(string id, EquipmentType type, float durabilityDamagePerUse, int worldImagesNumber, int recyclePrice, int shopBuyPrice, int shopSellPrice, params StatModifier[] statModifiers)
    {
        EquipmentCardInfo card = Card<EquipmentCardInfo>(id, recyclePrice, shopBuyPrice, shopSellPrice);
        card.equipmentType = type;
        // Any damage of 0 or less leaves the card non-durable. The damage value is still stored.
        card.isDurable = durabilityDamagePerUse > 0;
        card.durabilityDamagePerUse = durabilityDamagePerUse;
        card.statModifiers = statModifiers;
        // World images are named after the id with a 1-based suffix. For example, armor with 3
        // gives "armor 1", "armor 2" and "armor 3", and a count of 0 gives an empty array.
        card.worldImages = new Sprite[worldImagesNumber];
        for (int i = 0; i < worldImagesNumber; i++)
        {
            card.worldImages[i] = new Sprite(id + " " + (i + 1));
        }
        return card;
    }

    static RoomCardInfo RoomCard(RoomType type)
    {
        // The id is the lowercased type name plus "room", so Corridor becomes "corridorroom".
        // Every room card has the same prices: 3, 6 and 12.
        RoomCardInfo card = Card<RoomCardInfo>(type.ToString().ToLower() + "room", 3, 6, 12);
        card.isStackable = true;
        card.roomType = type;
        return card;
    }

    static StatModifier Mod(StatType statType, float value)
    {
        StatModifier modifier = new StatModifier();
        modifier.statType = statType;
        modifier.value = value;
        return modifier;
    }
}
