/*
 * Runs one game session in a Unity scene: starting, continuing, saving and ending a run, moving
 * between floors, and the player actions that happen outside battle. Floors are generated from
 * levelsInfo with the run's seed, and their saved states are kept in gameData.levelsData so that a
 * floor you return to is rebuilt rather than regenerated. Before each save, CreateSnapshot gathers
 * the state of the player, the battle, the level and the UI into gameData, and SetState applies a
 * loaded GameData the other way. Update and the application callbacks track playing time, which
 * decides when ads and review prompts appear, and these timers are kept in PlayerPrefs between
 * sessions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using SmartLocalization;
using System;

#pragma warning disable 0618

public class GameManager : MonoBehaviour, ISerializable
{
    public LevelGenerator levelGenerator;

    [SerializeField] private BattleManager battleManager;
    [SerializeField] private SkillsPopup skillsPopup;
    [SerializeField] private FloatLevelProperties inflationLevel;
    public Roulette roulette;

    /// <summary>
    /// Set through ForceRevealRoom. While it is true, OnApplicationQuit completes the reveal of the
    /// selected room before the game is saved.
    /// </summary>
    bool forceRevealRoom;

    /// <summary>
    /// Holds three sprites for small, medium and large gold amounts. GetGoldSprite picks one by
    /// thresholds.
    /// </summary>
    [SerializeField] Sprite[] goldSprites;

    [SerializeField] SoundEntity ambientSound;
    public SoundEntity holyPowerSound;
    [SerializeField] SoundEntity gameOverSound;
    [SerializeField] SoundEntity victorySound;
    public SoundEntity goldSound;
    public SoundEntity learnSkillSound;

    public Material colorfulMaterial;
    public Material grayscaleMaterial;

    /// <summary>
    /// Holds everything that gets saved: the seed, the states of generated levels, and the
    /// snapshots written by CreateSnapshot. SetState replaces the whole object.
    /// </summary>
    protected GameData gameData = new GameData();

    Player player;

    /// <summary>
    /// Ad waiting time is playing time divided by this ratio. For example, 20 minutes of play earns
    /// 60 seconds of ad wait.
    /// </summary>
    const float WAITING_TIME_TO_PLAYTIME_RATIO = 20;
    const float AD_TIME_REDUCE = 60f;
    const float MIN_WAITING_TIME_FOR_AD = 60;
    const float MAX_WAITING_TIME_FOR_AD = 150;
    const int MIN_MINUTES_PLAYED_BEFORE_ASKING_REVIEW = 60;
    /// <summary>
    /// Counts seconds spent on the ad screen while no ad is showing. It is subtracted from the
    /// earned waiting time in RemainingWaitingTime.
    /// </summary>
    float waitingTime = 0;
    /// <summary>
    /// Counts seconds of play away from the ad screen. Update caps it at 3000, so
    /// RemainingWaitingTime never goes above 3000 / 20 = 150.
    /// </summary>
    float playingTimeWithoutAds = 0;
    float playingTimeWithoutReview = 0;

    public bool ForceRevealRoom
    {
        set
        {
            this.forceRevealRoom = value;
        }
    }

    public Player ActivePlayer { get { return player; } }
    public Enemy ActiveEnemy { get { return battleManager.enemy; } }

    /// <summary>
    /// Subscribers are called once per MakeTurn. DestroyCurrentLevel clears every subscriber when a
    /// level is torn down.
    /// </summary>
    public System.Action onLevelTurnWasMade;

    public bool IsFullVersion { get { return Utility.GetBoolPlayerPrefs("FULL_VERSION", false); } set { Utility.SetBoolPlayerPrefs("FULL_VERSION", value); } }
    /// <summary>
    /// Defaults to true, so a new install can be asked for a review. NeverAskForReviewAgain turns
    /// it off for good.
    /// </summary>
    bool IsAskingForReview { get { return Utility.GetBoolPlayerPrefs("ASK_FOR_REVIEW", true); } set { Utility.SetBoolPlayerPrefs("ASK_FOR_REVIEW", value); } }

    public bool ShowAskForReview
    {
        get
        {
            // Review playing time is converted to whole minutes by integer division, so 3599
            // seconds counts as 59 minutes and the prompt waits until 3600 seconds. The device
            // must also have some network reachability.
            return Application.internetReachability != NetworkReachability.NotReachable && IsAskingForReview && (int)(playingTimeWithoutReview / 60) >= MIN_MINUTES_PLAYED_BEFORE_ASKING_REVIEW;
        }
    }

    /// <summary>
    /// Opens the store review page and never asks for a review again.
    /// </summary>
    public void ShowReviewPage()
    {
        // The flag and the counter are reset before the store page opens, so the prompt is not
        // shown again even if the page fails to open.
        NeverAskForReviewAgain();
        Application.OpenURL("market://details?id=com.Undervault");
    }

    public void NeverAskForReviewAgain()
    {
        IsAskingForReview = false;
        playingTimeWithoutReview = 0;
    }

    public void DelayAskForReviewAgain()
    {
        playingTimeWithoutReview = 0;
    }

    /// <summary>
    /// Earned waiting time minus time already waited, clamped at zero. For example, 2400 s of play
    /// gives 120 s; after 50 s of waiting, 70 s remain.
    /// </summary>
    public float RemainingWaitingTime { get { return Mathf.Max(0, playingTimeWithoutAds / WAITING_TIME_TO_PLAYTIME_RATIO - waitingTime); } }

    /// <summary>
    /// The comparison is strict, so exactly 60 remaining seconds does not trigger an ad. A full
    /// version never shows ads.
    /// </summary>
    public bool IsShowAd { get { return RemainingWaitingTime > MIN_WAITING_TIME_FOR_AD && !IsFullVersion; } }

    public void ResetWaitingTime()
    {
        waitingTime = 0;
        playingTimeWithoutAds = 0;
    }

    public void OnAdPlayed()
    {
        // Each watched ad takes away 60 * 20 = 1200 seconds of playing time, which is 60 seconds
        // of waiting time. From the 3000 cap, this drops the remaining time to 90 after one ad
        // (still above 60, so another is needed) and to 30 after a second ad.
        playingTimeWithoutAds = Mathf.Max(0, playingTimeWithoutAds - AD_TIME_REDUCE * 20);

        // When no further ad is needed, play continues on the next floor. Otherwise the caller
        // stays on the ad flow.
        if (!IsShowAd)
        {
            NextLevel();
            UIManager.Instance.SetScreen(ScreenType.GameLevel);
        }
    }

    private void Awake()
    {
        // A value of -1 lets the platform choose its default frame rate.
        Application.targetFrameRate = -1;
        // Timers are saved as whole seconds by OnApplicationQuit, so any fraction of a second from
        // the last session is lost.
        playingTimeWithoutAds = Utility.GetIntPlayerPrefs("PLAYING_TIME_WITHOUT_ADS");
        playingTimeWithoutReview = Utility.GetIntPlayerPrefs("PLAYING_TIME_WITHOUT_REVIEW");
    }

    public AudioSource sfxSource;
    public AudioSource musicSource;
    public AudioSource ambientSource;
    public AudioSource uiSource;

    private void Update()
    {
        if (isPlaying)
        {
            // Playing time only grows off the ad screen. On the ad screen, waiting time grows only
            // while the Advertisement API reports that no ad is showing, so watching the ad itself
            // does not count as waiting.
            if (UIManager.Instance.CurrentScreen != ScreenType.Ad)
            {
                playingTimeWithoutAds = Mathf.Min(playingTimeWithoutAds + Time.deltaTime, 3000);
                if (IsAskingForReview)
                    playingTimeWithoutReview += Time.deltaTime;
            }
            else if (!UnityEngine.Advertisements.Advertisement.isShowing)
            {
                waitingTime += Time.deltaTime;
            }
        }
    }

    [SerializeField]
    protected SoundEntity backgroundMusic;
    [HideInInspector]
    [SerializeField]
    private List<LevelInfo> levelsInfo = new List<LevelInfo>();
    [SerializeField]
    private LevelInfo testLevelInfo;

    public void CalculateLevelsStats()
    {
        foreach (LevelInfo level in levelsInfo)
        {
            level.CalculateStats();
        }
    }

    public LevelDescription NextLevelDescription
    {
        get
        {
            // Returns null when no level is loaded or the player is on the last floor. This also
            // keeps the index below from going past the end of the list.
            if (CurrentLevel == null || CurrentLevel.Number == MaxLevel)
            {
                return null;
            }
            else
            {
                // Floors are numbered from 1 but the list starts at 0, so index
                // CurrentLevel.Number is the next floor. For example, on floor 2 this reads index
                // 2, which is floor 3.
                return levelsInfo[CurrentLevel.Number].Description(gameData.seed);
            }
        }
    }

    public int Seed { get { return gameData.seed; } }

    private bool isPlaying = false;
    private Level currentLevel;
    public Level CurrentLevel { get { return currentLevel; } }

    public int MaxLevel
    {
        get
        {
            return levelsInfo.Count;
        }
    }

    public int TurnNumber { get; private set; }

    public GameObject levelScene;

    private static GameManager instance;

    public static GameManager Instance
    {
        get
        {
            if (instance == null)
            {
                // Looked up in the scene the first time it is needed, then cached until the object
                // is destroyed.
                instance = FindObjectOfType<GameManager>();
            }

            return instance;
        }
    }

    bool isDailyChallenge = false;

    Room selectedRoom;

    int dailyChallengeStartDate = 0;

    public void SelectRoom(Room room)
    {
        // Room selection is ignored during a battle. Outside a battle, the selected room is
        // remembered for UnlockSelectedRoom, which runs after the roulette.
        if (IsInBattle)
            return;

        this.selectedRoom = room;

        UIManager.Instance.SetScreen(ScreenType.Roulette);
    }

    public Sprite GetGoldSprite(int goldAmount)
    {
        // Amounts 0 to 8 use the first sprite, 9 to 29 the second, and 30 or more the third. A
        // negative amount falls into the first case.
        if (goldAmount < 9)
        {
            return goldSprites[0];
        }
        else if (goldAmount < 30)
        {
            return goldSprites[1];
        }
        else
        {
            return goldSprites[2];
        }
    }

    public bool IsInBattle
    {
        get
        {
            return battleManager.IsBattleActive;
        }
    }

    public void StartBattle(Character enemy)
    {
        battleManager.StartBattle(ActivePlayer, enemy);
    }

    public bool IsItemUsedInBattle
    {
        get
        {
            return battleManager.isItemUsed;
        }
    }

    public bool IsDailyChallenge { get { return this.isDailyChallenge; } }

    public float CurrentInflation(int levelNum)
    {
        return inflationLevel.GetProperty(levelNum);
    }

    public void OnUseItemInBattle()
    {
        // Player controls are locked for 1.2 seconds after an item is used, then turned back on
        // through a delayed call.
        battleManager.isItemUsed = true;
        battleManager.ToggleControls(false);

        DelayFunction(() =>
        {
            battleManager.ToggleControls(true);
        }, 1.2f);
    }

    public void StartDailyChallenge(int seed)
    {
        // Only the day of the month is stored. FinalizeDailyChallenge compares it with the current
        // day to decide whether to submit a score.
        this.dailyChallengeStartDate = DateTime.Today.Day;
        this.isDailyChallenge = true;
        StartNewGame(seed);
    }

    public void UnlockSelectedRoom(RoomType type)
    {
        // Clearing the flag first means a quit after this point does not reveal the room a second
        // time.
        forceRevealRoom = false;
        ActivePlayer.FirstRolledRoom = RoomType.Unknown;
        // The room is replaced with the chosen type. The reward of 5 experience is both shown in
        // the console message and added to the player below, so the two values must change
        // together.
        CurrentLevel.ReplaceRoom(type, selectedRoom, null, true, true, true, true);
        UIManager.Instance.WriteConsole(ConsoleType.Level, new ConsoleMessage("CONSOLE_MESSAGE_ROOM_REVEALED", new string[] { 
            LanguageManager.Instance.GetTextValue(type.ToString().ToUpper()),
            5.ToString()
        }, MessageType.Regular));

        player.Experience += 5;

        UIManager.Instance.SetScreen(ScreenType.GameLevel);
        // Returns to the level screen, and the reveal counts as a turn.
        MakeTurn();
    }

    void DestroyCurrentLevel()
    {
        // Subscribers belong to the level being destroyed, so they are dropped before it goes. A
        // fresh empty "Level" holder is then parented under levelScene to receive the next floor.
        onLevelTurnWasMade = null;
        Destroy(levelGenerator.levelHolder);
        GameObject levelHolder = new GameObject("Level");
        levelHolder.transform.SetParent(levelScene.transform);
        levelGenerator.levelHolder = levelHolder;
    }

    public Level LoadTestLevel(int number = 5, int seed = 0, LevelDescription customTestLevel = null, bool spawnPlayer = true)
    {
        if (player != null)
        {
            Destroy(player.gameObject);
        }
        if (spawnPlayer)
        {
            player = Instantiate(PrefabManager.Instance.playerPrefab.gameObject).GetComponent<Player>();
            player.GetState().prefabName = PrefabManager.Instance.playerPrefab.name;
        }

        this.gameData.levelsData.Clear();
        // A seed of 0 means "pick a random seed". Any other value reproduces the same layout.
        gameData.seed = seed == 0 ? UnityEngine.Random.Range(int.MinValue, int.MaxValue) : seed;
        currentLevel = null;
        DestroyCurrentLevel();
        UIManager.Instance.levelCamera.ResetBounds();

        // Test levels are generated directly and are not looked up in levelsData. The list is
        // cleared above, so it ends up holding only this level.
        currentLevel = levelGenerator.GenerateLevel(number, (customTestLevel == null ? testLevelInfo.Description(gameData.seed) : customTestLevel), gameData.seed);
        gameData.levelsData.Add((LevelData)CurrentLevel.GetState());

        if (spawnPlayer)
        {
            UIManager.Instance.UpdateScreen(ScreenType.GameLevel);
            player.Init(CurrentLevel.GetRoom(CurrentLevel.startCell), Direction.Left, true);
            UIManager.Instance.SetScreen(ScreenType.GameLevel);
        }
        else
        {
            // Without a player, the camera is pointed at the start cell so the revealed level can
            // be viewed.
            UIManager.Instance.levelCamera.FocusOn(CurrentLevel.startCell);
        }

        // The whole level is revealed, which is used for inspecting test layouts.
        CurrentLevel.RevealLevel(true);

        return CurrentLevel;
    }

    public void StartNewGame()
    {
        this.isDailyChallenge = false;
        // This public overload is also the Try Again action after a game over. It always starts a
        // regular run, never a daily challenge.
        StartNewGame(UnityEngine.Random.Range(int.MinValue, int.MaxValue));
    }

    void StartNewGame(int seed)
    {
        backgroundMusic.Reset();
        SoundManager.PlayBackgroundMusic(backgroundMusic, backgroundMusic.FirstClip, true);

        skillsPopup.ResetSkills();
        // The save slot for this mode is deleted, so continuing cannot restore a run that a new
        // game has replaced.
        SaveLoad.Delete(isDailyChallenge);

        if (player != null)
        {
            Destroy(player.gameObject);
        }

        TurnNumber = 1;

        player = Instantiate(PrefabManager.Instance.playerPrefab.gameObject).GetComponent<Player>();
        player.GetState().prefabName = PrefabManager.Instance.playerPrefab.name;

        this.gameData.levelsData.Clear();
        gameData.seed = seed;
        // Clearing currentLevel stops LoadLevel from saving the previous run's level before the
        // first floor is generated.
        currentLevel = null;

        // The level must exist before player.Init, which needs the start room. The battle is then
        // reset to empty data.
        LoadLevel(1);

        player.Init(CurrentLevel.GetRoom(CurrentLevel.startCell), Direction.Left, true);
        battleManager.SetState(new BattleData());

        SoundManager.Play(ambientSound, ambientSound.Clip(gameData.seed));

        UIManager.Instance.SetScreen(ScreenType.GameLevel);
        // Set only after setup is done, so Update timers and SaveGame stay inactive while the run
        // is being built.
        isPlaying = true;
        UIManager.Instance.levelCamera.SetZoom(2, false, 0.7f);
        UIManager.Instance.ClearConsole(ConsoleType.Level);
        UIManager.Instance.WriteConsole(ConsoleType.Level, "CONSOLE_MESSAGE_INTRO");
    }

    /// <summary>
    /// Rebuilds a saved floor in order: a base level from the generator, then the state of each
    /// saved room, then connections created from their saved flags with their own state, and last
    /// the level state. Rooms must exist before connections between them are made.
    /// </summary>
    public Level LoadLevel(LevelData levelData, LevelDescription levelDescription)
    {
        DestroyCurrentLevel();
        currentLevel = levelGenerator.LoadLevel(levelData, levelDescription, gameData.seed);
        foreach (RoomData room in levelData.rooms)
        {
            CurrentLevel.GetRoom(room.location).SetState(room);
        }
        foreach (ConnectionData connectionData in levelData.connections)
        {
            RoomConnection connection = CurrentLevel.GenerateConnection(connectionData.from, connectionData.to, connectionData.isBilateral, connectionData.isLocked, connectionData.isLockable, connectionData.isBlock);
            connection.SetState(connectionData);
        }

        CurrentLevel.SetState(levelData);

        return CurrentLevel;
    }

    void LoadLevel(int levelNumber)
    {
        // Saves the floor being left before switching. SaveGame still does nothing unless a run is
        // in progress.
        if (CurrentLevel != null)
        {
            SaveGame();
        }

        UIManager.Instance.levelCamera.ResetBounds();

        // A floor that has been visited is rebuilt from its stored data, so changes made on it are
        // kept. Otherwise a new floor is generated and its state is appended to levelsData.
        foreach (LevelData data in gameData.levelsData)
        {
            if (data.number == levelNumber)
            {
                LoadLevel(data, levelsInfo[levelNumber - 1].Description(gameData.seed));
                UIManager.Instance.UpdateScreen(ScreenType.GameLevel);
                return;
            }
        }

        DestroyCurrentLevel();
        currentLevel = levelGenerator.GenerateLevel(levelsInfo[levelNumber - 1].number, levelsInfo[levelNumber - 1].Description(gameData.seed), gameData.seed);
        gameData.levelsData.Add((LevelData)CurrentLevel.GetState());

        UIManager.Instance.UpdateScreen(ScreenType.GameLevel);
    }

    public void LoadCustomLevel(int levelNum)
    {
        // The level description comes from its own random seed, while the level layout uses
        // LoadTestLevel's seed, which is random here because 0 is passed by default.
        LoadTestLevel(levelNum, customTestLevel: this.levelsInfo[levelNum-1].Description(UnityEngine.Random.Range(0,int.MaxValue)));
        player.Init(CurrentLevel.GetRoom(CurrentLevel.startCell), Direction.Left, false);
    }

    public void LoadCustomLevel(int levelNum, int seed)
    {
        // Same as the overload above, but with the given seed for the layout. The description
        // still comes from a random seed.
        LoadTestLevel(levelNum, seed, customTestLevel: this.levelsInfo[levelNum - 1].Description(UnityEngine.Random.Range(0, int.MaxValue)));
        player.Init(CurrentLevel.GetRoom(CurrentLevel.startCell), Direction.Left, false);
    }

    public void NextLevel()
    {
        TutorialManager.Instance.OnTutorialEvent(TutorialEvent.ProceedToNextLevel);

        // Slot 0 of the backpack equipment is the worn backpack. Without one, the backpack is
        // simply emptied.
        if (player.inventory.GetEquipment(EquipmentType.Backpack)[0] != null)
        {
            float capacityLeft = player.inventory.BackpackCapacity - player.inventory.BackpackItemsCount(false);

            float capacity = (player.inventory.GetEquipment(EquipmentType.Backpack)[0].cardInfo as EquipmentCardInfo).GetStatModifier(StatType.Capacity).value;

            // The backpack is damaged by the fraction of its capacity in use. For example, with
            // capacity 10 and 4 slots free, it takes 6 / 10 = 0.6 damage. The damage is worked out
            // before the backpack is emptied below.
            if (capacityLeft < capacity)
            {
                player.DamageEquipment(EquipmentType.Backpack, (capacity - capacityLeft) / capacity);
            }
        }
        player.inventory.EmptyBackpack();

        // Assumes the player is below MaxLevel. On the last floor, this index would go past the
        // end of levelsInfo.
        LoadLevel(CurrentLevel.Number + 1);

        player.Init(CurrentLevel.GetRoom(CurrentLevel.startCell), Direction.Left, false);

        UIManager.Instance.WriteConsole(ConsoleType.Level, new ConsoleMessage("CONSOLE_MESSAGE_FLOOR_UP", new string[] { CurrentLevel.Number.ToString() }, MessageType.Regular));

        MakeTurn();
    }

    public void PreviousLevel()
    {
        LoadLevel(CurrentLevel.Number - 1);
        // Going back up a floor places the player at that floor's exit cell, not its start cell.
        player.Init(CurrentLevel.GetRoom(CurrentLevel.exitCell), Direction.Left, false);
        UIManager.Instance.WriteConsole(ConsoleType.Level, new ConsoleMessage("CONSOLE_MESSAGE_FLOOR_DOWN", new string[] { CurrentLevel.Number.ToString() }, MessageType.Regular));

        MakeTurn();
    }

    public void Victory()
    {
        SoundManager.Play(victorySound);

        Destroy(levelGenerator.levelHolder);
        SaveLoad.Delete(isDailyChallenge);
        // A finished daily challenge always submits the full score of 100. The victory dialog also
        // shows 100.
        if (isDailyChallenge)
        {
            FinalizeDailyChallenge(100);
        }
        // StopGame runs before the dialog, so the dialog callbacks see a stopped run with the
        // daily flag already cleared.
        StopGame();
        UIManager.Instance.ShowDialog(new ModalDialogDetails(String.Format(LanguageManager.Instance.GetTextValue("MESSAGE_VICTORY"), 100), new EventButtonDetails(LanguageManager.Instance.GetTextValue("QUIT"), () =>
        {
            UIManager.Instance.SetScreen(ScreenType.MainMenu);
        })));
    }

    public void StopGame()
    {
        this.isPlaying = false;
        this.isDailyChallenge = false;
        TutorialManager.Instance.CloseSlide();
    }

    public void GameOver()
    {
        SoundManager.Play(gameOverSound);

        Destroy(levelGenerator.levelHolder);
        SaveLoad.Delete(isDailyChallenge);
        // The score is worked out while the daily flag is still set, because StopGame clears it at
        // the end of this method.
        if (isDailyChallenge)
        {
            FinalizeDailyChallenge(GetScore());
        }

        if (isDailyChallenge)
        {
            // A daily challenge offers only Quit. A regular run also offers Try Again, which
            // starts a new regular game.
            UIManager.Instance.ShowDialog(new ModalDialogDetails(String.Format(LanguageManager.Instance.GetTextValue("MESSAGE_GAME_OVER"), GetScore()), new EventButtonDetails(LanguageManager.Instance.GetTextValue("QUIT"), () =>
            {
                UIManager.Instance.SetScreen(ScreenType.MainMenu);
            })));
        }
        else
        {
            UIManager.Instance.ShowDialog(new ModalDialogDetails(String.Format(LanguageManager.Instance.GetTextValue("MESSAGE_GAME_OVER"), GetScore()), new EventButtonDetails(LanguageManager.Instance.GetTextValue("TRY_AGAIN"), StartNewGame), new EventButtonDetails(LanguageManager.Instance.GetTextValue("QUIT"), () =>
            {
                UIManager.Instance.SetScreen(ScreenType.MainMenu);
            })));
        }
        StopGame();
    }

    public void FinalizeDailyChallenge(int score)
    {
        // If the day of the month has changed since the challenge began, no score is submitted.
        // Because only the day number is compared, the same day in a later month would also match.
        if (this.dailyChallengeStartDate != DateTime.Today.Day) return;

        UpdatePlayerStatisticsRequest request = new UpdatePlayerStatisticsRequest();

        request.Statistics = new List<StatisticUpdate>();

        StatisticUpdate dailyStat = new StatisticUpdate();
        // The same score is sent to two PlayFab statistics in one request. Success is ignored, and
        // failure is only logged.
        dailyStat.StatisticName = "Daily challenge";
        dailyStat.Value = score;
        request.Statistics.Add(dailyStat);

        StatisticUpdate globalStat = new StatisticUpdate();
        globalStat.StatisticName = "Global leaderboard";
        globalStat.Value = score;
        request.Statistics.Add(globalStat);

        PlayFabClientAPI.UpdatePlayerStatistics(request,
            (UpdatePlayerStatisticsResult result) =>
            {
            },
            (PlayFabError error) =>
            {
                Debug.Log(error);
            }
        );
    }

    public int GetScore()
    {
        // Refreshes gameData first, so the last entry in levelsData reflects the current floor.
        CreateSnapshot();

        // Floors left behind count as whole floors, plus the discovered size of the most recently
        // added floor, scaled to 99. For example, with 3 floors stored, a value of 0.5 and
        // MaxLevel 10: 99 * 2.5 / 10 = 24.75, which rounds down to 24.
        return (int)(99 * (((float)(gameData.levelsData.Count - 1) + gameData.levelsData[gameData.levelsData.Count - 1].GetLevelDiscoveredSize()) / (float)MaxLevel));
    }

    public void ContinueGame()
    {
        this.isDailyChallenge = false;

        skillsPopup.ResetSkills();
        // Only the regular save slot is loaded. A daily challenge cannot be continued.
        SetState(SaveLoad.Load(false));

        SoundManager.Play(ambientSound, ambientSound.Clip(gameData.seed));

        UIManager.Instance.SetScreen(ScreenType.GameLevel);
        isPlaying = true;
        UIManager.Instance.levelCamera.SetZoom(2, false, 0.7f);
    }

    public void SaveGame()
    {
        if (isPlaying)
        {
            CreateSnapshot();
            // Each mode has its own slot, chosen by isDailyChallenge.
            SaveLoad.Save(gameData, isDailyChallenge);
        }
    }

    public void MakeTurn()
    {
        // The turn counter is incremented before subscribers run, so they see the new turn number.
        TurnNumber++;
        if(onLevelTurnWasMade != null)
        {
            onLevelTurnWasMade();
        }
    }

    public void Wait()
    {
        if (!ActivePlayer.IsDead)
        {
            UIManager.Instance.WriteConsole(ConsoleType.Level, new ConsoleMessage("CONSOLE_MESSAGE_WAIT"));
            MakeTurn();
        }
    }

    public void TryPerformAction(SkillType type)
    {
        battleManager.PerformPlayerAction(type);
    }

    public void TrySleep()
    {
        // Checks run in order. A hunger of 30 or less blocks sleep. At full health with no
        // NeedRest or Tired status, sleep is refused. At full health while tired, only Rest is
        // offered. When hurt but not tired, only Rest and Heal is offered. When hurt and tired,
        // both are offered.
        if(player.Hunger <= 30)
        {
            UIManager.Instance.ShowDialog(new ModalDialogDetails(LanguageManager.Instance.GetTextValue("MESSAGE_TOO_HUNGRY_TO_SLEEP"), new EventButtonDetails(LanguageManager.Instance.GetTextValue("CONTINUE"))));
        }
        else if(player.MaxHealth == player.Health && !ActivePlayer.HasStatus(StatusType.NeedRest) && !ActivePlayer.HasStatus(StatusType.Tired))
        {
            UIManager.Instance.ShowDialog(new ModalDialogDetails(LanguageManager.Instance.GetTextValue("MESSAGE_DO_NOT_WANT_TO_SLEEP"), new EventButtonDetails(LanguageManager.Instance.GetTextValue("CONTINUE"))));
        }
        else if (player.MaxHealth == player.Health)
        {
            UIManager.Instance.ShowDialog(new ModalDialogDetails(LanguageManager.Instance.GetTextValue("MESSAGE_SLEEP"), new EventButtonDetails(LanguageManager.Instance.GetTextValue("REST"), player.Sleep), new EventButtonDetails(LanguageManager.Instance.GetTextValue("EXIT"))));
        }
        else if (!ActivePlayer.HasStatus(StatusType.NeedRest) && !ActivePlayer.HasStatus(StatusType.Tired))
        {
            UIManager.Instance.ShowDialog(new ModalDialogDetails(LanguageManager.Instance.GetTextValue("MESSAGE_SLEEP"), new EventButtonDetails(LanguageManager.Instance.GetTextValue("REST_AND_HEAL"), player.SleepAndHeal), new EventButtonDetails(LanguageManager.Instance.GetTextValue("EXIT"))));
        }
        else
        {
            UIManager.Instance.ShowDialog(new ModalDialogDetails(LanguageManager.Instance.GetTextValue("MESSAGE_SLEEP"), new EventButtonDetails(LanguageManager.Instance.GetTextValue("REST"), player.Sleep), new EventButtonDetails(LanguageManager.Instance.GetTextValue("REST_AND_HEAL"), player.SleepAndHeal), new EventButtonDetails(LanguageManager.Instance.GetTextValue("EXIT"))));
        }
    }

    public List<Cell> ValidMiningLocations()
    {
        List<Cell> availableLocations = new List<Cell>();

        // Checks each of the four orthogonal neighbours of the player's room. A cell that the room
        // has no connection to is a valid target for mining.
        if (!ActivePlayer.LocationRoom.IsConnected(ActivePlayer.LocationRoom.location + new Cell(1, 0), true, true, true))
        {
            availableLocations.Add(ActivePlayer.LocationRoom.location + new Cell(1, 0));
        }

        if (!ActivePlayer.LocationRoom.IsConnected(ActivePlayer.LocationRoom.location + new Cell(-1, 0), true, true, true))
        {
            availableLocations.Add(ActivePlayer.LocationRoom.location + new Cell(-1, 0));
        }

        if (!ActivePlayer.LocationRoom.IsConnected(ActivePlayer.LocationRoom.location + new Cell(0, 1), true, true, true))
        {
            availableLocations.Add(ActivePlayer.LocationRoom.location + new Cell(0, 1));
        }

        if (!ActivePlayer.LocationRoom.IsConnected(ActivePlayer.LocationRoom.location + new Cell(0, -1), true, true, true))
        {
            availableLocations.Add(ActivePlayer.LocationRoom.location + new Cell(0, -1));
        }

        return availableLocations;
    }

    public void Mine(Cell targetCell)
    {
        // Mining needs a utility item equipped, and each dig damages it by 1.
        if (!ActivePlayer.inventory.IsEquipped(EquipmentType.Utility))
        {
            return;
        }

        SoundManager.PlayOneShot(ActivePlayer.audioSource, ActivePlayer.miningSound);
        ActivePlayer.DamageEquipment(EquipmentType.Utility, 1);

        // Empty rock becomes a new Cave room before the connection to it is made.
        if (CurrentLevel.GetRoom(targetCell) == null)
        {
            CurrentLevel.GenerateRoom(RoomType.Cave, targetCell);
        }

        // At Mine level 1, vertical digs make a one-way connection: it runs from the cell with the
        // larger y to the other one, and the call omits the third argument passed as true below.
        // Horizontal digs, or digs at other skill levels, use true.
        if (ActivePlayer.GetSkill(SkillType.Mine).level == 1 && Utility.IsDirectionVertical((targetCell - ActivePlayer.LocationRoom.location).ToDirection()))
        {
            if (targetCell.y > ActivePlayer.LocationRoom.location.y)
            {
                CurrentLevel.GenerateConnection(targetCell, ActivePlayer.LocationRoom.location);
            }
            else
            {
                CurrentLevel.GenerateConnection(ActivePlayer.LocationRoom.location, targetCell);
            }
        }
        else
        {
            CurrentLevel.GenerateConnection(ActivePlayer.LocationRoom.location, targetCell, true);
        }

        ActivePlayer.LocationRoom.UnlockVisionAround();
        MakeTurn();
    }

    public bool InstallLadder()
    {
        RoomConnection ladder = ActivePlayer.LocationRoom.GetConnection(ActivePlayer.LocationRoom.location + new Cell(0, 1));

        // A ladder is valid only when the connection to the cell at y + 1 leads into the player's
        // room, which is the one-way passage made by a level 1 vertical dig. Making it bilateral
        // allows travel in both directions.
        if (ActivePlayer.LocationRoom.HasHoleAbove() && ladder.ToRoom == ActivePlayer.LocationRoom)
        {
            ladder.IsBilateral = true;
            return true;
        }

        return false;
    }

    public void DelayFunction(Action function, float delay, Action callback = null)
    {
        // With a delay of zero, the function and callback run right away, before this method
        // returns. Otherwise they run in a coroutine on this object.
        if (delay == 0)
        {
            function();
            if (callback != null)
            {
                callback();
            }
        }
        else
        {
            StartCoroutine(DelayFunctionCoroutine(function, delay, callback));
        }
    }

    Coroutine musicCoroutine;

    public void DelayMusicPlaylist(Action function, float delay)
    {
        if(delay == 0)
        {
            function();
        }
        else
        {
            // Only the most recent delayed music call is stored, so StopDelayMusicPlaylist can
            // cancel that one but not earlier ones.
            musicCoroutine = StartCoroutine(DelayMusicPlaylistCoroutine(function, delay));
        }
    }

    public void StopDelayMusicPlaylist()
    {
        if(musicCoroutine != null)
        {
            StopCoroutine(musicCoroutine);
        }
    }

    IEnumerator DelayMusicPlaylistCoroutine(Action function, float delay)
    {
        yield return new WaitForSeconds(delay);

        function();
    }

    IEnumerator DelayFunctionCoroutine(Action function, float delay, Action callback)
    {
        yield return new WaitForSeconds(delay);

        function();

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Runs the callback at the end of the current frame instead of after a fixed time.
    /// </summary>
    public void DelayFunction(Action callback)
    {
        StartCoroutine(DelayFunctionCoroutine(callback));
    }

    IEnumerator DelayFunctionCoroutine(Action callback)
    {
        yield return new WaitForEndOfFrame();

        callback();
    }

    #region Save & Load

    public IData GetState()
    {
        return this.gameData;
    }

    public void SetState(IData _data)
    {
        // Order matters here. The level is loaded before the player is created, because the player
        // state is applied to a level that already exists. The camera focuses last, on the room
        // the player was restored into.
        this.gameData = (GameData)_data;

        TurnNumber = gameData.turnNumber;

        if (player != null)
        {
            Destroy(player.gameObject);
        }

        LoadLevel(gameData.currentLevel);

        battleManager.SetState(gameData.battleData);

        // The player object is made from the prefab named in the save, which StartNewGame and
        // LoadTestLevel record on creation.
        this.player = Instantiate(PrefabManager.Instance.GetPrefab(gameData.player.prefabName)).GetComponent<Player>();
        player.SetState(gameData.player);

        UIManager.Instance.SetState(gameData.uiData);

        UIManager.Instance.levelCamera.FocusOn(this.player.LocationRoom.location, false);
    }

    public void CreateSnapshot()
    {
        // Each component first writes its snapshot, and then its state is read into gameData. The
        // current floor number and turn count are stored so SetState can restore them.
        gameData.currentLevel = CurrentLevel.Number;
        gameData.turnNumber = TurnNumber;

        ActivePlayer.CreateSnapshot();
        battleManager.CreateSnapshot();


        gameData.player = (PlayerData)ActivePlayer.GetState();

        gameData.battleData = (BattleData)battleManager.GetState();
        CurrentLevel.CreateSnapshot();
        UIManager.Instance.CreateSnapshot();

        gameData.uiData = (UIData)UIManager.Instance.GetState();
    }

    private void OnApplicationQuit()
    {
        // If the game quits while a room reveal is pending, the reveal is finished with the first
        // rolled room type so it is part of the save.
        if (this.forceRevealRoom)
        {
            UnlockSelectedRoom(ActivePlayer.FirstRolledRoom);
        }

        // A regular run is saved. A daily challenge in progress is not saved; its current score is
        // submitted instead.
        if (!isDailyChallenge)
        {
            SaveGame();
        }
        else if (isPlaying)
        {
            FinalizeDailyChallenge(GetScore());
        }

        Utility.SetIntPlayerPrefs("PLAYING_TIME_WITHOUT_ADS", (int)playingTimeWithoutAds);
        Utility.SetIntPlayerPrefs("PLAYING_TIME_WITHOUT_REVIEW", (int)playingTimeWithoutReview);
    }

    /// <summary>
    /// Saves on each pause callback. SaveGame does nothing when no run is active.
    /// </summary>
    private void OnApplicationPause()
    {
        SaveGame();
    }

    #endregion
}
