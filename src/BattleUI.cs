using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

/// <summary>
/// The battle screen: the health of both sides, a button for each active skill of the player and
/// the player's battle items. Buttons and items answer only while the battle gives the controls.
/// </summary>
public class BattleUI : UIScreen
{
    [SerializeField] private Text playerText;
    [SerializeField] private Text enemyText;
    [SerializeField] private Button[] skillButtons;
    [SerializeField] private Text[] skillButtonTexts;
    [SerializeField] private UIInventory battleInventory;

    private bool controlsActive;

    public override ScreenType GetScreenType()
    {
        return ScreenType.Battle;
    }

    public override void UpdateLanguage()
    {
        if (gameObject.activeSelf)
            UpdateData();
    }

    public override void UpdateData()
    {
        Player player = GameManager.Instance.ActivePlayer;
        Enemy enemy = GameManager.Instance.ActiveEnemy;

        playerText.text = HealthText(player);
        enemyText.text = enemy == null ? string.Empty : HealthText(enemy);

        // Buttons beyond the player's active skills are hidden; a skill on cooldown shows the turns
        // left and cannot be clicked.
        List<ActiveSkill> skills = player.GetActiveSkills();
        for (int i = 0; i < skillButtons.Length; i++)
        {
            skillButtons[i].gameObject.SetActive(i < skills.Count);
            if (i >= skills.Count)
                continue;

            SkillType type = skills[i].SkillType;
            skillButtons[i].name = type.ToString();
            skillButtonTexts[i].text = LanguageManager.Instance.GetTextValue(skills[i].info.NameLanguageKey) +
                (skills[i].CurrentCoolDown > 0 ? " (" + skills[i].CurrentCoolDown + ")" : string.Empty);
            skillButtons[i].interactable = controlsActive && skills[i].CurrentCoolDown <= 0;
            skillButtons[i].onClick.RemoveAllListeners();
            skillButtons[i].onClick.AddListener(() => GameManager.Instance.TryPerformAction(type));
        }

        battleInventory.SetOwner(player.inventory);
        battleInventory.UpdateInventory();
        battleInventory.Interactable = controlsActive && !GameManager.Instance.IsItemUsedInBattle;
    }

    public void ToggleControls(bool active)
    {
        controlsActive = active;
        if (gameObject.activeSelf)
            UpdateData();
    }

    private string HealthText(Character character)
    {
        return LanguageManager.Instance.GetTextValue(character.NameLanguageKey) + ": " + Mathf.Max(0, Mathf.CeilToInt(character.Health)) + " / " + character.MaxHealth;
    }
}
