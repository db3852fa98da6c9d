/*
 * Runs the end-of-floor screen, which shows the player's inventory and backpack, the next floor's
 * number and capacity caption, and one bar per room probability of the next level. UpdateData
 * binds both inventory panels to the active player's inventory, sizes the inventory grid to the
 * available width and rebuilds the bar pool, which UpdateLanguage later relabels. The orientation
 * switches swap a runtime-added layout group on the content object and reshape the info table
 * grid. Proceed either confirms and recycles the inventory before advancing, or advances directly;
 * Back empties the backpack and returns to the level screen.
 */
using System.Collections.Generic;
using UnityEngine;
using SmartLocalization;
using UnityEngine.UI;

/// <summary>
/// Controls displaying and controlling the end level screen and its fields.
/// </summary>
public class EndLevelUI : UIScreen, IAdaptiveUI
{
    [SerializeField] private Text backButtonText;
    [SerializeField] private Text proceedButtonText;
    [SerializeField] private Text screenTitleText;
    [SerializeField] private Text screenDescriptionText;
    [SerializeField] private Text backpackCaptionText;
    [SerializeField] private Text floorTitleText;
    [SerializeField] private Text floorDescriptionText;
    [SerializeField] private UIInventory playerInventory;
    [SerializeField] private UIInventory backpackInventory;
    [SerializeField] private RectTransform uiRectTransform;
    [SerializeField] private RectTransform cardSelectionFrame;
    [SerializeField] private GridLayoutGroup inventoryGridLayout;
    [SerializeField] private GridLayoutGroup backpackGridLayout;
    [SerializeField] private GridLayoutGroup infoTableGridLayout;
    [SerializeField] private GameObject contentGameObject;
    [SerializeField] private Transform roomBarsHolder;

    /// <summary>
    /// Created at runtime on contentGameObject; after either Switch method runs only the matching
    /// one is alive, and before the first call both are null.
    /// </summary>
    private VerticalLayoutGroup verticalLayoutGroup;
    private HorizontalLayoutGroup horizontalLayoutGroup;
    /// <summary>
    /// Resized in UpdateData to match the next level's room probabilities; UpdateLanguage relabels
    /// whatever bars it currently holds.
    /// </summary>
    private List<RoomBarUI> roomProbabilityBars = new List<RoomBarUI>();

    #region UI_UPDATE
    public void SwitchToLandscape()
    {
        if (verticalLayoutGroup != null)
        {
            // DestroyImmediate removes the old group at once, so the AddComponent for the other
            // group below does not find a second layout group still attached until the end of the
            // frame.
            DestroyImmediate(verticalLayoutGroup);
        }

        // The grid settings are applied only when the group is newly created, so repeated calls in
        // the same orientation change nothing.
        if (horizontalLayoutGroup == null)
        {
            horizontalLayoutGroup = contentGameObject.AddComponent<HorizontalLayoutGroup>();
            horizontalLayoutGroup.spacing = 20;
            // Landscape shows the info table as one column of 600-wide cells; portrait uses two
            // columns of 500-wide cells.
            infoTableGridLayout.constraintCount = 1;
            infoTableGridLayout.cellSize = new Vector2(600, 72);
        }
    }

    public void SwitchToPortrait()
    {
        if (horizontalLayoutGroup != null)
        {
            DestroyImmediate(horizontalLayoutGroup);
        }

        if (verticalLayoutGroup == null)
        {
            verticalLayoutGroup = contentGameObject.AddComponent<VerticalLayoutGroup>();
            verticalLayoutGroup.spacing = 20;
            infoTableGridLayout.constraintCount = 2;
            infoTableGridLayout.cellSize = new Vector2(500, 72);
        }
    }
    #endregion

    #region OVERRIDES
    /// <summary>
    /// Gets type of the screen.
    /// </summary>
    /// <returns>Screen type.</returns>
    public override ScreenType GetScreenType()
    {
        return ScreenType.EndLevel;
    }

    /// <summary>
    /// Prepares end level data, sorts inventory, calculates sizes etc. of UI elements and shows the screen.
    /// </summary>
    /// <param name="isFading">Determines if the UI object should appear with fading effect and play according SFX.</param>
	public override void Show(bool isFading = false)
	{
		base.Show (isFading);
	}

