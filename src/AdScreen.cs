/*
 * Drives the waiting-room screen the player sees before continuing. Every frame it redraws the
 * countdown. It enables the proceed button only when no waiting time is left, and the video button
 * only when an ad is ready. The other two buttons start a purchase of the "full_game" product or
 * go back to the end-level screen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;

public class AdScreen : UIScreen
{
    [Header("- References")]

    [SerializeField] private Text titleText;
    [SerializeField] private Text descriptionText;
    [SerializeField] private Text timerText;

    [SerializeField] private Text backButtonText;
    [SerializeField] private Text proceedButtonText;
    [SerializeField] private Text watchVideoButtonText;
    [SerializeField] private Text removeAdsButtonText;

    [SerializeField] private Button proceedButton;
    [SerializeField] private Button adsButton;

    public override ScreenType GetScreenType()
    {
        return ScreenType.Ad;
    }

    public override void UpdateData()
    {
        float remainingWaitingTime = GameManager.Instance.RemainingWaitingTime;

        // Formats seconds as minutes:seconds. For example, 125.7 gives 2 and 5, shown as "2:05".
        timerText.text = (int)(GameManager.Instance.RemainingWaitingTime / 60) + ":" + ((int)(remainingWaitingTime % 60)).ToString("00.");

        // The comparison is exact, so proceed unlocks only once the remaining time is exactly
        // zero.
        proceedButton.interactable = remainingWaitingTime == 0;

        adsButton.interactable = Advertisement.IsReady();

    }

    public void Purchase()
    {
        IAPButton.IAPButtonStoreManager.Instance.InitiatePurchase("full_game");
    }

    public void Back()
    {
        UIManager.Instance.SetScreen(ScreenType.EndLevel, false);
    }

    public override void UpdateLanguage()
    {
        Utility.SetText(titleText, "TITLE_WAITING_ROOM");
        Utility.SetText(descriptionText, "DESCRIPTION_WAITING_ROOM");

        Utility.SetText(backButtonText, "BACK");
        Utility.SetText(proceedButtonText, "PROCEED");
        Utility.SetText(watchVideoButtonText, "WATCH_VIDEO");
        Utility.SetText(removeAdsButtonText, "REMOVE_ADS");
    }

    /// <summary>
    /// Refreshes the timer and both buttons each frame, before the base screen update runs.
    /// </summary>
    protected override void Update()
    {
        UpdateData();

        base.Update();
    }
}
