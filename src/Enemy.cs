/*
 * An enemy Character whose stats are base values plus learned-skill and status bonuses, which pays
 * gold and experience on death, picks actions through AI, and saves through an EnemyData object.
 * Its Health setter pays gold and logs the defeat at the first drop to 0, then Die awards
 * experience and destroys the object after the death animation. CreateSnapshot copies live values
 * into data, so it must run before GetState for the saved state to be current; SetState puts the
 * enemy back into its room and restores stats, health, skills and statuses. Moves notify the rooms
 * and count as game turns.
 */
using UnityEngine;
using SmartLocalization;

/// <summary>
/// Balance figures that CalculateStats fills in against a player's stats.
/// </summary>
[System.Serializable]
public class EnemyStat
{
    public AttackerStat playerStat;
    public float dps;
    public float turnsToKill;
    public float damagePerLife;
}

public class Enemy : Character
{
    [SerializeField]
    private float goldReward = 0;
    public FloatLevelProperties levelProbabilityModifiers;
    [SerializeField]
    private AIType[] aiTypes = null;
    [SerializeField]
    private float experienceReward = 1;

    public EnemyStat stat;

    /// <summary>
    /// Refreshed only by CreateSnapshot and replaced by SetState.
    /// </summary>
    protected EnemyData data = new EnemyData();
    public EnemyInventory inventory = new EnemyInventory();

    public override IData GetState()
    {
        return data;
    }

    /// <summary>
    /// Init runs without resetStats, and its Move sets PreviousRoom, so the saved previous room is
    /// assigned afterwards. Base stats are written before health so the setter's clamp uses the
    /// restored MaxHealth.
    /// </summary>
    public override void SetState(IData _data)
    {
        data = (EnemyData)_data;

        inventory.SetState(data.inventory);
        Init(GameManager.Instance.CurrentLevel.GetRoom(data.currentRoomLocation), data.roomOrientation);
        PreviousRoom = GameManager.Instance.CurrentLevel.GetRoom(data.previousRoomLocation);
        damage = data.damage;
        evasion = data.evasion;
        maxHealth = data.maxHealth;
        accuracy = data.accuracy;
        critMultiplier = data.critMultiplier;
        defence = data.defence;
        critChance = data.critChance;
        // A saved health of 0 is an enemy that was dying when the game was saved: its gold was
        // paid then, so it dies again without a second reward.
        if (data.health > 0)
            Health = data.health;
        else
        {
            health = 0;
            Die();
        }

        InitSkills();

        // Statuses are replaced, not merged with the saved ones.
        statuses.Clear();

        foreach (StatusData status in data.statuses)
        {
            statuses.Add(Spawner.Instance.ConstructStatus(status, this));
        }
    }

    /// <summary>
    /// Stores raw health and base stats, not modified values. Without a PreviousRoom the old
    /// previousRoomLocation stays as it was. Each status snapshots itself before its state is read.
    /// </summary>
    public override void CreateSnapshot()
    {
        data.currentRoomLocation = LocationRoom.location;

        if (PreviousRoom != null)
        {
            data.previousRoomLocation = PreviousRoom.location;
        }

        data.roomOrientation = RoomOrientation;
        data.health = health;
        data.maxHealth = maxHealth;
        data.damage = this.damage;
        data.accuracy = this.accuracy;
        data.critMultiplier = this.critMultiplier;
        data.defence = this.defence;
        data.critChance = this.critChance;
        data.evasion = this.evasion;

        inventory.CreateSnapshot();
        data.inventory = (InventoryData)inventory.GetState();

        data.statuses.Clear();
        foreach (var status in statuses)
        {
            status.CreateSnapshot();
            data.statuses.Add((StatusData)status.GetState());
        }
    }

    /// <summary>
    /// In battle a click queues an attack; outside battle it does nothing.
    /// </summary>
    protected override void OnClick()
    {
        if (GameManager.Instance.IsInBattle)
        {
            InputController.Instance.RegisterOnClickAction(() =>
            {
                GameManager.Instance.TryPerformAction(SkillType.Attack);
            }, null);
        }
    }

    #region Stats Modifiers Getters
    public override float Health
    {
        get
        {
            return health;
        }

        set
        {
            // Clamped to 0..MaxHealth, using the modified MaxHealth. Only the first write that
            // reaches 0 pays gold and calls Die.
            health = Mathf.Clamp(value, 0, MaxHealth);

            if (health <= 0 && !IsDead)
            {
                // A random float between 80% and 120% of the base reward, truncated: a reward of
                // 10 gives 8 to 11, or 12 only on an exact draw of 12.0.
                int goldReward = (int)Random.Range(0.8f * this.goldReward, 1.2f * this.goldReward);

                GameManager.Instance.ActivePlayer.inventory.GiveMoney(goldReward);

                // The level console message waits 1.5 s, the same delay as the gold sound; the
                // battle console gets it at once.
                UIManager.Instance.WriteConsole(ConsoleType.Level, new ConsoleMessage(
                    "CONSOLE_MESSAGE_DEFEATED_ENEMY",
                    new string[] {
                            LanguageManager.Instance.GetTextValue(NameLanguageKey),
                            ExperienceReward.ToString(),
                            goldReward.ToString()
                    },
                    MessageType.Regular),
                    1.5f);

                GameManager.Instance.DelayFunction(() =>
                {
                    SoundManager.Play(GameManager.Instance.goldSound);
                }, 1.5f);

                UIManager.Instance.WriteConsole(ConsoleType.Battle, new ConsoleMessage(
                    "CONSOLE_MESSAGE_DEFEATED_ENEMY",
                    new string[] {
                            LanguageManager.Instance.GetTextValue(NameLanguageKey),
                            ExperienceReward.ToString(),
                            goldReward.ToString()
                    },
                    MessageType.Regular));
                Die();
            }
        }
    }

