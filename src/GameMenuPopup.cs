/*
 * Drives the in-game menu popup. Its labels are localized, and the last button reads either Quit
 * or Save and Quit depending on whether a daily challenge is running. SaveAndQuit ends the
 * session: a daily challenge submits its score and deletes the save, while a normal game is saved.
 * In both cases it then destroys the level, stops the game and returns to the main menu.
 */
using UnityEngine;
using UnityEngine.UI;
  
public class GameMenuPopup : UIPopup
{
    [SerializeField]
    private Text gameMenuLabelText;
    [SerializeField]
    private Text continueButtonText;
    [SerializeField]
    private Text settingsButtonText;
    [SerializeField]
    private Text saveAndQuitButtonText;

    public override void UpdateLanguage()
    {
        gameMenuLabelText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("LABEL_GAME_MENU");
        continueButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("CONTINUE");
        settingsButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("OPTIONS");

        // A daily challenge offers only Quit, because SaveAndQuit deletes its save rather than
        // keeping it.
        if (GameManager.Instance.IsDailyChallenge)
        {
            saveAndQuitButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("QUIT");
        }
        else
        {
            saveAndQuitButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("SAVE_AND_QUIT");
        }
    }

    /// <summary>
    /// Repeats the label choice so it follows a mode change even when the language stays the same.
    /// </summary>
    public override void UpdateData()
    {
        if (GameManager.Instance.IsDailyChallenge)
        {
            saveAndQuitButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("QUIT");
        }
        else
        {
            saveAndQuitButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("SAVE_AND_QUIT");
        }
    }

    public void SaveAndQuit()
    {
        if (GameManager.Instance.IsDailyChallenge)
        {
            // The score is read here, before StopGame runs below.
            GameManager.Instance.FinalizeDailyChallenge(GameManager.Instance.GetScore());
            SaveLoad.Delete(true);
        }
        else
        {
            GameManager.Instance.SaveGame();
        }

        // Level teardown happens only after the save or the score submission, so those still see
        // the running level.
        Destroy(GameManager.Instance.levelGenerator.levelHolder);
        GameManager.Instance.StopGame();
        UIManager.Instance.SetScreen(ScreenType.MainMenu);
    }
}
