using UnityEngine;
using SmartLocalization;
using UnityEngine.UI;

/// <summary>
/// Manages main menu screen, its content and controls.
/// </summary>
public class MainMenuUI : UIScreen
{
    [SerializeField] private Button continueButton;
    [SerializeField] private Text continueButtonText;
    [SerializeField] private Text playButtonText;
    [SerializeField] private Text optionsButtonText;
    [SerializeField] private Text exitButtonText;
    [SerializeField] private Text dailyChallengeButtonText;
    [SerializeField] private Text fullGameText;
    [SerializeField] private LevelInfo backgroundLevelInfo;

    private LevelData backgroundLevelData;
    private int backgroundLevelSeed;

    #region OVERRIDES
    /// <summary>
	/// Gets type of the screen.
	/// </summary>
	/// <returns>Screen type.</returns>
	public override ScreenType GetScreenType()
	{
		return ScreenType.MainMenu;
	}

    /// <summary>
	/// Updates UI texts with translations according to current language.
	/// </summary> 
	public override void UpdateLanguage()
	{
		continueButtonText.text = LanguageManager.Instance.GetTextValue("CONTINUE");
		playButtonText.text = LanguageManager.Instance.GetTextValue("PLAY");
		optionsButtonText.text = LanguageManager.Instance.GetTextValue("OPTIONS");
        dailyChallengeButtonText.text = LanguageManager.Instance.GetTextValue("DAILY_CHALLENGE");
        exitButtonText.text = LanguageManager.Instance.GetTextValue("EXIT");
        Utility.SetText(fullGameText, "FULL_GAME");
	}

    /// <summary>
    /// Updates displayed data according to change of Player, Level or other objects.
    /// </summary>
    public override void UpdateData()
    {
        // Continue is only offered while a save exists.
        continueButton.gameObject.SetActive(SaveLoad.SaveExists);
    }

    /// <summary>
    /// Updates UI screen with info according to settings and current language.
    /// </summary>
    /// <param name="isFading">Determines if the UI object should appear with fading effect and play according SFX.</param>
    public override void Show(bool isFading = false)
    {
        base.Show(isFading);

        // The first show builds a random background level and keeps its state and seed. Later
        // shows reuse that state.
        if (backgroundLevelData == null)
        {
            // The upper bound is exclusive for the int overload, so int.MaxValue itself is never
            // drawn.
            backgroundLevelSeed = Random.Range(int.MinValue, int.MaxValue);
            Level level = GameManager.Instance.LoadTestLevel(backgroundLevelInfo.number, backgroundLevelSeed, backgroundLevelInfo.Description(backgroundLevelSeed), false);
            // A snapshot is taken before GetState so the stored state can rebuild this same level
            // later.
            level.CreateSnapshot();
            backgroundLevelData = (LevelData)level.GetState();
            // The camera is unlocked only to set the zoom, then locked again so player input
            // cannot move it during the auto pan.
            UIManager.Instance.levelCamera.Unlock();
            UIManager.Instance.levelCamera.SetZoom(1, false, 0.7f);
            UIManager.Instance.levelCamera.Lock();
            UIManager.Instance.levelCamera.AutoMove(backgroundLevelData.startCell, backgroundLevelData.exitCell, true);
        }
        else if (GameManager.Instance.CurrentLevel.Description != backgroundLevelInfo.Description(backgroundLevelSeed))
        {
            Level level = GameManager.Instance.LoadLevel(backgroundLevelData, backgroundLevelInfo.Description(backgroundLevelSeed));
            // The reloaded background level is fully revealed, unlike the fresh one, so it does
            // not show fog.
            level.RevealLevel(true);
            UIManager.Instance.levelCamera.Unlock();
            UIManager.Instance.levelCamera.SetZoom(1, false, 0.7f);
            UIManager.Instance.levelCamera.Lock();
            UIManager.Instance.levelCamera.AutoMove(backgroundLevelData.startCell, backgroundLevelData.exitCell, true);
        }

        GameManager.Instance.ambientSource.Stop();

        // Runs on every menu show; the GameManager flag decides whether the prompt actually
        // appears.
        TryAskForReview();
    }

    /// <summary>
    /// Hides UI screen showing requested changes and playing according sound.
    /// </summary>
    /// <param name="isFading">Determines if the UI object should appear with fading effect and play according SFX.</param>
    public override void Hide(bool isFading = false)
    {
        base.Hide(isFading);
    }
    #endregion

    #region NEW_GAME
    private void TryAskForReview()
    {
        if (GameManager.Instance.ShowAskForReview)
        {
            var modalDialog = new ModalDialogDetails
            (
                LanguageManager.Instance.GetTextValue("ASK_FOR_REVIEW"),
                new EventButtonDetails(LanguageManager.Instance.GetTextValue("RATE_GAME"), GameManager.Instance.ShowReviewPage),
                new EventButtonDetails(LanguageManager.Instance.GetTextValue("ASK_LATER"), GameManager.Instance.DelayAskForReviewAgain),
                new EventButtonDetails(LanguageManager.Instance.GetTextValue("NEVER_ASK_AGAIN"), GameManager.Instance.NeverAskForReviewAgain),
                false,
                false
            )
            ;

            UIManager.Instance.ShowDialog(modalDialog);
        }
    }
    #endregion

    #region BUTTONS
    /// <summary>
    /// Starts a new game.
    /// </summary>
    public void StartGame()
    {
        // The menu leaves the camera locked, so it must be unlocked before a game takes over.
        UIManager.Instance.levelCamera.Unlock();

        // Starting a new game while a save exists asks for confirmation first; No leaves the save
        // untouched and locks the camera again for the menu.
        if (SaveLoad.SaveExists)
        {
            UIManager.Instance.ShowDialog(
                new ModalDialogDetails(
                    LanguageManager.Instance.GetTextValue("MESSAGE_SAVE_EXISTS"),
                    new EventButtonDetails(
                        LanguageManager.Instance.GetTextValue("YES"),
                        () =>
                        {
                            GameManager.Instance.StartNewGame();
                        }
                    ),
                    new EventButtonDetails(
                        LanguageManager.Instance.GetTextValue("NO"),
                        UIManager.Instance.levelCamera.Lock
                    )
                )
            );
        }
        else
        {
            GameManager.Instance.StartNewGame();
        }
    }

    /// <summary>
    /// Continues previously saved game.
    /// </summary>
    public void ContinueGame()
    {
        UIManager.Instance.levelCamera.Unlock();
        GameManager.Instance.ContinueGame();
    }

    /// <summary>
    /// Displays credits screen.
    /// </summary>
    public void Credits()
    {
        UIManager.Instance.SetScreen(ScreenType.Credits);
    }

	/// <summary>
	/// Exits the game.
	/// </summary>
	public void ExitGame()
	{
		Application.Quit();
	}

    /// <summary>
    /// Opens daily challenge screen.
    /// </summary>
    public void DailyChallenge()
    {
        UIManager.Instance.SetScreen(ScreenType.DailyChallenge);
    }
    #endregion
}
