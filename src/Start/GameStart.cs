/*
 * Build runs in a fixed order. It clears static UI and roulette state, then creates GameManager
 * with its four audio sources, level generator, level holders, battle manager, gold sprites,
 * materials and sounds, then the other managers, two cameras and the UI canvas with UIManager.
 * Each manager is kept in a public static field for the area builders, so those builders run only
 * once every field is set. Last, it activates the root, runs a frame, updates every localized
 * component and opens the main menu. Sound builds the sound assets used throughout the start code.
 */
using SmartLocalization;
using UnityEngine;

/// <summary>
/// Builds what the game's scene would hold: the managers, each area's data, the UI, and shows the
/// main menu. The area builders find the managers through the references kept here.
/// </summary>
public static class GameStart
{
    public static GameManager GameManager;
    public static UIManager UIManager;
    public static PrefabManager PrefabManager;
    public static Spawner Spawner;
    public static TutorialManager TutorialManager;
    public static InputController InputController;
    public static LevelGenerator LevelGenerator;
    public static BattleManager BattleManager;
    public static Transform Canvas;

    public static void Build()
    {
        // Statics a previous build in the same process would leave behind.
        UIPopup.activePopupsNum = 0;
        RouletteUI.pickedRoomType = RoomType.Unknown;
        Roulette.rolledRoom = RoomType.Unknown;
        ShopUI.shopInventory = null;

        Scene.Begin();
        GameManager = Scene.Add<GameManager>("GameManager");
        GameManager.sfxSource = Scene.Add<AudioSource>("SFX", GameManager.transform);
        GameManager.musicSource = Scene.Add<AudioSource>("Music", GameManager.transform);
        GameManager.ambientSource = Scene.Add<AudioSource>("Ambient", GameManager.transform);
        GameManager.uiSource = Scene.Add<AudioSource>("UI", GameManager.transform);
        LevelGenerator = GameManager.levelGenerator = Scene.Add<LevelGenerator>("LevelGenerator", GameManager.transform);
        GameManager.levelScene = Scene.Object("LevelScene");
        LevelGenerator.levelHolder = Scene.Object("Level", GameManager.levelScene.transform);
        BattleManager = Scene.Add<BattleManager>("BattleManager", GameManager.transform);
        // Scene.Set fills a field by its name as a string; it is used here for GameManager fields
        // that are not assigned directly.
        Scene.Set(GameManager, "battleManager", BattleManager);
        Scene.Set(GameManager, "goldSprites", new[] { new Sprite("Gold small"), new Sprite("Gold medium"), new Sprite("Gold large") });
        GameManager.colorfulMaterial = new Material("Colorful");
        GameManager.grayscaleMaterial = new Material("Grayscale");
        // Ambient sound and music loop with two clips each; the other sounds play once from a
        // single clip.
        Scene.Set(GameManager, "ambientSound", Sound("Ambient", SoundType.Ambient, true, 2));
        Scene.Set(GameManager, "gameOverSound", Sound("Game over", SoundType.SFX));
        Scene.Set(GameManager, "victorySound", Sound("Victory", SoundType.SFX));
        Scene.Set(GameManager, "backgroundMusic", Sound("Game music", SoundType.Music, true, 2));
        GameManager.holyPowerSound = Sound("Holy power", SoundType.SFX);
        GameManager.goldSound = Sound("Gold", SoundType.SFX);
        GameManager.learnSkillSound = Sound("Learn skill", SoundType.UI);

        PrefabManager = Scene.Add<PrefabManager>("PrefabManager");
        Spawner = Scene.Add<Spawner>("Spawner");
        TutorialManager = Scene.Add<TutorialManager>("TutorialManager");
        InputController = Scene.Add<InputController>("InputController");
        Scene.Add<LanguageManager>("LanguageManager");

        Camera levelCamera = Scene.Add<Camera>("LevelCamera");
        levelCamera.orthographicSize = 450;
        Camera rouletteCamera = Scene.Add<Camera>("RouletteCamera");
        rouletteCamera.orthographicSize = 320;

        // The UI root: the canvas with the UI manager over every screen and popup.
        Canvas = Scene.Add<Canvas>("UI").transform;
        UIManager = Canvas.gameObject.AddComponent<UIManager>();
        // The level camera gets a LevelCamera component, which UIManager keeps; the roulette
        // camera stays a plain Camera.
        UIManager.levelCamera = levelCamera.gameObject.AddComponent<LevelCamera>();
        UIManager.rouletteCamera = rouletteCamera;
        UIManager.equipSound = Sound("Equip", SoundType.UI);
        UIManager.shopBuySound = Sound("Buy", SoundType.UI);
        UIManager.shopSellSound = Sound("Sell", SoundType.UI);

        // The builders read GameStart's static fields, so they come after them. SceneCharacters
        // reads SceneItems.Shop, so it follows SceneItems.
        SceneFloors.Build();
        SceneItems.Build();
        SceneCharacters.Build();
        SceneUI.Build();

        Scene.Root.SetActive(true);
        PlayerLoop.Frame();
        // Passing true includes inactive objects, so hidden screens and popups get their text
        // updated too.
        foreach (IMultilingual multilingual in Scene.Root.GetComponentsInChildren<IMultilingual>(true))
        {
            multilingual.UpdateLanguage();
        }
        UIManager.SetScreen(ScreenType.MainMenu, false);
        PlayerLoop.Frame();
    }

    /// <summary>
    /// A sound asset with blank clips.
    /// </summary>
    public static SoundEntity Sound(string name, SoundType type, bool isLooping = false, int clipsNumber = 1)
    {
        SoundEntity sound = Scene.Asset<SoundEntity>(name);
        sound.type = type;
        sound.isLooping = isLooping;
        // Only music is resumable.
        sound.isResumable = type == SoundType.Music;
        AudioClip[] clips = new AudioClip[clipsNumber];
        for (int i = 0; i < clipsNumber; i++)
        {
            // Clips are numbered from 1: two clips named "Ambient" become "Ambient 1" and "Ambient
            // 2". A clipsNumber of 0 gives an empty array.
            clips[i] = new AudioClip(name + " " + (i + 1), 30);
        }
        Scene.Set(sound, "clips", clips);
        return sound;
    }
}