    /// <summary>
    /// Updates displayed data according to change of Player, Level or other objects.
    /// </summary>
	public override void UpdateData()
	{
		// Both panels take the same player inventory as owner; only backpackInventory gets an
		// ItemsLimit below.
		playerInventory.SetOwner(GameManager.Instance.ActivePlayer.inventory);
		backpackInventory.SetOwner(GameManager.Instance.ActivePlayer.inventory);

      	// Portrait (height greater than width) keeps the full rect width minus 50; landscape also
      	// subtracts 620. For example, a 1920-wide rect in landscape gives 1920 - 620 - 50 = 1250.
      	float width = (UnityEngine.Screen.height > UnityEngine.Screen.width) ? uiRectTransform.rect.width - 50f : uiRectTransform.rect.width - 620f - 50f;

      	// The cast truncates; with a 100-wide cell and 10 spacing, 1250 / 110 = 11.36 gives 11
      	// columns.
      	int inventoryRowCapacity = (int)(width / (inventoryGridLayout.cellSize.x + inventoryGridLayout.spacing.x));
		inventoryGridLayout.constraintCount = inventoryRowCapacity;

        // The title shows CurrentLevel.Number + 1 in Roman numerals, so Number 0 is passed to
        // ToRoman as 1.
        floorTitleText.text = LanguageManager.Instance.GetTextValue ("FLOOR") + " " + UIManager.ToRoman(GameManager.Instance.CurrentLevel.Number + 1);
        int backpackMaxCapacity = GameManager.Instance.ActivePlayer.inventory.BackpackCapacity;
        backpackInventory.ItemsLimit = backpackMaxCapacity;
        playerInventory.UpdateInventory(false);
        backpackInventory.UpdateInventory(false);
        backpackCaptionText.text = backpackMaxCapacity + " " + LanguageManager.Instance.GetTextValue("CAPACITY").ToLower();

        var roomProbabilities = GameManager.Instance.NextLevelDescription.baseRoomProbabilities;
        // The pool is sized to the probability count so the loop below can index one bar per
        // entry.
        Utility.NormalizeItemsPool(ref roomProbabilityBars, PrefabManager.Instance.roomBarPrefab, roomBarsHolder, roomProbabilities.Count);

        int i = 0;

        foreach (var roomProbability in roomProbabilities)
        {
            // Bars are filled in the enumeration order of roomProbabilities, with i tracking the
            // position.
            roomProbabilityBars[i].Init(roomProbability.roomType, roomProbability.probability);
            i++;
        }
	}

    /// <summary>
    /// Updates UI texts with translations according to current language.
    /// </summary>
	public override void UpdateLanguage()
	{
        // The floor title is skipped when no next-level description exists; the other texts are
        // still set.
        if (GameManager.Instance.NextLevelDescription != null)
        {
            floorTitleText.text = LanguageManager.Instance.GetTextValue("FLOOR") + " " + UIManager.ToRoman(GameManager.Instance.CurrentLevel.Number + 1);
        }

        screenTitleText.text = LanguageManager.Instance.GetTextValue("ENDLEVEL_TITLE");
        screenDescriptionText.text = LanguageManager.Instance.GetTextValue("ENDLEVEL_DESCRIPTION");

        // The capacity caption needs an active player and is left unchanged without one.
        if (GameManager.Instance.ActivePlayer != null)
        {
            int backpackMaxCapacity = GameManager.Instance.ActivePlayer.inventory.BackpackCapacity;
            backpackCaptionText.text = backpackMaxCapacity + " " + LanguageManager.Instance.GetTextValue("CAPACITY").ToLower();    
        }
        
        backButtonText.text = LanguageManager.Instance.GetTextValue("BACK");
        proceedButtonText.text = LanguageManager.Instance.GetTextValue("PROCEED");
        playerInventory.UpdateLanguage();
        backpackInventory.UpdateLanguage();

        // The list is empty until the first UpdateData call, so nothing is relabelled before then.
        foreach (var bar in roomProbabilityBars)
        {
            bar.UpdateLanguage();
        }
    }
    #endregion

    /// <summary>
    /// Asks the player for confirmation how to deal with backpack items (return them to the loot pool / sell them).
    /// </summary>
    public void Proceed()
	{
        Player player = GameManager.Instance.ActivePlayer;

        // A dialog is shown only when InventoryItemsCount(true) is positive; otherwise the game
        // advances with no prompt.
        if (player.inventory.InventoryItemsCount(true) > 0)
        {
            UIManager.Instance.ShowDialog(
                    new ModalDialogDetails(LanguageManager.Instance.GetTextValue("MESSAGE_SELL_CARDS"),
                    new EventButtonDetails(
                        LanguageManager.Instance.GetTextValue("CONTINUE"),
                        () =>
                        {
                            // RecycleInventory runs while the console message is built, and its
                            // return value fills the message's only argument before the gold sound
                            // plays and the level advances.
                            UIManager.Instance.WriteConsole(
                                ConsoleType.Level,
                                new ConsoleMessage(
                                    "CONSOLE_MESSAGE_RECYCLE_INVENTORY",
                                    new string[]
                                    {
                                        player.inventory.RecycleInventory().ToString()
                                    },
                                    MessageType.Regular
                                ));

                            SoundManager.Play(GameManager.Instance.goldSound);
                            // The Cancel button carries no action, so cancelling leaves this
                            // screen as it is.
                            NextLevel();
                        }
                    ),
                    new EventButtonDetails(
                        LanguageManager.Instance.GetTextValue("CANCEL")
                    )
                )
            );
        }
        else
        {
            NextLevel();
        }
    }

    /// <summary>
    /// Displays next level's data.
    /// </summary>
    public void NextLevel()
    {
        // With an ad pending, only the Ad screen is set here and GameManager.NextLevel is not
        // called; otherwise the level advances and the game screen is shown.
        if (GameManager.Instance.IsShowAd)
        {
            UIManager.Instance.SetScreen(ScreenType.Ad);
        }
        else
        {
            GameManager.Instance.NextLevel();
            UIManager.Instance.SetScreen(ScreenType.GameLevel);
        }
    }

    /// <summary>
    /// Returns to the previous level.
    /// </summary>
    public void Back()
    {
        // The backpack is emptied before returning, so its contents are not kept on the level
        // screen.
        GameManager.Instance.ActivePlayer.inventory.EmptyBackpack();
        UIManager.Instance.SetScreen(ScreenType.GameLevel);
    }
}
