/*
 * Shared row filling for stats popups. Each helper resizes a caller-owned list of UIRow through
 * Utility.NormalizeItemsPool under a given holder, then fills the rows by index in a fixed order.
 * The list is passed by ref, so the caller's field keeps the pool between refreshes. UpdateStats
 * shows seven combat stats, UpdateLevelStatuses the level statuses, and UpdateTraits battle
 * statuses followed by passive skills.
 */
using UnityEngine;
using System.Collections.Generic;
using Mathf = UnityEngine.Mathf;

public abstract class StatsPopup : UIPopup
{
    /// <summary>
    /// includeTargeting is passed on to the stat and damage getters. When it is false, every row's
    /// last Init value is 0, and the MaxHealth row passes 0 there in both cases.
    /// </summary>
    protected void UpdateStats(Character owner, ref List<UIRow> statRows, Transform statsTransform, bool includeTargeting = true)
    {
        Utility.NormalizeItemsPool(ref statRows, PrefabManager.Instance.uiRowPrefab, statsTransform, 7);

        // List order is row order, and its seven entries match the pool size above.
        List<StatType> statTypes = new List<StatType>() { StatType.MaxHealth, StatType.Damage, StatType.Accuracy, StatType.CritMultiplier, StatType.CritChance,
            StatType.Defence, StatType.Evasion };

        int i = 0;
        // CritMultiplier shows two decimals, so 1.5 reads 1.50. CritChance is clamped to 0..100
        // and truncated, so 105.7 reads 100%. Defence is shown as is. The last branch, reached by
        // Accuracy and Evasion, formats with 0.## and a percent, so 12.5 reads 12.5% and 10 reads
        // 10%.
        foreach (StatType statType in statTypes)
        {
            // Current health is rounded up and floored at 0, so -3.4 shows 0 and 12.1 shows 13
            // before the max. Damage shows a min to max range against the opposing defence,
            // truncated to int. For a player that is the active enemy's defence, or 0 with no
            // enemy; otherwise it is the active player's.
            if (statType == StatType.MaxHealth)
                statRows[i].Init(SmartLocalization.LanguageManager.Instance.GetTextValue(statType.ToString().ToUpper()),
                       Mathf.Max(0, Mathf.CeilToInt(owner.Health)) + " / " + owner.GetStat(statType, true, true, true, includeTargeting),
                       owner.GetStatBonus(statType, false, false, true, false), 0);
            else if (statType == StatType.Damage)
                statRows[i].Init(SmartLocalization.LanguageManager.Instance.GetTextValue(statType.ToString().ToUpper()),
                       owner.MinDamage((int)(owner.IsPlayer ? GameManager.Instance.ActiveEnemy == null ? 0 : GameManager.Instance.ActiveEnemy.Defence : GameManager.Instance.ActivePlayer.Defence), includeTargeting) + " - " +
                       owner.MaxDamage((int)(owner.IsPlayer ? GameManager.Instance.ActiveEnemy == null ? 0 : GameManager.Instance.ActiveEnemy.Defence : GameManager.Instance.ActivePlayer.Defence), includeTargeting),
                       owner.GetStatBonus(statType, false, false, true, false), includeTargeting ? owner.GetStatBonus(statType, false, false, false, true) : 0);
            else if (statType == StatType.Defence)
                statRows[i].Init(SmartLocalization.LanguageManager.Instance.GetTextValue(statType.ToString().ToUpper()),
                       owner.GetStat(statType, true, true, true, includeTargeting).ToString(),
                       owner.GetStatBonus(statType, false, false, true, false), includeTargeting ? owner.GetStatBonus(statType, false, false, false, true) : 0);
            else if (statType == StatType.CritMultiplier)
                statRows[i].Init(SmartLocalization.LanguageManager.Instance.GetTextValue(statType.ToString().ToUpper()),
                       owner.GetStat(statType, true, true, true, includeTargeting).ToString("0.00"),
                       owner.GetStatBonus(statType, false, false, true, false), includeTargeting ? owner.GetStatBonus(statType, false, false, false, true): 0);
            else if (statType == StatType.CritChance)
                statRows[i].Init(SmartLocalization.LanguageManager.Instance.GetTextValue(statType.ToString().ToUpper()),
                       (int)Mathf.Clamp(owner.GetStat(statType, true, true, true, includeTargeting), 0, 100) + "%",
                       owner.GetStatBonus(statType, false, false, true, false), includeTargeting ? owner.GetStatBonus(statType, false, false, false, true) : 0);
            else
                statRows[i].Init(SmartLocalization.LanguageManager.Instance.GetTextValue(statType.ToString().ToUpper()),
                       owner.GetStat(statType, true, true, true, includeTargeting).ToString("0.##") + "%",
                       owner.GetStatBonus(statType, false, false, true, false), includeTargeting ? owner.GetStatBonus(statType, false, false, false, true) : 0);
            i++;
        }
    }

    /// <summary>
    /// Shows one row per level status; with none, the holder is hidden and the pool is resized to
    /// 0.
    /// </summary>
    protected void UpdateLevelStatuses(Character owner, ref List<UIRow> statusRows, Transform statusesTransform)
    {
        List<CharacterStatus> statuses = owner.LevelStatuses;

        statusesTransform.gameObject.SetActive(statuses.Count > 0);
        Utility.NormalizeItemsPool(ref statusRows, PrefabManager.Instance.uiRowPrefab, statusesTransform, statuses.Count);

        int i = 0;
        foreach (CharacterStatus status in statuses)
        {
            statusRows[i].Init(status);
            i++;
        }
    }

    /// <summary>
    /// Battle statuses come first, then passive skills from GetPassiveSkillsInfo(true), sharing the
    /// index i so the passives follow the statuses. With none of either, the holder is hidden.
    /// </summary>
    protected void UpdateTraits(Character owner, ref List<UIRow> traitRows, Transform traitsTransform)
    {
        List<PassiveSkillInfo> traits = owner.GetPassiveSkillsInfo(true);

        traitsTransform.gameObject.SetActive(traits.Count + owner.BattleStatuses.Count > 0);
        Utility.NormalizeItemsPool(ref traitRows, PrefabManager.Instance.uiRowPrefab, traitsTransform, traits.Count + owner.BattleStatuses.Count);

        int i = 0;
        foreach (CharacterStatus status in owner.BattleStatuses)
        {
            traitRows[i].Init(status);
            i++;
        }
        foreach (PassiveSkillInfo passiveSkillInfo in traits)
        {
            traitRows[i].Init(passiveSkillInfo);
            i++;
        }
    }
}
