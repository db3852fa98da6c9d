using UnityEngine;
using SmartLocalization;

/// <summary>
/// The player's character. Base stats grow with the level table; equipment, skills, statuses and
/// the body part aimed at are layered on top in GetStat. Every level turn costs hunger, gives back
/// a part of a special roll and keeps the player awake longer, until sleep.
/// </summary>
public class Player : Character
{
    [SerializeField] private PlayerLevel[] levels = null;
    [SerializeField] private int skillPointsPerLevel = 1;
    [SerializeField] private float luck = 0;
    [SerializeField] private float capacity = 0;
    [SerializeField] private float maxHunger = 100;
    [SerializeField] private float hungerPerTurn = 0.5f;
    /// <summary>
    /// Health lost on each level turn spent with no hunger left.
    /// </summary>
    [SerializeField] private float starvationDamage = 1;
    [SerializeField] private int maxRolls = 3;
    [SerializeField] private float rollsPerTurn = 0.05f;
    /// <summary>
    /// Turns awake before Tired; twice as many give NeedRest.
    /// </summary>
    [SerializeField] private int turnsBeforeTired = 100;
    [SerializeField] private float sleepHunger = 10;
    [SerializeField] private float healHunger = 20;

    public SoundEntity miningSound;

    public PlayerInventory inventory;

    protected PlayerData data = new PlayerData();

    private float hunger;
    private float experience;
    private int skillPoints;
    private int turnsAwake;

    public int Level { get; private set; } = 1;
    public float SpecialRolls { get; set; }
    public RoomType FirstRolledRoom { get; set; }
    private TargetType target = TargetType.Body;
    public TargetType Target { get { return target; } set { target = value; characterVisuals.UpdateStatsPopup(); } }

    private void Awake()
    {
        inventory = new PlayerInventory(OnInventoryChanged);
    }

    private void OnInventoryChanged(Card card)
    {
        if (card != null && card.cardInfo.Type == CardType.Equipment)
            TutorialManager.Instance.OnTutorialEvent(TutorialEvent.EquipmentFound);
        if (LocationRoom != null)
            LocationRoom.UpdateUI();
    }

    #region Player stats
    public float Hunger
    {
        get { return hunger; }
        set
        {
            hunger = Mathf.Clamp(value, 0, MaxHunger);
            UIManager.Instance.UpdateScreen();
        }
    }

    public float MaxHunger { get { return maxHunger; } }

    /// <summary>
    /// Experience is counted from the start of the game; each level reached gives skill points.
    /// </summary>
    public float Experience
    {
        get { return experience; }
        set
        {
            experience = value;
            while (Level < MaxLevel && experience >= LevelExperience(Level + 1))
            {
                Level++;
                SkillPoints += skillPointsPerLevel;
                TutorialManager.Instance.OnTutorialEvent(TutorialEvent.LevelUp);
                UIManager.Instance.WriteConsole(ConsoleType.Level, new ConsoleMessage("CONSOLE_MESSAGE_LEVEL_UP", new string[] { Level.ToString() }, MessageType.Positive));
            }
            UIManager.Instance.UpdateScreen();
        }
    }

    public int MaxLevel { get { return levels.Length; } }

    public float LevelExperience(int level)
    {
        return levels[level - 1].experienceNeeded;
    }

    public int SkillPoints
    {
        get { return skillPoints; }
        set
        {
            if (value > skillPoints)
                TutorialManager.Instance.OnTutorialEvent(TutorialEvent.EarnedSP);
            skillPoints = value;
            UIManager.Instance.UpdateScreen();
        }
    }

    public float Luck { get { return GetStat(StatType.Luck); } }

    public int MaxRolls { get { return maxRolls; } }
    #endregion

    #region Stats Modifiers Getters
    public override float Health
    {
        get { return health; }
        set
        {
            health = Mathf.Clamp(value, 0, MaxHealth);
            characterVisuals.UpdateHealthBar();
            UIManager.Instance.UpdateScreen();

            if (health <= 0 && !IsDead)
                Die();
        }
    }

