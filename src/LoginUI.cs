/*
 * Runs the PlayFab login screen and the daily-challenge entry point. Init either logs in silently
 * with a custom id kept from an earlier session or shows the login and sign-up tabs. After a
 * successful login or sign-up, a fresh random id is linked to the account for the next start. The
 * user data is then checked: a player who has not played today's challenge gets its seed and an
 * enabled start button, while one who has played sees their leaderboard result. onLoginCallback,
 * playfabId and seed are shared by these asynchronous callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PlayFab;
using PlayFab.Json;
using PlayFab.ClientModels;
using SmartLocalization;

public class LoginUI : MonoBehaviour
{
    [SerializeField]
    private GameObject tabsHolder;
    [SerializeField]
    private GameObject contentHolder;
    [SerializeField]
    private Text messageText;
    [SerializeField]
    private InputField loginNicknameInput;
    [SerializeField]
    private InputField loginPasswordInput;
    [SerializeField]
    private InputField signupNicknameInput;
    [SerializeField]
    private InputField signupPasswordInput;
    [SerializeField]
    private InputField signupPasswordVerifyInput;
    [SerializeField]
    private Button loginButton;
    [SerializeField]
    private Button signupButton;
    [SerializeField]
    private Button startButton;
    [SerializeField]
    private Text resultText;
    private Action onLoginCallback;
    /// <summary>
    /// Seed for today's challenge, read from title data; valid only once the start button has
    /// become interactable.
    /// </summary>
    private int seed;
    /// <summary>
    /// Set only by OnLogin, so after a sign-up it stays null and OnGetPlayerResult finds no
    /// matching entry.
    /// </summary>
    private string playfabId;

    /// <summary>
    /// Must run before any submit, because every success path invokes callback.
    /// </summary>
    public void Init(Action callback)
    {
        onLoginCallback = callback;
        startButton.gameObject.SetActive(false);
        resultText.enabled = false;

        // A stored flag above zero means an earlier login succeeded; OnFailLogin clears it again.
        if (PlayerPrefs.HasKey("IS_LOGGED_IN") && PlayerPrefs.GetInt("IS_LOGGED_IN") > 0)
        {
            tabsHolder.SetActive(false);
            contentHolder.SetActive(false);
            messageText.enabled = true;
            messageText.text = LanguageManager.Instance.GetTextValue("MESSAGE_LOGGING_IN");
            // The id linked to the account at the last login stands in for the password, which is
            // not kept on the device.
            LoginWithCustomIDRequest request = new LoginWithCustomIDRequest()
            {
                CustomId = PlayerPrefs.GetString("LOGIN_ID"),
                CreateAccount = false
            };
            PlayFabClientAPI.LoginWithCustomID(request, OnLogin, OnFailLogin, null, null);
        }
        else
        {
            PreviewLogin();
            tabsHolder.SetActive(true);
            contentHolder.SetActive(true);
            messageText.enabled = false;
        }
    }

    public void OnLoginSubmit()
    {
        // Nickname must have at least 3 characters and password at least 6; otherwise a message is
        // shown and no request is sent.
        if (loginNicknameInput.text.Length < 3)
        {
            messageText.enabled = true;
            messageText.text = LanguageManager.Instance.GetTextValue("MESSAGE_NICKNAME_TOO_SHORT");
            return;
        }

        if (loginPasswordInput.text.Length < 6)
        {
            messageText.enabled = true;
            messageText.text = LanguageManager.Instance.GetTextValue("MESSAGE_PASSWORD_TOO_SHORT");
            return;
        }

        // Both buttons stay disabled until OnLogin or OnFailLogin turns them back on, which blocks
        // duplicate requests.
        loginButton.interactable = false;
        signupButton.interactable = false;

        // The nickname is stored before the request so the welcome text can read it; it is written
        // even if the login then fails.
        PlayerPrefs.SetString("LOGIN", loginNicknameInput.text);

        TryLogin(loginNicknameInput.text, loginPasswordInput.text);
    }

    public void OnSignUpSubmit()
    {
        if (signupNicknameInput.text.Length < 3)
        {
            messageText.enabled = true;
            messageText.text = LanguageManager.Instance.GetTextValue("MESSAGE_NICKNAME_TOO_SHORT");
            return;
        }

        // The match check comes before the length check, so two short, mismatched passwords report
        // the mismatch.
        if (signupPasswordInput.text != signupPasswordVerifyInput.text)
        {
            messageText.enabled = true;
            messageText.text = LanguageManager.Instance.GetTextValue("MESSAGE_PASSWORD_DOESNOT_MATCH");
            return;
        }

        if (signupPasswordInput.text.Length < 6)
        {
            messageText.enabled = true;
            messageText.text = LanguageManager.Instance.GetTextValue("MESSAGE_PASSWORD_TOO_SHORT");
            return;
        }

        loginButton.interactable = false;
        signupButton.interactable = false;

        PlayerPrefs.SetString("LOGIN", signupNicknameInput.text);

        TrySignup(signupNicknameInput.text, signupPasswordInput.text);
    }

    /// <summary>
    /// With no saved session, logs in with a fixed custom id and CreateAccount set, then runs the
    /// login callback; a failure is only logged.
    /// </summary>
    private void PreviewLogin()
    {
        LoginWithCustomIDRequest preview = new LoginWithCustomIDRequest()
        {
            CustomId = "1",
            CreateAccount = true
        };
        PlayFabClientAPI.LoginWithCustomID(preview, OnPreviewLogin, (error) => { Debug.Log(error); }, null, null);
    }

    private void OnPreviewLogin(LoginResult result)
    {
        onLoginCallback();
    }

    private void TryLogin(string login, string password)
    {
        LoginWithPlayFabRequest request = new LoginWithPlayFabRequest()
        {
            Username = login,
            Password = password,
            TitleId = PlayFabSettings.TitleId
        };
        PlayFabClientAPI.LoginWithPlayFab(request, OnLogin, OnFailLogin, null, null);
    }

    /// <summary>
    /// The callback runs before the flag and the remembered id are saved, so code it triggers sees
    /// the previous stored state.
    /// </summary>
    private void OnLogin(LoginResult result)
    {
        playfabId = result.PlayFabId;
        onLoginCallback();
        PlayerPrefs.SetInt("IS_LOGGED_IN", 1);
        RememberLogin();
        loginButton.interactable = true;
        signupButton.interactable = true;
        tabsHolder.SetActive(false);
        contentHolder.SetActive(false);
        messageText.enabled = true;
        messageText.text = string.Format(LanguageManager.Instance.GetTextValue("MESSAGE_LOGIN_WELCOME"), PlayerPrefs.GetString("LOGIN"));
        TryStartDailyChallenge();
    }

    /// <summary>
    /// Shared by login and sign-up failures, and also by the silent login in Init.
    /// </summary>
    private void OnFailLogin(PlayFabError error)
    {
        loginButton.interactable = true;
        signupButton.interactable = true;
        Debug.Log(error);
        messageText.enabled = true;
        messageText.text = error.ErrorMessage;
        // A failed login at start logs out and shows the login and sign-up pages again.
        PlayerPrefs.DeleteKey("IS_LOGGED_IN");
        tabsHolder.SetActive(true);
        contentHolder.SetActive(true);
    }

    /// <summary>
    /// Links a new random id to the account and keeps it for the login at the next start, so no
    /// password is stored on the device; one kept by an earlier version is deleted.
    /// </summary>
    private void RememberLogin()
    {
        string loginId = Guid.NewGuid().ToString();
        LinkCustomIDRequest request = new LinkCustomIDRequest()
        {
            CustomId = loginId
        };
        // LOGIN_ID is replaced only after the link succeeds; if linking fails, the previous value
        // stays.
        PlayFabClientAPI.LinkCustomID(request, (result) => { PlayerPrefs.SetString("LOGIN_ID", loginId); }, (error) => { Debug.Log(error); }, null, null);
        PlayerPrefs.DeleteKey("PASSWORD");
    }

    private void OnRegister(RegisterPlayFabUserResult result)
    {
        onLoginCallback();
        PlayerPrefs.SetInt("IS_LOGGED_IN", 1);
        RememberLogin();
        loginButton.interactable = true;
        signupButton.interactable = true;
        Debug.Log(result);
        tabsHolder.SetActive(false);
        contentHolder.SetActive(false);
        messageText.enabled = true;
        messageText.text = string.Format(LanguageManager.Instance.GetTextValue("MESSAGE_LOGIN_WELCOME"), PlayerPrefs.GetString("LOGIN"));

        TryStartDailyChallenge();
    }

    /// <summary>
    /// The start button is shown at once but stays disabled until OnTitleData has the seed.
    /// </summary>
    private void TryStartDailyChallenge()
    {
        startButton.gameObject.SetActive(true);
        startButton.interactable = false;
        GetUserDataRequest request = new GetUserDataRequest()
        {
            Keys = new List<string>() { "playedDailyChallenge" }
        };
        PlayFabClientAPI.GetUserData(request, OnUserData, OnFailGetPlayerResult, null, null);
    }

    private void OnUserData(GetUserDataResult result)
    {
        // A missing key or any value other than "true" counts as not played yet.
        if (!result.Data.ContainsKey("playedDailyChallenge") || result.Data["playedDailyChallenge"].Value != "true")
        {
            GetTitleDataRequest request = new GetTitleDataRequest()
            {
                Keys = new List<string>() { "dailySeed" }
            };
            PlayFabClientAPI.GetTitleData(request, OnTitleData, OnFailGetPlayerResult, null, null);
        }
        else
        {
            resultText.enabled = false;
            // A player who has already played gets the up to 100 leaderboard entries around them,
            // and the start button stays disabled.
            PlayFabClientAPI.GetLeaderboardAroundPlayer(new GetLeaderboardAroundPlayerRequest()
            {
                StatisticName = "Daily challenge",
                MaxResultsCount = 100
            }, OnGetPlayerResult, OnFailGetPlayerResult);
        }
    }

    /// <summary>
    /// When the player is not among the entries, the result text stays hidden.
    /// </summary>
    private void OnGetPlayerResult(GetLeaderboardAroundPlayerResult result)
    {
        foreach (var item in result.Leaderboard)
        {
            if (item.PlayFabId == playfabId)
            {
                // Positions are zero-based, so 1 is added. If the last entry is at position 99,
                // maxPosition is 100 and is shown as "100+"; a player at position 4 is shown as 5.
                int maxPosition = result.Leaderboard[result.Leaderboard.Count - 1].Position + 1;
                resultText.text = string.Format(LanguageManager.Instance.GetTextValue("YOUR_RESULT_IS"), item.StatValue, item.Position + 1, maxPosition + (maxPosition >= 100 ? "+" : string.Empty));
                resultText.enabled = true;
                break;
            }
        }
    }

    /// <summary>
    /// Used for every failed data, leaderboard or update request: it hides the result and shows the
    /// server message.
    /// </summary>
    private void OnFailGetPlayerResult(PlayFabError error)
    {
        resultText.enabled = false;
        messageText.enabled = true;
        messageText.text = error.ErrorMessage;
    }

    /// <summary>
    /// Enabling the start button here lets StartDailyChallenge run only with a seed in hand.
    /// </summary>
    private void OnTitleData(GetTitleDataResult result)
    {
        seed = int.Parse(result.Data["dailySeed"]);
        startButton.interactable = true;
    }

    /// <summary>
    /// Registers with a username only and no email, using the nickname as the display name;
    /// failures go through the login failure handler.
    /// </summary>
    private void TrySignup(string login, string password)
    {
        RegisterPlayFabUserRequest request = new RegisterPlayFabUserRequest()
        {
            Username = login,
            DisplayName = login,
            Password = password,
            TitleId = PlayFabSettings.TitleId,
            RequireBothUsernameAndEmail = false
        };
        PlayFabClientAPI.RegisterPlayFabUser(request, OnRegister, OnFailLogin, null, null);
    }

    /// <summary>
    /// The challenge is marked as played on the server first, and the game starts only once that
    /// write succeeds; on failure the error is shown and no game starts.
    /// </summary>
    public void StartDailyChallenge()
    {
        UpdateUserDataRequest request = new UpdateUserDataRequest()
        {
            Data = new Dictionary<string, string>()
            {
                { "playedDailyChallenge", "true" }
            }
        };
        PlayFabClientAPI.UpdateUserData(request, (result) =>
        {
            GameManager.Instance.StartDailyChallenge(seed);
        }, (error) => { Debug.Log(error); OnFailGetPlayerResult(error); });
    }
}
