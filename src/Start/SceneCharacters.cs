/*
 * Fills the Spawner's skill and status lists and the PrefabManager's player, enemy and shopkeeper
 * prefabs with fixed values. Small factories build each piece. CharacterPrefab adds visuals,
 * audio, base stats and level-1 skills. EnemyPrefab adds an AI type, rewards and a flat level
 * probability. Skill, Active, Level, Status and Mod build the asset records. The cultist's potion
 * is looked up in the Spawner's card list and the shopkeeper's stock comes from SceneItems.Shop,
 * so both have to exist before Build runs.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player, one enemy for each AI type, the shopkeeper, a skill for each skill type and a status
/// for each status type, as the scene's prefabs and assets would hold them.
/// </summary>
public static class SceneCharacters
{
    public static void Build()
    {
        // Active takes perform time, wait time and whether evasion applies; Level(0, 100) is a
        // level that costs 0 points, with success chance 100 and cooldown 0.
        AttackSkillInfo attack = Active<AttackSkillInfo>(SkillType.Attack, 0.4f, 0.2f, true, Level(0, 100));
        attack.critSound = GameStart.Sound("Attack crit", SoundType.SFX);
        // Each Level reads as (points price, success chance, cooldown, stat modifiers). Retreat's
        // two levels cost 1 point each with cooldown 2, and success goes from 70 to 90. Passive
        // levels keep chance and cooldown at 0 and carry only modifiers, such as Strong's +2 and
        // then +4 damage. Each type appears once, so the Find lookups by type are unambiguous.
        Scene.Set(GameStart.Spawner, "skills", new List<SkillInfo>
        {
            attack,
            Active<ActiveSkillInfo>(SkillType.Retreat, 0.4f, 0.2f, false, Level(1, 70, 2), Level(1, 90, 2)),
            Active<ActiveSkillInfo>(SkillType.Switch, 0.4f, 0.2f, false, Level(1, 80, 3)),
            Active<ActiveSkillInfo>(SkillType.Roar, 0.4f, 0.5f, false, Level(2, 60, 3), Level(2, 80, 3)),
            Active<ActiveSkillInfo>(SkillType.Punch, 0.4f, 0.2f, true, Level(1, 70, 3)),
            Skill<PassiveSkillInfo>(SkillType.Mine, false, Level(1), Level(1)),
            Skill<PassiveSkillInfo>(SkillType.Lightweight, false, Level(1, 0, 0, Mod(StatType.Capacity, 2))),
            Skill<PassiveSkillInfo>(SkillType.Fast, true, Level(1, 0, 0, Mod(StatType.Evasion, 5))),
            Skill<PassiveSkillInfo>(SkillType.Bleed, true, Level(1, 25), Level(1, 50)),
            Skill<PassiveSkillInfo>(SkillType.NightVision, false, Level(1)),
            Skill<PassiveSkillInfo>(SkillType.DeepVision, false, Level(1)),
            Skill<PassiveSkillInfo>(SkillType.Dodger, true, Level(1, 0, 0, Mod(StatType.Evasion, 10))),
            Skill<PassiveSkillInfo>(SkillType.Strong, true, Level(1, 0, 0, Mod(StatType.Damage, 2)), Level(1, 0, 0, Mod(StatType.Damage, 4))),
            Skill<PassiveSkillInfo>(SkillType.Assassin, true, Level(2, 0, 0, Mod(StatType.CritChance, 15))),
            Skill<PassiveSkillInfo>(SkillType.Fortune, false, Level(1, 0, 0, Mod(StatType.Luck, 10))),
            Skill<PassiveSkillInfo>(SkillType.Trader, false, Level(1)),
            Skill<PassiveSkillInfo>(SkillType.Discoverer, false, Level(1)),
            Skill<PassiveSkillInfo>(SkillType.SecondChance, false, Level(2)),
            Skill<PassiveSkillInfo>(SkillType.Undead, true, Level(2)),
        });

        // Built outside the list because damagePerTurn and battlePerformDelay are not parameters
        // of Status; its duration is 5 with 2 damage per turn.
        StatusInfo bleeding = Status(StatusType.Bleeding, true, 5);
        bleeding.damagePerTurn = 2;
        bleeding.battlePerformDelay = 0.3f;
        // A duration of 0 makes NeedRest, Tired and BadVision permanent. Stunned is the only
        // status with forLevel false. NeedRest's damage modifier is a 0.8 multiplier; every other
        // modifier is a flat amount.
        Scene.Set(GameStart.Spawner, "statuses", new List<StatusInfo>
        {
            Status(StatusType.NeedRest, true, 0, Mod(StatType.Damage, 0.8f, true), Mod(StatType.Accuracy, -15)),
            Status(StatusType.Tired, true, 0, Mod(StatType.Accuracy, -10)),
            Status(StatusType.Stunned, false, 1),
            bleeding,
            Status(StatusType.BadVision, true, 0, Mod(StatType.Accuracy, -20)),
            Status(StatusType.Blessed, true, 10, Mod(StatType.Damage, 3), Mod(StatType.Defence, 2)),
        });

        // After the name come max health 50, damage 6, defence 1, crit chance 10, crit multiplier
        // 1.5, evasion 10 and accuracy 85, then the skills learned at level 1.
        Player player = CharacterPrefab<Player>("Player", 50, 6, 1, 10, 1.5f, 10, 85, SkillType.Attack, SkillType.Retreat);
        Scene.Set(player, "luck", 10f);
        player.miningSound = GameStart.Sound("Mining", SoundType.SFX);
        // Experience thresholds in ascending order: 0, 20, 50, 100 and 180.
        Scene.Set(player, "levels", new PlayerLevel[]
        {
            NewPlayerLevel(0),
            NewPlayerLevel(20),
            NewPlayerLevel(50),
            NewPlayerLevel(100),
            NewPlayerLevel(180),
        });
        // Clickable like every character, so the host's screen shows where the player stands.
        player.gameObject.AddComponent<BoxCollider2D>();
        GameStart.PrefabManager.playerPrefab = player;

        // Built apart so a healing potion can go into its inventory. GetCardInfo returns null if
        // the Spawner's card list holds no healing potion yet.
        Enemy cultist = EnemyPrefab("Cultist", AIType.Heal, 25, 4, 1, 5, 1.5f, 5, 80, 8, 8, SkillType.Attack);
        cultist.inventory.AddCard(GameStart.Spawner.GetCardInfo(ConsumableType.HealingPotion));
        // After the shared stats, EnemyPrefab takes the gold reward and then the experience
        // reward: the bandit gives 10 and 10, and the rat gives 4 and 5.
        GameStart.PrefabManager.enemyPrefabs = new List<Enemy>
        {
            EnemyPrefab("Bandit", AIType.PunchAndStab, 30, 5, 1, 10, 1.5f, 5, 80, 10, 10, SkillType.Attack, SkillType.Punch),
            EnemyPrefab("Rat", AIType.Retreat, 15, 3, 0, 5, 1.5f, 15, 85, 4, 5, SkillType.Attack, SkillType.Retreat),
            cultist,
            EnemyPrefab("Ogre", AIType.RoarAndSwitch, 45, 7, 2, 10, 2, 0, 75, 15, 15, SkillType.Attack, SkillType.Roar, SkillType.Switch),
        };

        // 100 max health, a crit multiplier of 1, every other combat stat 0, and no skills.
        Shopkeeper shopkeeper = CharacterPrefab<Shopkeeper>("Shopkeeper", 100, 0, 0, 0, 1, 0, 0);
        shopkeeper.gameObject.AddComponent<BoxCollider2D>();
        // The shop stock comes from SceneItems.Shop, so SceneItems.Build has to run before this.
        Scene.Set(shopkeeper, "shopInfo", SceneItems.Shop);
        GameStart.PrefabManager.shopKeeperPrefab = shopkeeper;
    }

    /// <summary>
    /// A character prefab with its visuals on a child object: health bar, animator and the sprite
    /// renderers of the body parts.
    /// </summary>
    static T CharacterPrefab<T>(string name, float maxHealth, float damage, float defence, float critChance, float critMultiplier,
        float evasion, float accuracy, params SkillType[] skills) where T : Character
    {
        T character = Scene.Prefab<T>(name);
        Transform visualsObject = Scene.Object("Visuals", character.transform).transform;
        CharacterVisuals visuals = visualsObject.gameObject.AddComponent<CharacterVisuals>();
        GameObject healthBarHolder = Scene.Object("HealthBarHolder", visualsObject);
        Scene.Set(visuals, "healthBarHolder", healthBarHolder);
        Scene.Set(visuals, "healthBar", Scene.Object("HealthBar", healthBarHolder.transform));
        Scene.Set(visuals, "animator", visualsObject.gameObject.AddComponent<Animator>());
        // Each part gets a child SpriteRenderer named after it, set on the field part +
        // "Renderer": "head" fills headRenderer.
        foreach (string part in new string[] { "weapon", "head", "body", "legs", "hands" })
            Scene.Set(visuals, part + "Renderer", Scene.Add<SpriteRenderer>(part, visualsObject));

        character.characterVisuals = visuals;
        character.audioSource = character.gameObject.AddComponent<AudioSource>();
        // Sound is called once per character, so each prefab gets its own Bleed sound.
        character.bleedSound = GameStart.Sound("Bleed", SoundType.SFX);
        // The localization key comes from the prefab name: "Ogre" gives CHARACTER_OGRE.
        Scene.Set(character, "nameLanguageKey", "CHARACTER_" + name.ToUpper());
        Scene.Set(character, "maxHealth", maxHealth);
        Scene.Set(character, "damage", damage);
        Scene.Set(character, "defence", defence);
        Scene.Set(character, "critChance", critChance);
        Scene.Set(character, "critMultiplier", critMultiplier);
        Scene.Set(character, "evasion", evasion);
        Scene.Set(character, "accuracy", accuracy);

        List<LearnedSkill> learnedSkills = new List<LearnedSkill>();
        // Every listed skill starts at level 1; a repeated type would be added twice.
        foreach (SkillType skill in skills)
            learnedSkills.Add(new LearnedSkill(skill, 1));
        Scene.Set(character, "learnedSkills", learnedSkills);
        return character;
    }

    static Enemy EnemyPrefab(string name, AIType aiType, float maxHealth, float damage, float defence, float critChance, float critMultiplier,
        float evasion, float accuracy, float goldReward, float experienceReward, params SkillType[] skills)
    {
        Enemy enemy = CharacterPrefab<Enemy>(name, maxHealth, damage, defence, critChance, critMultiplier, evasion, accuracy, skills);
        // Enemies get a clickable collider, as the player and shopkeeper do.
        enemy.gameObject.AddComponent<BoxCollider2D>();
        // Exactly one AI type per enemy.
        Scene.Set(enemy, "aiTypes", new AIType[] { aiType });
        Scene.Set(enemy, "goldReward", goldReward);
        Scene.Set(enemy, "experienceReward", experienceReward);
        // Default 1 with no per-level overrides, so the same modifier applies on every level.
        enemy.levelProbabilityModifiers = new FloatLevelProperties();
        Scene.Set(enemy.levelProbabilityModifiers, "defaultValue", 1f);
        Scene.Set(enemy.levelProbabilityModifiers, "overrideProperties", new List<LevelFloat>());
        return enemy;
    }

    /// <summary>
    /// Each level after the first adds 10 max health and 1 damage.
    /// </summary>
    static PlayerLevel NewPlayerLevel(int experienceNeeded)
    {
        PlayerLevel level = new PlayerLevel();
        level.experienceNeeded = experienceNeeded;
        // The test is on the value, not the position: any entry needing 0 experience gets no
        // modifiers.
        level.statModifiers = experienceNeeded == 0 ? new StatModifier[0] : new StatModifier[] { Mod(StatType.MaxHealth, 10), Mod(StatType.Damage, 1) };
        return level;
    }

    static T Skill<T>(SkillType type, bool isAffectingBattle, params SkillLevelInfo[] levels) where T : SkillInfo
    {
        // The asset is named by the enum name, and the id is its lowercase form: NightVision gives
        // nightvision.
        T info = Scene.Asset<T>(type.ToString());
        info.id = type.ToString().ToLower();
        info.type = type;
        Scene.Set(info, "isAffectingBattle", isAffectingBattle);
        // One entry per level, in the order given.
        info.skillLevels = new List<SkillLevelInfo>(levels);
        return info;
    }

    static T Active<T>(SkillType type, float performTime, float waitTime, bool isAffectedByEvasion, params SkillLevelInfo[] levels) where T : ActiveSkillInfo
    {
        // Active skills always pass true for affecting battle.
        T info = Skill<T>(type, true, levels);
        Scene.Set(info, "performTime", performTime);
        Scene.Set(info, "waitTime", waitTime);
        info.isAffectedByEvasion = isAffectedByEvasion;
        // Weapon accuracy follows the same flag as evasion.
        info.isAffectedByWeaponAccuracy = isAffectedByEvasion;
        // Names combine type and outcome: "Roar success" and "Roar fail".
        info.successSound = GameStart.Sound(type + " success", SoundType.SFX);
        info.failSound = GameStart.Sound(type + " fail", SoundType.SFX);
        return info;
    }

    /// <summary>
    /// Only the price is required; chance and cooldown default to 0 and the modifiers to an empty
    /// array.
    /// </summary>
    static SkillLevelInfo Level(int pointsPrice, float successChance = 0, int coolDown = 0, params StatModifier[] statModifiers)
    {
        SkillLevelInfo level = new SkillLevelInfo();
        level.pointsPrice = pointsPrice;
        level.successChance = successChance;
        level.coolDown = coolDown;
        level.statModifiers = statModifiers;
        return level;
    }

    /// <summary>
    /// A duration of 0 makes the status permanent.
    /// </summary>
    static StatusInfo Status(StatusType type, bool forLevel, int duration, params StatModifier[] statModifiers)
    {
        StatusInfo info = Scene.Asset<StatusInfo>(type.ToString());
        info.type = type;
        // forBattle is always true; only forLevel differs between statuses.
        info.forBattle = true;
        info.forLevel = forLevel;
        info.isPermanent = duration == 0;
        info.duration = duration;
        Scene.Set(info, "statModifiers", statModifiers);
        return info;
    }

    /// <summary>
    /// Flat by default; NeedRest's damage modifier is the only one built with isMultiplier true.
    /// </summary>
    static StatModifier Mod(StatType statType, float value, bool isMultiplier = false)
    {
        StatModifier modifier = new StatModifier();
        modifier.statType = statType;
        modifier.value = value;
        modifier.isMultiplier = isMultiplier;
        return modifier;
    }
}
