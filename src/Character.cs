/*
 * Abstract base for every character on the level: it keeps the base stats set in the inspector,
 * the current and previous room, a list of timed statuses and a list of learned skills. Subclasses
 * supply stat totals, health rules, saving and clicks. Derived stat getters build on GetBaseStat
 * plus the skill and status bonus helpers, which apply flat modifiers before multipliers. Init
 * must run before TryMove, because a move checks connections from LocationRoom, and Init also
 * hooks OnLevelTurn to the game's level-turn event.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class Character : MonoBehaviour, ISerializable
{
    [SerializeField]
    protected string nameLanguageKey;

    #region Sounds
    public SoundEntity bleedSound;
    #endregion

    public string NameLanguageKey
    {
        get
        {
            return nameLanguageKey;
        }
    }

    #region Visuals
    public CharacterVisuals characterVisuals;
    public AudioSource audioSource;
    #endregion

    #region Location
    public Room LocationRoom { get; protected set; }

    public Room PreviousRoom { get; protected set; }

    private Direction roomOrientation;
    /// <summary>
    /// The visuals are told about the new facing before the field changes, so characterVisuals must
    /// be assigned before any write, including the one in Init.
    /// </summary>
    public Direction RoomOrientation
    {
        get
        {
            return roomOrientation;
        }
        set
        {
            characterVisuals.UpdateOrientation(value);

            roomOrientation = value;
        }
    }
    #endregion

    #region Generic stats
    /// <summary>
    /// Not serialized: the current value is set at runtime through the subclass's Health setter,
    /// while maxHealth and the fields below hold unmodified base values.
    /// </summary>
    protected float health;
    [SerializeField]
    protected float maxHealth;
    [SerializeField]
    protected float damage;
    [SerializeField]
    protected float defence;
    [SerializeField]
    protected float critChance;
    [SerializeField]
    protected float critMultiplier;
    [SerializeField]
    protected float evasion;
    [SerializeField]
    protected float accuracy;

    public abstract float Health
    {
        get;
        set;
    }
    public abstract float MaxHealth
    {
        get;
        protected set;
    }
    public abstract float Damage
    {
        get;
    }
    public abstract float Defence
    {
        get;
    }
    public abstract float CritChance
    {
        get;
    }
    public abstract float CritMultiplier
    {
        get;
    }
    public abstract float Evasion
    {
        get;
    }
    public abstract float Accuracy
    {
        get;
    }

    /// <summary>
    /// Reads the raw field for a stat, with no skill or status bonus; any StatType without a case
    /// here yields 0.
    /// </summary>
    public virtual float GetBaseStat(StatType type)
    {
        switch (type)
        {
            case StatType.MaxHealth:
                return maxHealth;
            case StatType.Damage:
                return damage;
            case StatType.Defence:
                return defence;
            case StatType.CritChance:
                return critChance;
            case StatType.CritMultiplier:
                return critMultiplier;
            case StatType.Evasion:
                return evasion;
            case StatType.Accuracy:
                return accuracy;
        }

        return 0;
    }

    protected virtual void SetBaseStat(StatType type, float value)
    {
        switch (type)
        {
            case StatType.MaxHealth:
                maxHealth = value;
                break;
            case StatType.Damage:
                damage = value;
                break;
            case StatType.Defence:
                defence = value;
                break;
            case StatType.CritChance:
                critChance = value;
                break;
            case StatType.CritMultiplier:
                critMultiplier = value;
                break;
            case StatType.Evasion:
                evasion = value;
                break;
            case StatType.Accuracy:
                accuracy = value;
                break;
        }
    }

    /// <summary>
    /// Each implementation decides which of the flagged bonus sources it honours; by default every
    /// source except the target bonus is requested.
    /// </summary>
    public abstract float GetStat(StatType type, bool includeSkillsBonus = true, bool includeWeaponBonus = true, 
        bool includeStatusBonus = true, bool includeTargetBonus = false);

    /// <summary>
    /// The modified stat minus its base value. All flags default to false here, so callers pick
    /// which sources to count: with base damage 10 and a skill bonus of 5, passing
    /// includeSkillsBonus gives 5.
    /// </summary>
    public float GetStatBonus(StatType type, bool includeSkillsBonus = false, bool includeWeaponBonus = false,
        bool includeStatusBonus = false, bool includeTargetBonus = false)
    {
        return GetStat(type, includeSkillsBonus, includeWeaponBonus, includeStatusBonus, includeTargetBonus) - GetBaseStat(type);
    }

    /// <summary>
    /// Sums the learned skills' modifiers for one stat, relative to value. Flat modifiers are
    /// inserted at the front and multipliers appended, so every flat term applies before any
    /// multiplier. Example: value 10 with +5 flat and a 1.5 multiplier gives bonus 5, then 5 + (10
    /// + 5) * 0.5 = 12.5, so the stat becomes 22.5.
    /// </summary>
    protected float GetSkillsBonus(float value, StatType statType)
    {
        float bonusValue = 0;
        List<StatModifier> statModifiers = new List<StatModifier>();
        foreach (LearnedSkill skill in learnedSkills)
        {
            StatModifier statMod = Spawner.Instance.GetSkillInfo(skill.type).GetStatModifier(statType, skill.level);
            if (statMod != null)
            {
                // A skill can hand back a modifier for a different stat; only matching ones count.
                if (statMod.statType != statType)
                    continue;

                if (statMod.isMultiplier)
                    statModifiers.Add(statMod);
                else
                    statModifiers.Insert(0, statMod);
            }
        }

        foreach (var modifier in statModifiers)
        {
            if (modifier.isMultiplier)
            {
                // The factor minus 1 is the extra part, applied to the value plus the bonus so
                // far, so multipliers compound: factors 1.5 then 2 on 10 give bonus 5, then 5 + 15
                // = 20, a total of 30.
                bonusValue += (value + bonusValue) * (modifier.value - 1);
            }
            else
            {
                bonusValue += modifier.value;
            }
        }

        return bonusValue;
    }

    /// <summary>
    /// Same flat-first, compounding scheme over active statuses, without the stat-type check;
    /// statValue may already include other bonuses from the caller.
    /// </summary>
    protected float GetStatusBonus(float statValue, StatType statType)
    {
        float bonusValue = 0;
        List<StatModifier> statModifiers = new List<StatModifier>();
        foreach (var status in statuses)
        {
            StatModifier statMod = status.info.GetStatModifier(statType);
            if (statMod != null)
            {
                if (statMod.isMultiplier)
                    statModifiers.Add(statMod);
                else
                    statModifiers.Insert(0, statMod);
            }
        }

        foreach (var modifier in statModifiers)
        {
            if (modifier.isMultiplier)
            {
                bonusValue += (statValue + bonusValue) * (modifier.value - 1);
            }
            else
            {
                bonusValue += modifier.value;
            }
        }
        return bonusValue;
    }

    /// <summary>
    /// 80% of the full damage stat minus the opponent's defence, truncated and never below 0:
    /// damage 20 against defence 5 gives (int)(16 - 5) = 11, and MaxDamage at 120% gives 19 for the
    /// same input.
    /// </summary>
    public int MinDamage(int opponentDefence = 0, bool includeTargetBonus = true)
    {
        return Mathf.Max((int)(0.8f * GetStat(StatType.Damage, true, true, true, includeTargetBonus) - opponentDefence), 0);
    }

    public int MaxDamage(int opponentDefence = 0, bool includeTargetBonus = true)
    {
        return Mathf.Max((int)(1.2f * GetStat(StatType.Damage, true, true, true, includeTargetBonus) - opponentDefence), 0);
    }
    #endregion

    #region Statuses
    protected List<CharacterStatus> statuses = new List<CharacterStatus>();
    /// <summary>
    /// Built anew on each read, so changing the returned list leaves the statuses untouched; a
    /// status flagged both forBattle and forLevel appears here and in LevelStatuses.
    /// </summary>
    public List<CharacterStatus> BattleStatuses
    {
        get
        {
            var battleStatuses = new List<CharacterStatus>();
            foreach (var status in statuses)
            {
                if (status.info.forBattle)
                    battleStatuses.Add(status);
            }
            return battleStatuses;
        }
    }
    public List<CharacterStatus> LevelStatuses
    {
        get
        {
            var levelStatuses = new List<CharacterStatus>();
            foreach (var status in statuses)
            {
                if (status.info.forLevel)
                    levelStatuses.Add(status);
            }
            return levelStatuses;
        }
    }
    #endregion
    #region Flags
    public virtual bool IsPlayer
    {
        get
        {
            return false;
        }
    }

    public abstract bool IsHostile
    {
        get;
    }

    /// <summary>
    /// Set by Die and cleared by Init; it blocks moves, damage and level-turn updates.
    /// </summary>
    public bool IsDead { get; protected set; }
    #endregion

    public virtual void Die()
    {
        IsDead = true;
    }

    /// <summary>
    /// resetStats rebuilds active skills from the learned list first. Move runs last, so when there
    /// is a previous room its facing rule overrides the orientation passed in.
    /// </summary>
    public virtual void Init(Room targetRoom, Direction orientation, bool resetStats = false)
    {
        if (resetStats)
        {
            InitSkills();
        }

        GameManager.Instance.onLevelTurnWasMade += OnLevelTurn;
        IsDead = false;
        RoomOrientation = orientation;
        characterVisuals.Init(this);

        Move(targetRoom);
    }

    /// <summary>
    /// Records the old room, stops any iTween on this object and snaps it to its parent's origin. A
    /// horizontal step turns the character toward the room it left: moving right makes it face
    /// Left; vertical steps keep the facing.
    /// </summary>
    protected virtual void Move(Room targetRoom)
    {
        PreviousRoom = LocationRoom;
        LocationRoom = targetRoom;
        iTween.Stop(gameObject);
        transform.localPosition = Vector3.zero;
        if (PreviousRoom != null)
        {
            var dir = (LocationRoom.location - PreviousRoom.location).ToDirection();
            if (dir == Direction.Right)
            {
                RoomOrientation = Direction.Left;
            }
            else if(dir == Direction.Left)
            {
                RoomOrientation = Direction.Right;
            }
        }
    }

    /// <summary>
    /// Allowed only into an existing room whose Type is not NULL, connected to the current room,
    /// while alive.
    /// </summary>
    public virtual bool TryMove(Room targetRoom)
    {
        if (targetRoom != null && targetRoom.Type != RoomType.NULL && LocationRoom.IsConnected(targetRoom) && !IsDead)
        {
            Move(targetRoom);
            characterVisuals.ResetToIdle();
            return true;
        }
        return false;
    }

    #region Battle Functions
    /// <summary>
    /// Death is checked at call time only. Health drops after delay seconds, inside the damage
    /// display's callback, so it changes once the animation ends.
    /// </summary>
    public virtual void TakeDamage(int damage, float delay)
    {
        if (IsDead)
            return;
        
        GameManager.Instance.DelayFunction(() =>
        {
            characterVisuals.ShowDamage(damage, () =>
            {
                Health -= damage;
            });
        }, delay);
    }

    /// <summary>
    /// Called once per battle round: every active skill's cooldown drops by one, then all statuses,
    /// battle or not, are ticked. visualsDelay sums each ticked status's battlePerformDelay,
    /// including ones ending now, so the caller can wait for them.
    /// </summary>
    public void OnBattleTurn(out float visualsDelay)
    {
        visualsDelay = 0;
        foreach (var skill in activeSkills)
        {
            skill.CurrentCoolDown--;
        }

        // Walking backwards lets RemoveAt drop the current entry without shifting entries not yet
        // visited.
        for (int i = statuses.Count - 1; i >= 0; i--)
        {
            visualsDelay += statuses[i].info.battlePerformDelay;
            bool terminate;
            statuses[i].OnBattleTurn(this, out terminate);
            if (terminate)
                statuses.RemoveAt(i);
        }
    }
    #endregion

    /// <summary>
    /// Statuses not flagged forLevel are discarded rather than ticked, so battle-only statuses end
    /// at the first level turn outside battle.
    /// </summary>
    protected virtual void OnLevelTurn()
    {
        if (GameManager.Instance.IsInBattle || IsDead)
            return;

        for (int i = statuses.Count - 1; i >= 0; i--)
        {
            if (!statuses[i].info.forLevel)
            {
                statuses.RemoveAt(i);
                continue;
            }

            bool terminate;
            statuses[i].OnLevelTurn(this, out terminate);
            if (terminate)
                statuses.RemoveAt(i);
        }
    }

    #region Statuses Functions
    public CharacterStatus GetStatus(StatusType type)
    {
        foreach (CharacterStatus status in statuses)
        {
            if (status.info.type == type)
                return status;
        }

        return null;
    }

    public bool HasStatus(StatusType type)
    {
        foreach (var status in statuses)
        {
            if (status.info.type == type)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Keeps at most one status per type: an existing one is respawned in place instead of added
    /// twice. The overload below does the same with an explicit duration.
    /// </summary>
    public virtual void AddStatus(StatusType type)
    {
        foreach (var status in statuses)
        {
            if (status.info.type == type)
            {
                status.ReSpawn(this);
                return;
            }
        }

        statuses.Add(Spawner.Instance.ConstructStatus(type, this));
    }

    public virtual void AddStatus(StatusType type, int duration)
    {
        foreach (var status in statuses)
        {
            if (status.info.type == type)
            {
                status.ReSpawn(duration, this);
                return;
            }
        }

        statuses.Add(Spawner.Instance.ConstructStatus(type, duration, this));
    }

    public virtual void RemoveStatus(StatusType type)
    {
        int iter = 0;
        foreach (CharacterStatus status in statuses)
        {
            if (status.info.type == type)
            {
                statuses.RemoveAt(iter);
                // Leaving the loop right after RemoveAt is required, since continuing a foreach
                // over a modified list throws InvalidOperationException.
                break;
            }
            iter++;
        }
    }
    #endregion

    #region Skills Functions
    /// <summary>
    /// Runtime objects with cooldowns, for active skills only; learnedSkills holds type and level
    /// for every skill and is serialized.
    /// </summary>
    protected List<ActiveSkill> activeSkills = new List<ActiveSkill>();

    [SerializeField]
    protected List<LearnedSkill> learnedSkills = new List<LearnedSkill>();

    /// <summary>
    /// Raises a skill one level, starting at 1 if not yet learned: level 2 becomes 3.
    /// </summary>
    protected void LearnSkill(SkillType skillType)
    {
        var skill = GetSkill(skillType);
        LearnSkill(skillType, Spawner.Instance.GetSkillInfo(skillType), skill == null ? 1 : skill.level + 1);
    }

    protected void LearnSkill(SkillType skillType, SkillInfo skillInfo)
    {
        var skill = GetSkill(skillType);
        LearnSkill(skillType, skillInfo, skill == null ? 1 : skill.level + 1);
    }

    /// <summary>
    /// Sets the level directly, updating or creating the active skill first, then the learned
    /// entry, adding one only if the type is new.
    /// </summary>
    protected void LearnSkill(SkillType skillType, SkillInfo skillInfo, int level)
    {
        AddActiveSkill(skillType, skillInfo, level);

        foreach (LearnedSkill skill in learnedSkills)
        {
            if (skill.type == skillType)
            {
                skill.level = level;
                return;
            }
        }
        
        learnedSkills.Add(new LearnedSkill(skillType, level));
    }

    /// <summary>
    /// Passive skills get no runtime object; an existing active skill only changes level and keeps
    /// its cooldown.
    /// </summary>
    void AddActiveSkill(SkillType skillType, SkillInfo skillInfo, int level)
    {
        if (!skillInfo.IsSkillActive)
            return;

        foreach (var skill in activeSkills)
        {
            if (skill.SkillType == skillInfo.type)
            {
                skill.skillLevel = level;
                return;
            }
        }

        activeSkills.Add(Spawner.ConstructActiveSkill((ActiveSkillInfo)skillInfo, level));
    }

    /// <summary>
    /// Both characters' stats popups refresh 0.01 s after the skill's PerformTime. The loop does
    /// not stop at the first match.
    /// </summary>
    public void PerformSkill(SkillType skillType, Character target)
    {
        foreach (var skill in activeSkills)
        {
            if (skill.SkillType == skillType)
            {
                GameManager.Instance.DelayFunction(characterVisuals.UpdateStatsPopup, skill.info.PerformTime + 0.01f);
                GameManager.Instance.DelayFunction(target.characterVisuals.UpdateStatsPopup, skill.info.PerformTime + 0.01f);

                skill.Execute(this, target);
            }
        }
    }

    public ActiveSkill GetActiveSkill(SkillType type)
    {
        foreach (ActiveSkill skill in activeSkills)
        {
            if (skill.SkillType == type)
                return skill;
        }

        return null;
    }

    public void ResetActiveSkills()
    {
        foreach (var skill in activeSkills)
        {
            skill.CurrentCoolDown = 0;
        }
    }

    /// <summary>
    /// Returns the live list, not a copy.
    /// </summary>
    public List<ActiveSkill> GetActiveSkills()
    {
        return activeSkills;
    }

    public virtual List<PassiveSkillInfo> GetPassiveSkillsInfo(bool onlyBattle = false)
    {
        var passiveSkillsInfo = new List<PassiveSkillInfo>();
        foreach (var skill in learnedSkills)
        {
            SkillInfo skillInfo = Spawner.Instance.GetSkillInfo(skill.type);

            if (skillInfo.IsSkillActive)
                continue;

            if (onlyBattle && !skillInfo.IsAffectingBattle)
                continue;

            passiveSkillsInfo.Add((PassiveSkillInfo)skillInfo);
        }
        return passiveSkillsInfo;
    }

    public LearnedSkill GetSkill(SkillType skillType)
    {
        foreach (LearnedSkill skill in learnedSkills)
        {
            if (skill.type == skillType)
                return skill;
        }

        return null;
    }

    public virtual bool HasSkill(SkillType type)
    {
        foreach (var skill in learnedSkills)
        {
            if (skill.type == type)
                return true;
        }

        return false;
    }


    /// <summary>
    /// Re-applies each learned skill at its stored level. Iterating learnedSkills while calling
    /// LearnSkill works because, for types already listed, LearnSkill only rewrites the level and
    /// never adds an entry.
    /// </summary>
    protected void InitSkills()
    {
        foreach (var skill in learnedSkills)
        {
            LearnSkill(skill.type, Spawner.Instance.GetSkillInfo(skill.type), skill.level);
        }
    }
    #endregion

    #region Serialization
    /// <summary>
    /// Returns current characters state
    /// </summary>
    /// <returns>map of characters params and it`s values </returns>
    public abstract IData GetState();

    /// <summary>
    /// Sets character to provided state
    /// </summary>
    /// <param name="data">State to to be set</param>
    public abstract void SetState(IData data);

    public abstract void CreateSnapshot();
    #endregion

    protected abstract void OnClick();
}
