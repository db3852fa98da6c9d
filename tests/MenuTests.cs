/*
 * Exercises the main menu, the game menu, settings, credits, modal dialogs, the tutorial slide and
 * the review prompt by sending player commands and keys, then checking which buttons, toggles and
 * texts the screens contain. Persistence is checked by restarting between steps and by reading the
 * save file, PlayerPrefs and Settings, so each test relies on the order of its own steps. Expected
 * texts are looked up through the language manager rather than written out, so the tests follow
 * whichever language is loaded.
 */
using System.IO;
using SmartLocalization;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// Path of the regular run's save; tests check it with File.Exists to tell whether a run was
    /// kept or deleted.
    /// </summary>
    string SaveFile { get { return Path.Combine(dataDir, "game.dat"); } }

    /// <summary>
    /// Resolves a localization key to the text the screen shows, so assertions match the loaded
    /// language.
    /// </summary>
    static string Lang(string key)
    {
        return LanguageManager.Instance.GetTextValue(key);
    }

    /// <summary>
    /// Passing true also finds components on inactive objects, so hidden popups such as the
    /// inventory can be inspected before they are ever opened.
    /// </summary>
    static T Find<T>() where T : Component
    {
        return GameStart.Canvas.GetComponentInChildren<T>(true);
    }

    /// <summary>
    /// Makes the first room connected to the player's a known corridor and clicks it.
    /// </summary>
    string MoveToANeighbour()
    {
        Player player = GameManager.Instance.ActivePlayer;
        // Replacing the first connected room with a corridor means the move lands in a room of
        // known type, whatever the level generated there; the screen after the click is returned
        // for callers to check.
        Room next = GameManager.Instance.CurrentLevel.ReplaceRoom(RoomType.Corridor, player.LocationRoom.GetConnectedRooms()[0], null, true, false, false);
        return Click(next.gameObject);
    }

    [Fact]
    public void MainMenuShowsItsButtonsAndNoContinueWithoutASave()
    {
        // With no save present, the menu offers a new game and the daily challenge but no
        // CONTINUE.
        string screen = Do("look");

        Assert.Contains("[button] PLAY", screen);
        Assert.Contains("[button] DAILY_CHALLENGE", screen);
        Assert.DoesNotContain("[button] CONTINUE", screen);
    }

    [Fact]
    public void PlayStartsANewGameOnFloorOneWithTheIntroLine()
    {
        string screen = Do("click PLAY");

        // Floor and turn both start at 1 on a new run, laid out as indented lines on the screen.
        Assert.Contains("Floor\n  1\n  Turn\n  1\n", screen);
        Assert.Contains(Lang("CONSOLE_MESSAGE_INTRO"), screen);
        Assert.Contains("[button] WAIT", screen);
        Assert.DoesNotContain("[button] PLAY", screen);
    }

    [Fact]
    public void PlayOverASaveAsksFirstNoKeepsTheSaveYesStartsAnew()
    {
        // A turn is played and the run is left through SAVE_AND_QUIT, which leaves a save behind
        // for the next PLAY to find.
        Do("click PLAY");
        Do("click WAIT");
        Do("click MENU");
        Do("click SAVE_AND_QUIT");

        // Answering NO returns to the menu with CONTINUE still offered and the file untouched;
        // answering YES starts again at turn 1 and deletes the save.
        Assert.Contains(Lang("MESSAGE_SAVE_EXISTS"), Do("click PLAY"));
        Assert.Contains("[button] CONTINUE", Do("click " + Lang("NO")));
        Assert.True(File.Exists(SaveFile));

        Do("click PLAY");
        Assert.Contains("Turn\n  1\n", Do("click " + Lang("YES")));
        Assert.False(File.Exists(SaveFile));
    }

    [Fact]
    public void SaveAndQuitThenContinueRestoresFloorTurnHealthCardsAndConsole()
    {
        Do("click PLAY");
        // Moving to floor 2, adding a card and lowering health by 5 gives the save several values
        // that differ from a fresh run, so restoring each one is visible.
        GameManager.Instance.NextLevel();
        Player player = GameManager.Instance.ActivePlayer;
        player.inventory.AddCard(Spawner.Instance.GetCardInfo("healingpotion"));
        player.Health = player.MaxHealth - 5;
        Do("click WAIT");
        // Turn and health are captured after the WAIT, so the restored run must match the state at
        // the moment of quitting.
        int turn = GameManager.Instance.TurnNumber;
        float health = player.Health;

        Do("click MENU");
        string menu = Do("click SAVE_AND_QUIT");
        Assert.Contains("[button] CONTINUE", menu);
        // SAVE_AND_QUIT belongs only to the game menu, so its absence shows the screen is back on
        // the main menu.
        Assert.DoesNotContain("[button] SAVE_AND_QUIT", menu);

        string screen = Do("click CONTINUE");
        Assert.Contains("Floor\n  2\n  Turn\n  " + turn + "\n", screen);
        // The console history is restored too: the floor-up message formatted with floor 2 and the
        // wait message must both reappear.
        Assert.Contains(string.Format(Lang("CONSOLE_MESSAGE_FLOOR_UP"), 2), screen);
        Assert.Contains(Lang("CONSOLE_MESSAGE_WAIT"), screen);
        Assert.Equal(health, GameManager.Instance.ActivePlayer.Health);
        Do("click INVENTORY");
        Assert.Contains(Lang("CARD_TITLE_HEALINGPOTION"), Do("click CARD#7"));
        // The game menu closed by leaving the screen no longer counts as open.
        Do("key Escape");
        Assert.Contains("[button] SAVE_AND_QUIT", Do("key Escape"));
    }

    [Fact]
    public void QuittingMidRunSavesAndTheNextRunContinues()
    {
        Do("click PLAY");
        Do("click WAIT");

        // Quitting without the menu still saves the run; after a restart, CONTINUE resumes at turn
        // 2, one turn past the start.
        Do("quit");
        Assert.True(PlayerLoop.QuitRequested);
        Restart();

        Assert.Contains("Turn\n  2\n", Do("click CONTINUE"));
    }

    [Fact]
    public void SettingsTogglesSetSettingsAndTheMixerAndAreRememberedAfterRestart()
    {
        Do("click OPTIONS");
        Do("click SOUND");
        Do("click MUSIC");

        // Each click flips its setting from on to off, and the mixer groups are checked as well,
        // so the toggle is seen to change the audio and not only the stored flag.
        Assert.False(Settings.SoundEnabled);
        Assert.False(Settings.MusicEnabled);
        AudioMixer mixer = Scene.Get<AudioMixer>(Find<SettingsPopup>(), "audioMixer");
        Assert.True(mixer.GetFloat("MasterVolume", out float master) && master == -80);
        Assert.True(mixer.GetFloat("MusicVolume", out float music) && music == -80);

        // After the restart, MasterVolume is already -80 before the options screen opens, so the
        // stored setting is applied to the mixer at start-up.
        Restart();
        mixer = Scene.Get<AudioMixer>(Find<SettingsPopup>(), "audioMixer");
        Assert.True(mixer.GetFloat("MasterVolume", out master) && master == -80);
        string screen = Do("click OPTIONS");
        Assert.Contains("[toggle] SOUND \"" + Lang("SETTINGS_SWITCH_SOUND") + "\": off", screen);
        Assert.Contains("[toggle] MUSIC \"" + Lang("SETTINGS_SWITCH_MUSIC") + "\": off", screen);
        // The untouched ITEMS_GLOWING toggle stays on, which shows the two clicks changed only
        // their own settings.
        Assert.Contains("[toggle] ITEMS_GLOWING \"" + Lang("SETTINGS_ITEMS_GLOWING") + "\": on", screen);
    }

    [Fact]
    public void SwitchScreenRelaysTheHiddenScreensAndPopupsAndIsRememberedAfterRestart()
    {
        // Read before any click: the inventory grid starts with 6 columns.
        Assert.Equal(6, Scene.Get<GridLayoutGroup>(Find<InventoryPopup>(), "inventoryGridLayoutGroup").constraintCount);

        Do("click OPTIONS");
        Do("click SWITCH_SCREEN");

        // Switching the screen clears IsLandscape and sets the hidden inventory grid to 4 columns
        // and the status bar to -90, although neither is open.
        Assert.False(Settings.IsLandscape);
        Assert.Equal(4, Scene.Get<GridLayoutGroup>(Find<InventoryPopup>(), "inventoryGridLayoutGroup").constraintCount);
        Assert.Equal(-90, ((RectTransform)Scene.Get<Transform>(Find<GameUI>(), "statusBarTransform")).anchoredPosition.y);
        Restart();
        // After a restart and one command, the grid still has 4 columns, so the orientation is
        // restored at start.
        Do("look");
        Assert.Equal(4, Scene.Get<GridLayoutGroup>(Find<InventoryPopup>(), "inventoryGridLayoutGroup").constraintCount);
    }

    [Fact]
    public void CreditsOpenAndGoBackByButtonAndByEscape()
    {
        string credits = Do("click CREDITS");
        Assert.Contains(Lang("CREDITS_TEXT"), credits);
        Assert.DoesNotContain("[button] PLAY", credits);

        // BACK and Escape both leave credits for the main menu, and Escape also removes the
        // credits text.
        Assert.Contains("[button] PLAY", Do("click BACK"));
        Do("click CREDITS");
        string menu = Do("key Escape");
        Assert.Contains("[button] PLAY", menu);
        Assert.DoesNotContain(Lang("CREDITS_TEXT"), menu);
    }

    [Fact]
    public void ExitOnTheMenuQuitsStoringTheTimersAndNoSave()
    {
        // EXIT on the main menu requests a quit and writes the review timer to PlayerPrefs, but
        // creates no save because no run was going.
        Do("click EXIT");

        Assert.True(PlayerLoop.QuitRequested);
        Assert.True(PlayerPrefs.HasKey("PLAYING_TIME_WITHOUT_REVIEW"));
        Assert.False(File.Exists(SaveFile));
    }

    [Fact]
    public void ModalDialogButtonsWorkOnlyAfterTheDelayAndEachRunsItsAction()
    {
        // Each pass shows a fresh four-button dialog and clicks button i, so every button's action
        // and the closing of the dialog are each checked once.
        int picked = 0;
        for (int i = 1; i <= 4; i++)
        {
            UIManager.Instance.ShowDialog(new ModalDialogDetails("Pick one", new[]
            {
                new EventButtonDetails("One", () => picked = 1), new EventButtonDetails("Two", () => picked = 2),
                new EventButtonDetails("Three", () => picked = 3), new EventButtonDetails("Four", () => picked = 4),
            }));
            // Only the first pass checks the delay: the button is disabled right after showing and
            // still after 0.3 s, and the following 0.1 s brings the total to 0.4 s, the same wait
            // later passes use.
            if (i == 1)
            {
                Assert.Contains("[button] BUTTON1 \"One\" (disabled)", Do("look"));
                PlayerLoop.Run(0.3f);
                Assert.StartsWith("BUTTON1 is disabled.", Do("click BUTTON1"));
            }
            PlayerLoop.Run(i == 1 ? 0.1f : 0.4f);

            string screen = Do("click BUTTON" + i);
            // The clicked button's action sets picked to its own number and the dialog text is
            // gone, so one click both runs the action and closes the dialog.
            Assert.Equal(i, picked);
            Assert.DoesNotContain("Pick one", screen);
        }
    }

    [Fact]
    public void ADialogThatCannotBeClosedReplacingAClosableOneLeavesTheWorldClickableOnceClosed()
    {
        // Marking the tutorial done keeps its slide from covering the start room.
        Utility.SetBoolPlayerPrefs("TUTORIAL_DONE", true);
        Do("click PLAY");
        Room start = GameManager.Instance.ActivePlayer.LocationRoom;
        Assert.True(start.PlaceItem(Prefab("chest")));
        // Opening the chest shows a closable loot dialog, which GameOver then replaces with the
        // game-over dialog that has no close.
        Assert.Contains("You found cards", Click(start.GetComponentInChildren<LootItem>().gameObject));

        GameManager.Instance.GameOver();
        Do("wait 0.5");
        // After TRY_AGAIN the player must still be able to move to a neighbouring room, which
        // fails if the replaced dialog goes on blocking clicks on the world.
        Do("click " + Lang("TRY_AGAIN"));

        Room room = GameManager.Instance.ActivePlayer.LocationRoom;
        MoveToANeighbour();
        Assert.NotSame(room, GameManager.Instance.ActivePlayer.LocationRoom);
    }

    [Fact]
    public void TutorialSlideShowsWithItsCounterAndSkipEndsItForGood()
    {
        Do("click PLAY");
        // The first move shows the roulette tutorial slide with its counter at 0 of 2.
        string screen = MoveToANeighbour();
        Assert.Contains(Lang("TUTORIAL_ROULETTE"), screen);
        Assert.Contains("0 / 2", screen);

        // A RouletteRoll event advances the counter to 1 / 2 while the slide stays open; SKIP then
        // closes it.
        TutorialManager.Instance.OnTutorialEvent(TutorialEvent.RouletteRoll);
        Assert.Contains("1 / 2", Do("look"));
        Assert.DoesNotContain(Lang("TUTORIAL_ROULETTE"), Do("click SKIP"));

        // After a restart, the first move shows no slide, so the skip is stored and not only
        // applied to the open run.
        Restart();
        Do("click PLAY");
        Assert.DoesNotContain(Lang("TUTORIAL_ROULETTE"), MoveToANeighbour());
    }

    [Fact]
    public void AnOpenTutorialSlideEndsWithItsRun()
    {
        Do("click PLAY");
        Assert.Contains(Lang("TUTORIAL_ROULETTE"), MoveToANeighbour());

        // A game over during the slide shows the death text without the slide, so the slide does
        // not outlive its run.
        GameManager.Instance.GameOver();
        string over = Do("wait 0.5");

        Assert.Contains("You died.", over);
        Assert.DoesNotContain(Lang("TUTORIAL_ROULETTE"), over);
    }

    [Fact]
    public void ReviewPromptAfterAnHourRateOpensTheStoreAndNeverAsksAgain()
    {
        // 3600 seconds of play reaches the threshold; the value is set before the restart, so the
        // prompt appears after start-up.
        PlayerPrefs.SetInt("PLAYING_TIME_WITHOUT_REVIEW", 3600);
        Restart();
        Assert.Contains(Lang("ASK_FOR_REVIEW"), Do("wait 0.5"));

        Do("click " + Lang("RATE_GAME"));
        // RATE_GAME opens a store URL, and even with the counter set back to 3600 the next start
        // asks nothing, so rating ends the prompts for good.
        Assert.StartsWith("market://details?id=", Application.lastOpenedURL);

        PlayerPrefs.SetInt("PLAYING_TIME_WITHOUT_REVIEW", 3600);
        Restart();
        Assert.DoesNotContain(Lang("ASK_FOR_REVIEW"), Do("wait 0.5"));
    }

    [Fact]
    public void ReviewPromptNotBeforeAnHourAndLaterWaitsAnotherHour()
    {
        // 3599 is one below the threshold and shows no prompt.
        PlayerPrefs.SetInt("PLAYING_TIME_WITHOUT_REVIEW", 3599);
        Restart();
        Assert.DoesNotContain(Lang("ASK_FOR_REVIEW"), Do("wait 0.5"));

        PlayerPrefs.SetInt("PLAYING_TIME_WITHOUT_REVIEW", 3600);
        Restart();
        Do("wait 0.5");
        // ASK_LATER resets the counter, which quitting writes as 0; setting 3600 again brings the
        // prompt back, unlike after rating.
        Do("click " + Lang("ASK_LATER"));
        Do("quit");
        Assert.Equal(0, PlayerPrefs.GetInt("PLAYING_TIME_WITHOUT_REVIEW"));

        PlayerPrefs.SetInt("PLAYING_TIME_WITHOUT_REVIEW", 3600);
        Restart();
        Assert.Contains(Lang("ASK_FOR_REVIEW"), Do("wait 0.5"));
    }

    [Fact]
    public void EscapeAndTabCloseTheOpenPopupBeforeTheScreenOpensAnother()
    {
        Do("click PLAY");
        // INVENTORY opens a popup with a CLOSE button.
        Assert.Contains("[button] CLOSE", Do("click INVENTORY"));

        // The first Escape only closes the popup. The game menu opens on the second, then Escape
        // toggles it closed and open again, and the last Escape closes it before the Tab checks.
        string screen = Do("key Escape");
        Assert.DoesNotContain("[button] CLOSE", screen);
        Assert.DoesNotContain("[button] SAVE_AND_QUIT", screen);
        Assert.Contains("[button] SAVE_AND_QUIT", Do("key Escape"));
        Assert.DoesNotContain("[button] SAVE_AND_QUIT", Do("key Escape"));
        Assert.Contains("[button] SAVE_AND_QUIT", Do("key Escape"));
        Do("key Escape");

        // Tab toggles the inventory popup open, then closed, then open again.
        Assert.Contains("[button] CLOSE", Do("key Tab"));
        Assert.DoesNotContain("[button] CLOSE", Do("key Tab"));
        Assert.Contains("[button] CLOSE", Do("key Tab"));
    }
}
