/*
 * Runs the daily challenge screen. UpdateData hands LoadLeaderboard to loginUI as its callback and
 * hides both leaderboard tables. LoadLeaderboard sends two PlayFab GetLeaderboard requests, one
 * for the daily statistic and one for the global one. Each reply fills and shows only its own
 * table through OnLeaderboardLoaded, so the tables may appear in either order, or one may stay
 * hidden. SwitchToLandscape and SwitchToPortrait swap the content holder between horizontal and
 * vertical layout, both with a spacing of 80.
 */
using PlayFab;
using PlayFab.ClientModels;

using UnityEngine;
using UnityEngine.UI;

public class DailyChallengeUI : UIScreen, IAdaptiveUI
{
    [Header("- References")]

    [SerializeField] private Text dailyChallengeText;
    [SerializeField] private Text descriptionText;
    [SerializeField] private Text loginText;
    [SerializeField] private Text signupText;
    [SerializeField] private Text nicknameText;
    [SerializeField] private Text passwordText;
    [SerializeField] private Text loginButtonText;
    [SerializeField] private Text signupButtonText;
    [SerializeField] private Text globalLeaderboardText;
    [SerializeField] private Text dailyLeaderboardText;
    [SerializeField] private Text nickname2Text;
    [SerializeField] private Text password2Text;
    [SerializeField] private Text password2VerifyText;
    [SerializeField] private Text backButtonText;
    [SerializeField] private Text startButtonText;

    [SerializeField] private LoginUI loginUI;
    [SerializeField] private UITable dailyLeaderboardUI;
    [SerializeField] private UITable globarlLeaderboardUI;
    [SerializeField] private GameObject contentHolder;

    public override ScreenType GetScreenType()
    {
        return ScreenType.DailyChallenge;
    }

    public override void UpdateData()
    {
        // Both tables are hidden on every refresh, so old results stay out of view until the
        // callback's requests return new ones.
        loginUI.Init(LoadLeaderboard);

        dailyLeaderboardUI.gameObject.SetActive(false);
        globarlLeaderboardUI.gameObject.SetActive(false);
    }

    public override void UpdateLanguage()
    {
        Utility.SetText(loginText, "LOGIN");
        Utility.SetText(loginButtonText, "LOGIN");

        Utility.SetText(signupText, "SIGNUP");
        Utility.SetText(signupButtonText, "SIGNUP");

        Utility.SetText(nicknameText, "NICKNAME");
        Utility.SetText(nickname2Text, "NICKNAME");
        Utility.SetText(passwordText, "PASSWORD");
        Utility.SetText(password2Text, "PASSWORD");
        Utility.SetText(password2VerifyText, "PASSWORD_VERIFY");

        Utility.SetText(globalLeaderboardText, "GLOBAL_TOP");
        Utility.SetText(dailyLeaderboardText, "DAILY_TOP");

        Utility.SetText(backButtonText, "BACK");
        Utility.SetText(startButtonText, "START");

        // These two strings are read straight from the language manager instead of going through
        // Utility.SetText.
        descriptionText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("DESCRIPTION_DAILY_CHALLENGE");
        dailyChallengeText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("DAILY_CHALLENGE");
    }

    public void SwitchToLandscape()
    {
        VerticalLayoutGroup vLayout = contentHolder.GetComponent<VerticalLayoutGroup>();
        if(vLayout != null)
        {
            // Removed at once rather than at the end of the frame, so the horizontal group added
            // below does not meet a vertical group still on the object.
            DestroyImmediate(vLayout);
        }

        HorizontalLayoutGroup hLayout = contentHolder.GetComponent<HorizontalLayoutGroup>();
        // Reusing an existing group keeps repeated calls from adding a second one; the spacing is
        // set on either path.
        if(hLayout != null)
        {
            hLayout.spacing = 80;
        }
        else
        {
            hLayout = contentHolder.AddComponent<HorizontalLayoutGroup>();
            hLayout.spacing = 80;
        }
    }

    public void SwitchToPortrait()
    {
        HorizontalLayoutGroup hLayout = contentHolder.GetComponent<HorizontalLayoutGroup>();
        if (hLayout != null)
        {
            // Uses the same immediate removal as SwitchToLandscape, here clearing the horizontal
            // group before a vertical one is reused or added.
            DestroyImmediate(hLayout);
        }

        VerticalLayoutGroup vLayout = contentHolder.GetComponent<VerticalLayoutGroup>();
        if (vLayout != null)
        {
            vLayout.spacing = 80;
        }
        else
        {
            vLayout = contentHolder.AddComponent<VerticalLayoutGroup>();
            vLayout.spacing = 80;
        }
    }

    private void LoadLeaderboard()
    {
        // The daily board is capped at 10 entries. The global request below sets no count, so
        // PlayFab's default limit applies to it.
        var leaderboardRequest = new GetLeaderboardRequest
        {
            StatisticName = "Daily challenge",
            MaxResultsCount = 10
        };

        // A failed request is only logged, so the matching table stays hidden, as UpdateData left
        // it.
        PlayFabClientAPI.GetLeaderboard(leaderboardRequest, OnDailyLeaderboardLoaded, error => { Debug.Log(error); });

        leaderboardRequest = new GetLeaderboardRequest
        {
            StatisticName = "Global leaderboard"
        };

        PlayFabClientAPI.GetLeaderboard(leaderboardRequest, OnGlobalLeaderboardLoaded, error => { Debug.Log(error); });

    }

    private void OnDailyLeaderboardLoaded(GetLeaderboardResult result)
    {
        OnLeaderboardLoaded(result, true);
    }

    private void OnGlobalLeaderboardLoaded(GetLeaderboardResult result)
    {
        OnLeaderboardLoaded(result, false);
    }

    /// <summary>
    /// isDaily picks which table takes the rows; the table is filled before it is made visible.
    /// </summary>
    private void OnLeaderboardLoaded(GetLeaderboardResult result, bool isDaily)
    {
        if(isDaily)
        {
            dailyLeaderboardUI.Init(result.Leaderboard);
            dailyLeaderboardUI.gameObject.SetActive(true);
        }
        else
        {
            globarlLeaderboardUI.Init(result.Leaderboard);
            globarlLeaderboardUI.gameObject.SetActive(true);
        }
    }

    public void Back()
    {
        UIManager.Instance.SetScreen(ScreenType.MainMenu, false);
    }
}