    public override float MaxHealth
    {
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
    /// The serialized value plus the flat modifiers of every level reached.
    /// </summary>
    public override float GetBaseStat(StatType type)
    {
        float value = type == StatType.Luck ? luck : type == StatType.Capacity ? capacity : base.GetBaseStat(type);
        for (int i = 0; i < Level; i++)
        {
            foreach (StatModifier modifier in levels[i].statModifiers)
            {
                if (modifier.statType == type)
                    value += modifier.value;
            }
        }
        return value;
    }

    /// <summary>
    /// Equipment first, then skills, statuses and the body part aimed at, each scaling the value
    /// reached so far.
    /// </summary>
    public override float GetStat(StatType type, bool includeSkillsBonus = true, bool includeWeaponBonus = true,
        bool includeStatusBonus = true, bool includeTargetBonus = false)
    {
        float statValue = GetBaseStat(type);
        if (includeWeaponBonus)
            statValue += inventory.GetEquipmentBonus(statValue, type);
        if (includeSkillsBonus)
            statValue += GetSkillsBonus(statValue, type);
        if (includeStatusBonus)
            statValue += GetStatusBonus(statValue, type);
        if (includeTargetBonus)
            statValue += GetTargetBonus(statValue, type);
        return statValue;
    }

    /// <summary>
    /// A head shot hits half as hard again but is harder to land; a leg shot is easier and weaker.
    /// </summary>
    private float GetTargetBonus(float statValue, StatType type)
    {
        if (type == StatType.Damage)
            return Target == TargetType.Head ? statValue * 0.5f : Target == TargetType.Legs ? -statValue * 0.25f : 0;
        if (type == StatType.Accuracy)
            return Target == TargetType.Head ? -25 : Target == TargetType.Legs ? 15 : 0;
        return 0;
    }
    #endregion

    #region Flags
    public override bool IsPlayer { get { return true; } }

    public override bool IsHostile { get { return false; } }
    #endregion

    /// <summary>
    /// The player is placed anew: a room of an earlier floor is neither left nor faced.
    /// </summary>
    public override void Init(Room targetRoom, Direction orientation, bool resetStats = false)
    {
        LocationRoom = null;
        base.Init(targetRoom, orientation, resetStats);

        if (resetStats)
        {
            Health = MaxHealth;
            Hunger = MaxHunger;
            SpecialRolls = maxRolls;
        }

        UpdateEquipment();
    }

    protected override void Move(Room targetRoom)
    {
        if (LocationRoom != null)
            LocationRoom.PlayerExit();

        base.Move(targetRoom);
        targetRoom.PlayerEnter(this);

        if (Settings.CameraFollowsPlayer)
            UIManager.Instance.levelCamera.FocusOn(targetRoom.location);
    }

    public override bool TryMove(Room targetRoom)
    {
        if (base.TryMove(targetRoom))
        {
            TutorialManager.Instance.OnTutorialEvent(TutorialEvent.MoveBetweenRooms);
            GameManager.Instance.MakeTurn();
            return true;
        }
        return false;
    }

    protected override void OnLevelTurn()
    {
        base.OnLevelTurn();

        if (IsDead || GameManager.Instance.IsInBattle)
            return;

        Hunger -= hungerPerTurn;
        if (hunger <= 0)
            Health -= starvationDamage;

        SpecialRolls = Mathf.Min(SpecialRolls + rollsPerTurn, maxRolls);

        turnsAwake++;
        if (turnsAwake >= 2 * turnsBeforeTired)
        {
            RemoveStatus(StatusType.Tired);
            AddStatus(StatusType.NeedRest);
        }
        else if (turnsAwake >= turnsBeforeTired)
        {
            AddStatus(StatusType.Tired);
        }

        DamageEquipment(EquipmentType.Ring);
    }

    public override void Die()
    {
        base.Die();
        characterVisuals.ShowDeath(GameManager.Instance.GameOver);
    }

    #region Actions
    /// <summary>
    /// Rest takes away tiredness for some hunger and a turn.
    /// </summary>
    public void Sleep()
    {
        turnsAwake = 0;
        RemoveStatus(StatusType.Tired);
        RemoveStatus(StatusType.NeedRest);
        Hunger -= sleepHunger;
        GameManager.Instance.MakeTurn();
    }

    /// <summary>
    /// Rest that also heals fully, for more hunger.
    /// </summary>
    public void SleepAndHeal()
    {
        Health = MaxHealth;
        Hunger -= healHunger;
        Sleep();
    }

    /// <summary>
    /// Learns the next level of the skill if it has one, its parent skill is learned and the points
    /// suffice.
    /// </summary>
    public bool LearnSkill(UISkill skill)
    {
        LearnedSkill learnedSkill = GetSkill(skill.SkillType);
        int level = learnedSkill == null ? 1 : learnedSkill.level + 1;

        if (level > skill.skillInfo.MaxLevel || SkillPoints < skill.skillInfo.SkillPointsNeeded(level)
            || (skill.parentSkill != null && !HasSkill(skill.parentSkill.SkillType)))
            return false;

        SkillPoints -= skill.skillInfo.SkillPointsNeeded(level);
        LearnSkill(skill.SkillType, skill.skillInfo, level);
        UIManager.Instance.UpdateScreen();
        return true;
    }

    /// <summary>
    /// Shows the equipped weapon and armor; health is kept within a lowered maximum.
    /// </summary>
    public void UpdateEquipment()
    {
        Card weapon = inventory.GetEquipment(EquipmentType.Weapon)[0];
        Card armor = inventory.GetEquipment(EquipmentType.Armor)[0];
        characterVisuals.EquipWeapon(weapon == null ? null : (EquipmentCardInfo)weapon.cardInfo);
        characterVisuals.EquipArmor(armor == null ? null : (EquipmentCardInfo)armor.cardInfo);

        health = Mathf.Min(health, MaxHealth);
        characterVisuals.UpdateStatsPopup();
        UIManager.Instance.UpdateScreen();
    }

    /// <summary>
    /// Returns true when the equipment broke.
    /// </summary>
    public bool DamageEquipment(EquipmentType type, float modifier = 1f)
    {
        if (inventory.DamageEquipment(type, modifier))
        {
            UpdateEquipment();
            return true;
        }
        return false;
    }
    #endregion

    #region Serialization
    public override IData GetState()
    {
        return data;
    }

    /// <summary>
    /// Everything is restored before Init places the player, since entering the room reads the
    /// statuses, skills and health.
    /// </summary>
    public override void SetState(IData _data)
    {
        data = (PlayerData)_data;

        inventory.SetState(data.inventory);
        learnedSkills = data.learnedSkills;
        InitSkills();

        Level = data.level;
        experience = data.experience;
        skillPoints = data.skillPoints;
        hunger = data.hunger;
        health = data.health;
        SpecialRolls = data.specialRolls;
        FirstRolledRoom = data.firstRolledRoom;
        Target = data.target;
        turnsAwake = data.turnsAwake;

        statuses.Clear();
        foreach (StatusData status in data.statuses)
        {
            statuses.Add(Spawner.Instance.ConstructStatus(status, this));
        }

        Init(GameManager.Instance.CurrentLevel.GetRoom(data.currentRoomLocation), data.roomOrientation);
    }

    public override void CreateSnapshot()
    {
        data.currentRoomLocation = LocationRoom.location;
        data.roomOrientation = RoomOrientation;
        data.health = health;
        data.hunger = hunger;
        data.experience = experience;
        data.level = Level;
        data.skillPoints = skillPoints;
        data.specialRolls = SpecialRolls;
        data.firstRolledRoom = FirstRolledRoom;
        data.target = Target;
        data.turnsAwake = turnsAwake;
        data.learnedSkills = learnedSkills;

        inventory.CreateSnapshot();
        data.inventory = (InventoryData)inventory.GetState();

        data.statuses.Clear();
        foreach (var status in statuses)
        {
            status.CreateSnapshot();
            data.statuses.Add((StatusData)status.GetState());
        }
    }
    #endregion

    /// <summary>
    /// Nothing is done by clicking the player.
    /// </summary>
    protected override void OnClick()
    {
    }
}
