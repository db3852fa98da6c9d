using UnityEngine;
using SmartLocalization;

/// <summary>
/// A skill used in battle. Execute rolls the success chance of the skill's level and starts the
/// cooldown; Attack, Punch, Switch and Retreat are carried out here, other types (Roar) by their
/// subclass.
/// </summary>
public class ActiveSkill
{
    public ActiveSkillInfo info;
    public int skillLevel;

    public ActiveSkill(ActiveSkillInfo skillInfo, int level)
    {
        info = skillInfo;
        skillLevel = level;
    }

    public SkillType SkillType { get { return info.type; } }

    public int CoolDown { get { return info.skillLevels[skillLevel - 1].coolDown; } }

    /// <summary>
    /// Turns left before the skill can be used again; it counts down at the start of each of the
    /// owner's battle turns.
    /// </summary>
    public int CurrentCoolDown { get; set; }

    public virtual bool Execute(Character executor, Character target)
    {
        CurrentCoolDown = CoolDown;

        // The level's chance is scaled by the executor's accuracy (with the body part aimed at)
        // and by the target's chance not to evade, for skills affected by them.
        float chance = info.skillLevels[skillLevel - 1].successChance;
        if (info.isAffectedByWeaponAccuracy)
            chance *= executor.GetStat(StatType.Accuracy, true, true, true, true) / 100f;
        if (info.isAffectedByEvasion)
            chance *= (100f - target.Evasion) / 100f;
        bool success = Random.Range(0f, 100f) < chance;
        int damage = 0;
        bool isCrit = false;

        switch (SkillType)
        {
            case SkillType.Attack:
                executor.characterVisuals.ShowAttack(executor.IsPlayer ? ((Player)executor).Target : TargetType.Body);
                if (!success)
                {
                    target.characterVisuals.ShowMiss(info.PerformTime);
                    break;
                }

                damage = Random.Range(executor.MinDamage((int)target.Defence), executor.MaxDamage((int)target.Defence) + 1);
                isCrit = Random.Range(0f, 100f) < executor.GetStat(StatType.CritChance, true, true, true, true);
                if (isCrit)
                    damage = (int)(damage * executor.GetStat(StatType.CritMultiplier, true, true, true, true));
                target.TakeDamage(damage, info.PerformTime);

                // Weapons wear with every hit given, armor with every hit taken.
                if (executor.IsPlayer)
                    ((Player)executor).DamageEquipment(EquipmentType.Weapon);
                if (target.IsPlayer)
                    ((Player)target).DamageEquipment(EquipmentType.Armor);

                // The Bleed skill's level chance makes a hit cause bleeding.
                LearnedSkill bleed = executor.GetSkill(SkillType.Bleed);
                if (bleed != null && Random.Range(0f, 100f) < Spawner.Instance.GetSkillInfo(SkillType.Bleed).skillLevels[bleed.level - 1].successChance)
                    GameManager.Instance.DelayFunction(() => target.AddStatus(StatusType.Bleeding), info.PerformTime);
                break;
            case SkillType.Punch:
                executor.characterVisuals.ShowPunch();
                if (success)
                    GameManager.Instance.DelayFunction(() => target.AddStatus(StatusType.Stunned), info.PerformTime);
                break;
            case SkillType.Switch:
                if (success)
                {
                    executor.characterVisuals.ShowSwitch(info.PerformTime);
                    target.characterVisuals.ShowSwitch(info.PerformTime);
                    GameManager.Instance.DelayFunction(executor.LocationRoom.SwitchCharacters, info.PerformTime);
                }
                break;
            case SkillType.Retreat:
                if (success)
                {
                    Room retreatRoom = RetreatRoom(executor);
                    executor.characterVisuals.ShowRetreat();
                    GameManager.Instance.DelayFunction(() => executor.TryMove(retreatRoom), info.PerformTime);
                }
                break;
            default:
                return success;
        }

        GameManager.Instance.DelayFunction(() =>
        {
            if (!success && SkillType != SkillType.Attack)
                target.characterVisuals.ShowMessage(LanguageManager.Instance.GetTextValue("FAIL"));
            SoundManager.PlayOneShot(executor.audioSource, !success ? info.failSound : isCrit ? ((AttackSkillInfo)info).critSound : info.successSound);
            UIManager.Instance.WriteConsole(ConsoleType.Battle, new ConsoleMessage(
                success ? info.SkillSuccessLanguageKey : info.SkillFailLanguageKey,
                new string[]
                {
                    LanguageManager.Instance.GetTextValue(executor.NameLanguageKey),
                    LanguageManager.Instance.GetTextValue(target.NameLanguageKey),
                    damage.ToString()
                },
                success == executor.IsPlayer ? MessageType.Good : MessageType.Bad));
        }, info.PerformTime);

        return success;
    }

    public virtual bool TryExecute(Character executor, Character target, out string errorMessage)
    {
        if (CurrentCoolDown > 0)
        {
            errorMessage = LanguageManager.Instance.GetTextValue("SKILL_CAPTION_COOLDOWN");
            return false;
        }

        if (SkillType == SkillType.Retreat)
        {
            Room retreatRoom = RetreatRoom(executor);
            if (retreatRoom == null || retreatRoom.HasCharacter || !executor.LocationRoom.IsConnected(retreatRoom))
            {
                errorMessage = LanguageManager.Instance.GetTextValue("SKILL_CAPTION_NO_ROOM_TO_RETREAT");
                return false;
            }
        }

        errorMessage = string.Empty;
        return true;
    }

    /// <summary>
    /// The player retreats to the room it came from, other characters to the room behind them.
    /// </summary>
    private Room RetreatRoom(Character executor)
    {
        if (executor.IsPlayer)
            return executor.PreviousRoom;

        return GameManager.Instance.CurrentLevel.GetRoom(executor.LocationRoom.location + executor.RoomOrientation.DirectionToCell());
    }
}