    public override float MaxHealth
    {
        get
        {
            return GetStat(StatType.MaxHealth, true, true, true);
        }

        protected set
        {
            maxHealth = value;
        }
    }

    public override float Damage
    {
        get
        {
            return GetStat(StatType.Damage, true, true, true);
        }
    }

    public override float Evasion
    {
        get
        {
            return GetStat(StatType.Evasion, true, true, true);
        }
    }

    public override float Defence
    {
        get
        {
            return GetStat(StatType.Defence, true, true, true);
        }
    }

    public override float CritChance
    {
        get
        {
            return GetStat(StatType.CritChance, true, true, true);
        }
    }

    public override float CritMultiplier
    {
        get
        {
            return GetStat(StatType.CritMultiplier, true, true, true);
        }
    }

    public override float Accuracy
    {
        get
        {
            return GetStat(StatType.Accuracy, true, true, true);
        }
    }

    /// <summary>
    /// Weapon and target flags are ignored. Status bonuses work on the value that already includes
    /// skill bonuses: base 10 with a skill x1.5 gives 15, and a status x2 adds 15 more, for 30.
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

    protected override void OnLevelTurn()
    {
        if (IsDead)
            return;

        base.OnLevelTurn();

        // Regenerates 0.5% of the modified MaxHealth per level turn, clamped by the setter:
        // MaxHealth 200 heals 1.
        Health += 0.005f * MaxHealth;
    }

    #endregion

    public float ExperienceReward
    {
        get
        {
            return experienceReward;
        }
    }

    public float GoldReward
    {
        get
        {
            return goldReward;
        }
    }

    #region Flags
    public override bool IsHostile
    {
        get
        {
            return true;
        }
    }
    #endregion

    /// <summary>
    /// Uses base fields, not modified stats, with critChance and evasion as percentages. Example:
    /// damage 10, critChance 20, critMultiplier 2 give dps 10 * (1 + 0.2 * 1) = 12; maxHealth 100
    /// against player dps 30, defence 10 and evasion 20 gives turnsToKill 100 / (20 * 0.8) = 6.25.
    /// </summary>
    public void CalculateStats()
    {
        stat.dps = damage * (1 + ((critChance / 100) * (critMultiplier - 1)));
        stat.turnsToKill = maxHealth / ((stat.playerStat.Dps - defence) * (100 - evasion) / 100);
        stat.damagePerLife = ((damage - stat.playerStat.defence) * (1 + ((critChance / 100) * (critMultiplier - 1)))) * stat.turnsToKill * ((100 - stat.playerStat.evasion) / 100);
    }

    /// <summary>
    /// Tries each AI type in order. Unless an item was already used this battle, an item pick comes
    /// first and returns None with the card set; otherwise the first non-None action wins. If
    /// nothing is picked, the enemy attacks.
    /// </summary>
    public SkillType DecideAction(Character opponent, bool isItemUsedInBattle, out Card selectedCard)
    {
        selectedCard = null;
        foreach (var aiType in aiTypes)
        {
            if (!isItemUsedInBattle)
            {
                selectedCard = AI.DecideItem(aiType, this, opponent);

                if (selectedCard != null)
                    return SkillType.None;
            }


            var skillType = AI.DecideAction(aiType, this, opponent);

            if (skillType != SkillType.None)
                return skillType;
        }

        return SkillType.Attack;
    }

    /// <summary>
    /// Experience and destruction wait for the death animation's callback; gold was already paid by
    /// the Health setter.
    /// </summary>
    public override void Die()
    {
        base.Die();
        characterVisuals.ShowDeath(() =>
        {
            GameManager.Instance.ActivePlayer.Experience += ExperienceReward;
            Destroy(gameObject);
        });
    }

    public override void Init(Room targetRoom, Direction orientation, bool resetStats = false)
    {
        base.Init(targetRoom, orientation, resetStats);

        if (resetStats)
        {
            foreach (var skill in activeSkills)
            {
                // The int Random.Range excludes its upper bound, so the +1 allows any starting
                // cooldown from 0 to CoolDown inclusive.
                skill.CurrentCoolDown = Random.Range(0, skill.CoolDown + 1);
            }

            // Runs after the base Init rebuilt the skills, so the enemy starts at its full
            // modified MaxHealth.
            Health = MaxHealth;
        }
    }

    /// <summary>
    /// Base Move updates PreviousRoom first, then the old room hears the enemy left and the new
    /// room that it arrived.
    /// </summary>
    protected override void Move(Room targetRoom)
    {
        base.Move(targetRoom);

        if (PreviousRoom != null)
        {
            PreviousRoom.EnemyExit();
        }

        targetRoom.EnemyEnter(this);
    }

    /// <summary>
    /// Occupied rooms are refused, and a successful move ends the game turn through MakeTurn.
    /// </summary>
    public override bool TryMove(Room targetRoom)
    {
        if (targetRoom == null || targetRoom.HasCharacter)
            return false;

        if (base.TryMove(targetRoom))
        {
            GameManager.Instance.MakeTurn();
            return true;
        }
        return false;
    }
}
