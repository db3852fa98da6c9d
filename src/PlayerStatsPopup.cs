/*
 * Fills the active player's stats popup from three pooled row lists, each under its own holder.
 * UpdateData sets the localized title, then fills the combat stats through the base UpdateStats
 * with targeting left out. It then fills the level, experience, hunger, luck and capacity rows,
 * and finally the level statuses. UpdateLanguage only re-localizes the title, so row labels change
 * language on the next UpdateData.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Mathf = UnityEngine.Mathf;

public class PlayerStatsPopup : StatsPopup
{
    [SerializeField]
    private Text titleText;

    [SerializeField]
    private Transform playerStatsHolder;
    [SerializeField]
    private Transform statsHolder;
    [SerializeField]
    private Transform statusesHolder;

    private List<UIRow> playerStatRows = new List<UIRow>();
    private List<UIRow> statRows = new List<UIRow>();
    private List<UIRow> statusesRows = new List<UIRow>();


    public override void UpdateData()
    {
        titleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("TITLE_PLAYER_STATS");

        Player player = GameManager.Instance.ActivePlayer;
        // With includeTargeting false, the stats leave targeting out and each row's second bonus
        // value is 0.
        UpdateStats(player, ref statRows, statsHolder, false);
        UpdatePlayerStats(player, ref playerStatRows, playerStatsHolder);
        UpdateLevelStatuses(player, ref statusesRows, statusesHolder);
    }

    public override void UpdateLanguage()
    {
        titleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("TITLE_PLAYER_STATS");
    }

    public override void Show(bool isFading = false)
    {
        base.Show(isFading);
        TutorialManager.Instance.OnTutorialEvent(TutorialEvent.CharacterInfoOpened);
    }

    /// <summary>
    /// The owner must be a Player, since the cast result is used without a null check.
    /// </summary>
    protected void UpdatePlayerStats(Character owner, ref List<UIRow> statRows, Transform statsTransform)
    {
        Player player = owner as Player;

        // Asks for 5 rows, one for each index 0 to 4 filled below.
        Utility.NormalizeItemsPool(ref statRows, PrefabManager.Instance.uiRowPrefab, statsTransform, 5);

        statRows[0].Init(
            SmartLocalization.LanguageManager.Instance.GetTextValue("LEVEL"),
            player.Level.ToString());

        // Shows experience against the threshold of the next level: Level 3 below MaxLevel gives
        // Experience / LevelExperience(4), and at MaxLevel the right side is ∞.
        statRows[1].Init(
            SmartLocalization.LanguageManager.Instance.GetTextValue("EXPERIENCE"),
            player.Experience.ToString() + " / " + (player.Level < player.MaxLevel ? player.LevelExperience(player.Level + 1).ToString() : "∞"));

        // Hunger is rounded up, so 12.2 shows as 13.
        statRows[2].Init(
            SmartLocalization.LanguageManager.Instance.GetTextValue("HUNGER"),
            Mathf.CeilToInt(player.Hunger).ToString() + " / " + player.MaxHunger.ToString());

        statRows[3].Init(
            SmartLocalization.LanguageManager.Instance.GetTextValue("LUCK"),
            player.Luck.ToString() + "%");

        statRows[4].Init(
            SmartLocalization.LanguageManager.Instance.GetTextValue("CAPACITY"),
            player.inventory.BackpackCapacity.ToString());
    }
}
