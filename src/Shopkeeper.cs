/*
 * Non-hostile character that owns a shop inventory. Init places it in a room and, on reset,
 * restores full health and stocks the shop for the level. A click outside battle from the player's
 * room hands that inventory to the shop screen. Stats are base values plus skill and status
 * bonuses. For saving, CreateSnapshot copies room, orientation, health and inventory into the data
 * object that GetState returns, and SetState does the reverse; a snapshot has to be taken before
 * GetState is read.
 */
using UnityEngine;

/// <summary>
/// The keeper of a shop room: not hostile, never fought. A click from the player in the same room
/// opens the shop with its inventory.
/// </summary>
public class Shopkeeper : Character
{
    [SerializeField] private ShopInfo shopInfo = null;

    protected ShopkeeperData data = new ShopkeeperData();
    private ShopInventory inventory = new ShopInventory();

    /// <summary>
    /// resetStats stocks a new shop for the floor.
    /// </summary>
    public void Init(Room targetRoom, Direction orientation, int levelNumber, bool resetStats = false)
    {
        Init(targetRoom, orientation, resetStats);

        if (resetStats)
        {
            Health = MaxHealth;
            // Only on reset, so a loaded shopkeeper keeps the stock that SetState restored instead
            // of getting new stock.
            inventory.Generate(shopInfo, levelNumber);
        }
    }

    protected override void OnClick()
    {
        if (!GameManager.Instance.IsInBattle && GameManager.Instance.ActivePlayer.LocationRoom == LocationRoom)
        {
            // The action is registered with InputController rather than run here. ShopUI reads the
            // static shopInventory, so that is assigned before the screen switches.
            InputController.Instance.RegisterOnClickAction(() =>
            {
                ShopUI.shopInventory = inventory;
                UIManager.Instance.SetScreen(ScreenType.Shop);
            }, null);
        }
    }

    #region Stats Modifiers Getters
    public override float Health
    {
        get { return health; }
        // Clamped into [0, MaxHealth]: with MaxHealth 100, setting 130 stores 100 and setting -5
        // stores 0.
        set { health = Mathf.Clamp(value, 0, MaxHealth); }
    }

    public override float MaxHealth
    {
        // Reads the full stat, so skill and status bonuses to MaxHealth also raise the health
        // clamp.
        get { return GetStat(StatType.MaxHealth); }
        protected set { maxHealth = value; }
    }

    public override float Damage { get { return GetStat(StatType.Damage); } }

    public override float Defence { get { return GetStat(StatType.Defence); } }

    public override float CritChance { get { return GetStat(StatType.CritChance); } }

    public override float CritMultiplier { get { return GetStat(StatType.CritMultiplier); } }

    public override float Evasion { get { return GetStat(StatType.Evasion); } }

    public override float Accuracy { get { return GetStat(StatType.Accuracy); } }

    /// <summary>
    /// The skill bonus is computed from the base value and the status bonus from the running total:
    /// base 6 plus a skill bonus of 2 gives 8, and the status bonus is then worked out from 8.
    /// There is no weapon or target step here.
    /// </summary>
    public override float GetStat(StatType type, bool includeSkillsBonus = true, bool includeWeaponBonus = true,
        bool includeStatusBonus = true, bool includeTargetBonus = false)
    {
        float statValue = GetBaseStat(type);
        if (includeSkillsBonus)
            statValue += GetSkillsBonus(statValue, type);
        if (includeStatusBonus)
            statValue += GetStatusBonus(statValue, type);
        return statValue;
    }
    #endregion

    public override bool IsHostile { get { return false; } }

    #region Serialization
    public override IData GetState()
    {
        return data;
    }

    public override void SetState(IData _data)
    {
        // The cast throws if the data is not ShopkeeperData.
        data = (ShopkeeperData)_data;

        inventory.SetState(data.inventory);
        // Only the two-argument Init runs, so there is no restock or health reset. The saved
        // health is then written straight to the field, bypassing the Health clamp.
        Init(GameManager.Instance.CurrentLevel.GetRoom(data.currentRoomLocation), data.roomOrientation);
        health = data.health;
    }

    public override void CreateSnapshot()
    {
        // Writes into the same object that GetState hands out.
        data.currentRoomLocation = LocationRoom.location;
        data.roomOrientation = RoomOrientation;
        data.health = health;

        // The inventory takes its own snapshot first, so the state read next is current.
        inventory.CreateSnapshot();
        data.inventory = (InventoryData)inventory.GetState();
    }
    #endregion
}
