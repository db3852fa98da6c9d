/*
 * Exercises the daily challenge screen with its PlayFab sign-up and login, the daily run with its
 * own save and score posting, and the waiting room shown when an ad is due. Other players are made
 * by calling the PlayFab client API directly. Results are checked in the accounts and statistics
 * that PlayFabBackend loads and in files under dataDir. Login state survives restarts, so tests
 * that need a second account clear IS_LOGGED_IN first. Each helper assumes the page it starts
 * from: SignUp needs the sign-up tab open, LogIn the login page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Internal;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class OnlineTests : GameTest
{
    /// <summary>
    /// Fills the sign-up page (its tab already open) and submits it.
    /// </summary>
    string SignUp(string nickname, string password = "secret1", string verify = "secret1")
    {
        // With the defaults, password and verification are equal and longer than six characters,
        // so only the nickname decides whether the sign-up passes.
        Do("type SIGNUP_NICKNAME " + nickname);
        Do("type SIGNUP_PASSWORD " + password);
        Do("type SIGNUP_PASSWORD_VERIFY " + verify);
        return Do("click SIGNUP");
    }

    /// <summary>
    /// Fills the login page (open at first) and submits it.
    /// </summary>
    string LogIn(string nickname, string password = "secret1")
    {
        Do("type LOGIN_NICKNAME " + nickname);
        Do("type LOGIN_PASSWORD " + password);
        return Do("click LOGIN");
    }

    /// <summary>
    /// Another player's account, made and scored through the SDK as the game makes its requests.
    /// </summary>
    void Register(string nickname, int dailyScore = -1, int globalScore = -1)
    {
        // Both callbacks are empty, so a failed registration goes unnoticed here and only shows up
        // in later assertions.
        PlayFabClientAPI.RegisterPlayFabUser(new RegisterPlayFabUserRequest { Username = nickname, DisplayName = nickname, Password = "secret1" }, result => { }, error => { });
        // A daily score of 0 or more also posts both statistics; the default -1 leaves the account
        // with none.
        if (dailyScore >= 0)
            Post(dailyScore, globalScore);
        PlayerLoop.Frame();
    }

    void Post(int dailyScore, int globalScore)
    {
        // These statistic names must match the keys the tests read back through Statistics.
        PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest { Statistics = new List<StatisticUpdate> {
            new StatisticUpdate { StatisticName = "Daily challenge", Value = dailyScore },
            new StatisticUpdate { StatisticName = "Global leaderboard", Value = globalScore } } }, result => { }, error => { });
    }

    static Dictionary<string, int> Statistics(string nickname)
    {
        // List.Find returns null when no account has that username, so a missing account fails the
        // test with a null reference rather than an assertion message.
        return PlayFabBackend.Load().accounts.Find(account => account.username == nickname).statistics;
    }

    static void AssertInOrder(string screen, params string[] parts)
    {
        int at = 0;
        foreach (string part in parts)
        {
            // Each search starts just past the previous match, so parts must appear in the given
            // order without overlapping: for "Daily top", "1. bob", "30", the "30" must follow "1.
            // bob", which must follow "Daily top".
            at = screen.IndexOf(part, at, StringComparison.Ordinal);
            Assert.True(at >= 0, "\"" + part + "\" missing in order from:\n" + screen);
            at += part.Length;
        }
    }

    /// <summary>
    /// Signs up on the daily challenge screen, plays the daily run and quits it from the game menu.
    /// </summary>
    int PlayDailyAndQuit(string nickname)
    {
        // Assumes no one is logged in, so the sign-up tab is still offered.
        Do("click DAILY_CHALLENGE");
        Do("click SIGNUP_TAB");
        SignUp(nickname);
        Do("click START");
        // Escape opens the game menu, and the score is read before SAVE_AND_QUIT ends the run and
        // posts it.
        Do("key Escape");
        int score = GameManager.Instance.GetScore();
        Do("click SAVE_AND_QUIT");
        return score;
    }

    [Fact]
    public void DailyScreenShowsBothLeaderboardsAfterThePreviewLogin()
    {
        // bob gets 30 daily and 70 global, so the two boards show different numbers under the same
        // name.
        Register("bob", 30, 70);

        string screen = Do("click DAILY_CHALLENGE");

        // The login tab still shows while the boards are filled, so the leaderboards do not wait
        // for the player to log in.
        Assert.Contains("[toggle] LOGIN_TAB", screen);
        AssertInOrder(screen, "Daily top", "1. bob", "30", "Global top", "1. bob", "70");
    }

    [Fact]
    public void SignUpWelcomesThePlayerAndEnablesStart()
    {
        Do("click DAILY_CHALLENGE");
        Do("click SIGNUP_TAB");

        string screen = SignUp("alice");

        // Sign-up switches to the welcome view with an enabled START and no tabs. The account
        // stores the nickname as both username and display name, and the password never reaches
        // playerprefs.txt.
        Assert.Contains("Welcome, alice!", screen);
        Assert.Contains("[button] START \"Start\"", screen);
        Assert.DoesNotContain("(disabled)", screen);
        Assert.DoesNotContain("SIGNUP_TAB", screen);
        Assert.Equal("alice", PlayFabBackend.Load().accounts.Find(account => account.displayName == "alice").username);
        Assert.DoesNotContain("secret1", File.ReadAllText(Path.Combine(dataDir, "playerprefs.txt")));
    }

    [Fact]
    public void LogInWithAKnownAccountAndAutomaticallyAtTheNextStart()
    {
        Register("alice");
        Do("click DAILY_CHALLENGE");

        string screen = LogIn("alice");

        Assert.Contains("Welcome, alice!", screen);
        Assert.Contains("[button] START \"Start\"", screen);
        Assert.DoesNotContain("(disabled)", screen);
        Assert.DoesNotContain("secret1", File.ReadAllText(Path.Combine(dataDir, "playerprefs.txt")));

        // After a restart the daily screen logs alice in by itself, showing the welcome view
        // without the login tab.
        Restart();
        screen = Do("click DAILY_CHALLENGE");

        Assert.Contains("Welcome, alice!", screen);
        Assert.Contains("[button] START \"Start\"", screen);
        Assert.DoesNotContain("(disabled)", screen);
        Assert.DoesNotContain("LOGIN_TAB", screen);
    }

    [Fact]
    public void AFailedLoginAtTheNextStartShowsTheLoginPageAgain()
    {
        Register("alice");
        Do("click DAILY_CHALLENGE");
        LogIn("alice");
        // The account logs in on another device, which takes its login id.
        PlayFabBackend backend = PlayFabBackend.Load();
        backend.accounts.Find(account => account.username == "alice").customId = "another device";
        backend.Save();
        // The automatic login at the next start then fails with the backend's message and the
        // login page returns, while a manual login with name and password still succeeds.
        Restart();

        string screen = Do("click DAILY_CHALLENGE");

        Assert.Contains("User not found", screen);
        Assert.Contains("[toggle] LOGIN_TAB", screen);
        Assert.Contains("[button] LOGIN \"Log in\"", screen);
        Assert.Contains("Welcome, alice!", LogIn("alice"));
    }

    [Fact]
    public void WrongPasswordShowsTheBackEndsErrorMessage()
    {
        Register("alice");
        Do("click DAILY_CHALLENGE");

        string screen = LogIn("alice", "wrong12");

        // The backend's own message is shown, the form stays usable, and nothing is marked as
        // logged in.
        Assert.Contains("Invalid username or password", screen);
        Assert.Contains("[button] LOGIN \"Log in\"", screen);
        Assert.DoesNotContain("(disabled)", screen);
        Assert.DoesNotContain("[button] START", screen);
        Assert.False(PlayerPrefs.HasKey("IS_LOGGED_IN"));
    }

    [Fact]
    public void EachSignUpMistakeShowsItsMessageAndMakesNoAccount()
    {
        Do("click DAILY_CHALLENGE");
        Do("click SIGNUP_TAB");

        // "al" is two characters, one short of the nickname minimum, and "short" is five, one
        // short of the password minimum; each mistake leaves the SIGNUP button and puts no account
        // in playfab.json.
        Assert.Contains("The nickname must have at least 3 characters.", SignUp("al"));
        Assert.Contains("The passwords do not match.", SignUp("alice", "secret1", "secret2"));
        Assert.Contains("The password must have at least 6 characters.", SignUp("alice", "short", "short"));

        Assert.Contains("[button] SIGNUP \"Sign up\"", Do("look"));
        Assert.DoesNotContain("alice", File.ReadAllText(Path.Combine(dataDir, "playfab.json")));
    }

    [Fact]
    public void DailyRunKeepsItsOwnSaveAndPostsItsScoreWhenQuit()
    {
        Do("click DAILY_CHALLENGE");
        Do("click SIGNUP_TAB");
        SignUp("alice");

        Assert.Contains("[button] WAIT", Do("click START"));
        Assert.Contains("[button] SAVE_AND_QUIT \"Quit\"", Do("key Escape"));
        // SaveGame is called directly so the daily save can be seen to go to daily.dat and not to
        // game.dat.
        GameManager.Instance.SaveGame();
        Assert.True(File.Exists(Path.Combine(dataDir, "daily.dat")));
        Assert.False(File.Exists(Path.Combine(dataDir, "game.dat")));
        int score = GameManager.Instance.GetScore();

        // SAVE_AND_QUIT on a daily run returns to the main menu, deletes daily.dat and posts the
        // score to both statistics.
        Assert.Contains("[button] DAILY_CHALLENGE", Do("click SAVE_AND_QUIT"));

        Assert.False(File.Exists(Path.Combine(dataDir, "daily.dat")));
        Assert.Equal(score, Statistics("alice")["Daily challenge"]);
        Assert.Equal(score, Statistics("alice")["Global leaderboard"]);
    }

    [Fact]
    public void DailyScoreIsNotPostedWhenTheDayOfMonthChanged()
    {
        Do("click DAILY_CHALLENGE");
        Do("click SIGNUP_TAB");
        SignUp("alice");
        Do("click START");
        // Day % 28 + 1 always differs from today's day and stays between 1 and 28: the 5th gives
        // 6, the 28th gives 1, the 31st gives 4.
        Scene.Set(GameManager.Instance, "dailyChallengeStartDate", DateTime.Today.Day % 28 + 1);

        Do("key Escape");
        Do("click SAVE_AND_QUIT");

        // With the start day no longer today, nothing is posted, not even the global statistic.
        Assert.Empty(Statistics("alice"));
    }

    [Fact]
    public void DailyGameOverPostsTheScoreAndOffersNoTryAgain()
    {
        Do("click DAILY_CHALLENGE");
        Do("click SIGNUP_TAB");
        SignUp("alice");
        Do("click START");
        int score = GameManager.Instance.GetScore();

        // Setting health to 0 ends the run within the 5 seconds waited, and the game-over dialog
        // shows the score with only a Quit button.
        GameManager.Instance.ActivePlayer.Health = 0;
        string screen = Do("wait 5");

        Assert.Contains("You died. | Score: " + score, screen);
        Assert.Contains("[button] BUTTON1 \"Quit\"", screen);
        Assert.DoesNotContain("Try again", screen);
        // Like quitting, the game over posts the daily statistic and removes daily.dat.
        Assert.Equal(score, Statistics("alice")["Daily challenge"]);
        Assert.False(File.Exists(Path.Combine(dataDir, "daily.dat")));
    }

    [Fact]
    public void AfterPlayingTheScreenShowsTheResultAndPlaceInsteadOfStart()
    {
        Register("bob", 60, 60);
        Do("click DAILY_CHALLENGE");
        Do("click SIGNUP_TAB");
        SignUp("alice");
        // Marking playedDailyChallenge and posting 42 as alice makes the screen treat her as
        // having played; BACK and reopening reload the screen.
        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest { Data = new Dictionary<string, string> { { "playedDailyChallenge", "true" } } }, result => { }, error => { });
        Post(42, 42);
        Do("click BACK");

        string screen = Do("click DAILY_CHALLENGE");

        // bob's 60 beats 42, so alice is second of two players and START stays disabled.
        Assert.Contains("Your result: 42. Place 2 of 2.", screen);
        Assert.Contains("[button] START \"Start\" (disabled)", screen);
    }

    [Fact]
    public void TwoAccountsMadeInTheRunAppearInTheLeaderboardRows()
    {
        int aliceScore = PlayDailyAndQuit("alice");
        // Clearing IS_LOGGED_IN stops the next start from logging alice in again, so bob can sign
        // up on the same device.
        PlayerPrefs.SetInt("IS_LOGGED_IN", 0);
        Restart();
        int bobScore = PlayDailyAndQuit("bob");

        string screen = Do("click DAILY_CHALLENGE");

        // Ties put alice first because the comparison uses >=; high and low are the expected
        // scores for rows 1 and 2 on both boards.
        string first = aliceScore >= bobScore ? "alice" : "bob", second = first == "alice" ? "bob" : "alice";
        int high = Math.Max(aliceScore, bobScore), low = Math.Min(aliceScore, bobScore);
        AssertInOrder(screen, "Daily top", "1. " + first, high.ToString(), "2. " + second, low.ToString(),
            "Global top", "1. " + first, high.ToString(), "2. " + second, low.ToString());
    }

    /// <summary>
    /// Starts a game with more play time without ads than an ad allows (as kept from an earlier
    /// run), takes a next-floor door in the next room and proceeds.
    /// </summary>
    string EnterWaitingRoom()
    {
        // Set before the restart so the new run reads it at start-up.
        PlayerPrefs.SetInt("PLAYING_TIME_WITHOUT_ADS", 3000);
        Restart();
        Do("click PLAY");
        // The first floor must be cleared before PROCEED leads to the waiting room.
        Assert.Contains("Floor cleared", EndOfFloor());
        return Do("click PROCEED");
    }

    [Fact]
    public void DueAdShowsTheWaitingRoomWhoseProceedUnlocksAtZero()
    {
        string screen = EnterWaitingRoom();

        Assert.Contains("Waiting room", screen);
        // The countdown starts at 2:28, and PROCEED stays disabled until it reaches zero.
        Assert.Contains("2:28", screen);
        Assert.Contains("[button] PROCEED \"Proceed\" (disabled)", screen);

        // Waiting 150 seconds passes the 148 seconds shown, so the timer reads 0:00 and PROCEED
        // becomes enabled.
        screen = Do("wait 150");
        Assert.Contains("0:00", screen);
        Assert.DoesNotContain("(disabled)", screen);

        AssertInOrder(Do("click PROCEED"), "Floor", "2");
        // Proceeding reaches floor 2 and clears IsShowAd.
        Assert.False(GameManager.Instance.IsShowAd);
    }

    [Fact]
    public void WatchingAVideoGoesToTheNextFloorOnceNoAdIsDue()
    {
        EnterWaitingRoom();

        // The first video keeps the player in the waiting room with the timer down to 1:27; the
        // second moves on to floor 2.
        string screen = Do("click WATCH_VIDEO");
        Assert.Contains("Waiting room", screen);
        Assert.Contains("1:27", screen);

        AssertInOrder(Do("click WATCH_VIDEO"), "Floor", "2");
    }

    [Fact]
    public void RemoveAdsIsUnpaidAndOnlyACompletedPurchaseGivesTheFullVersion()
    {
        EnterWaitingRoom();

        // Clicking REMOVE_ADS alone changes nothing: the player stays in the waiting room without
        // the full version and with an ad still due.
        Assert.Contains("Waiting room", Do("click REMOVE_ADS"));
        Assert.False(GameManager.Instance.IsFullVersion);
        Assert.True(GameManager.Instance.IsShowAd);

        // Only the completed purchase of "full_game" turns on the full version and clears the ad.
        IAPButton.IAPButtonStoreManager.Instance.CompletePurchaseForTest("full_game");

        Assert.True(GameManager.Instance.IsFullVersion);
        Assert.False(GameManager.Instance.IsShowAd);

        // Both still hold after a restart, so the purchase is stored; RemainingWaitingTime reads
        // 150, yet no ad is shown.
        Restart();
        Assert.Equal(150, GameManager.Instance.RemainingWaitingTime);
        Assert.False(GameManager.Instance.IsShowAd);
    }
}
