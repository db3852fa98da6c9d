using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Takes care of updating and controlling game UI (statuses, messages, buttons).
/// </summary>
public class GameUI : UIScreen, IAdaptiveUI
{
    [SerializeField] private PlayerStatsPopup playerStatsPopup;
    [SerializeField] private InventoryPopup inventoryPopup;
    [SerializeField] private GameMenuPopup gameMenuPopup;
    [SerializeField] private Image healthImage;
    [SerializeField] private Image hungerImage;
    [SerializeField] private Text playerLevelText;
    [SerializeField] private Text floorText;
    [SerializeField] private Text turnText;
    [SerializeField] private GameObject mineButton;
    [SerializeField] private GameObject freePoints;
    [SerializeField] private Text freePointsText;
    [SerializeField] private Image xpBarImage;
    [SerializeField] private Transform statusBarTransform;

    private List<StatusUI> uiStatuses = new List<StatusUI>();

    #region UNITY
    protected override void Update()
    {
        // Hotkeys are ignored while any popup is open, so Escape does not stack a menu over
        // another popup.
        if (UIPopup.activePopupsNum == 0)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                gameMenuPopup.Show();
            }
            else if (Input.GetKeyDown(KeyCode.Menu) || Input.GetKeyDown(KeyCode.Tab))
            {
                inventoryPopup.Show();
            }
        }
    }
    #endregion

    #region OVERRIDES
    /// <summary>
    /// Updates UI screen with info according to settings and current language.
    /// </summary>
    /// <param name="isFading">Determines if the UI object should appear with fading effect and play according SFX.</param>
    public override void Show(bool isFading = false)
    {
        base.Show(isFading);
        // Entering play stops the menu's background camera drift.
        UIManager.Instance.levelCamera.StopAutoMove();
    }

    /// <summary>
    /// Gets type of the screen.
    /// </summary>
    /// <returns>Screen type.</returns>
    public override ScreenType GetScreenType()
    {
        return ScreenType.GameLevel;
    }

    /// <summary>
    /// Updates UI texts with translations according to current language.
    /// </summary>
    public override void UpdateLanguage()
    {

    }

    /// <summary>
    /// Updates displayed data according to change of Player, Level or other objects.
    /// </summary>
    public override void UpdateData()
    {
        Player player = GameManager.Instance.ActivePlayer;

        // At max level the bar is left empty instead of dividing by the next level's requirement.
        // The stats are assumed to be floats; with integer division the fill would snap to 0 or 1.
        xpBarImage.fillAmount = player.Level < player.MaxLevel ? player.Experience / player.LevelExperience(player.Level + 1) : 0;
        healthImage.fillAmount = player.Health / player.MaxHealth;
        hungerImage.fillAmount = player.Hunger / player.MaxHunger;
        playerLevelText.text = player.Level.ToString();
        floorText.text = GameManager.Instance.CurrentLevel.Number.ToString();
        turnText.text = GameManager.Instance.TurnNumber.ToString();
        freePoints.SetActive(player.SkillPoints > 0);
        freePointsText.text = player.SkillPoints.ToString();

        // Mining needs both a utility item equipped and the Mine skill. Losing either hides the
        // button and also turns off any active mining mode.
        if (player.inventory.IsEquipped(EquipmentType.Utility) && player.HasSkill(SkillType.Mine))
        {
            mineButton.SetActive(true);
        }
        else
        {
            mineButton.SetActive(false);
            UIManager.Instance.ToggleMining(false);
        }

        playerStatsPopup.UpdateData();
        inventoryPopup.UpdateData();
        // Status icons are pooled to the exact status count; an empty list clears the bar.
        UpdateStatuses(GameManager.Instance.ActivePlayer.LevelStatuses);
    }
    #endregion

    #region UI_UPDATE
    public void SwitchToLandscape()
    {
        // The status bar is moved down further in portrait, presumably to clear the taller top
        // area. Only the anchored position changes.
        statusBarTransform.GetComponent<RectTransform>().anchoredPosition = new Vector3(160, -10);
    }

    public void SwitchToPortrait()
    {
        statusBarTransform.GetComponent<RectTransform>().anchoredPosition = new Vector3(170, -90);
    }
    #endregion

    private void UpdateStatuses(List<CharacterStatus> statuses)
    {
        Utility.NormalizeItemsPool(ref uiStatuses, PrefabManager.Instance.statusPicPrefab, statusBarTransform, statuses.Count);

        int i = 0;
        foreach(CharacterStatus status in statuses)
        {
            uiStatuses[i].Init(status);
            i++;
        }
    }
}
