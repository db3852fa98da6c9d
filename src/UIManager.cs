using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one screen at a time with the popups over it, the modal dialog, the level and battle
/// consoles and the mining marks. Sits on the UI root, above every screen and popup.
/// </summary>
public class UIManager : MonoBehaviour, ISerializable
{
    private const int CONSOLE_LINES_NUMBER = 5;

    public LevelCamera levelCamera;
    public Camera rouletteCamera;
    public SoundEntity equipSound;
    public SoundEntity shopBuySound;
    public SoundEntity shopSellSound;

    [SerializeField] private List<UIScreen> screens = new List<UIScreen>();
    [SerializeField] private ModalDialog modalDialog;
    [SerializeField] private Text levelConsoleText;
    [SerializeField] private Text battleConsoleText;
    [SerializeField] private GameObject mineRoomPrefab;
    [SerializeField] private GameObject cancelMinePrefab;
    [SerializeField] private int notesNumber = 3;

    private UIData data = new UIData();
    private List<ConsoleMessage> levelConsole = new List<ConsoleMessage>();
    private List<ConsoleMessage> battleConsole = new List<ConsoleMessage>();
    private List<GameObject> miningMarks = new List<GameObject>();
    private bool? isLandscape;

    private static UIManager instance;

    public static UIManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<UIManager>();
            }

            return instance;
        }
    }

    public static bool MoveAllowed { get { return Instance.CurrentScreen == ScreenType.GameLevel; } }

    /// <summary>
    /// World clicks are taken by the UI while a hideable popup or the modal dialog is open.
    /// </summary>
    public static bool IsPointerOverUI { get { return UIPopup.activePopupsNum > 0 || Instance.modalDialog.gameObject.activeSelf; } }

    public ScreenType CurrentScreen { get; private set; }

    /// <summary>
    /// Scales a length laid out for a 16:9 screen to the current aspect.
    /// </summary>
    public static float NormalizeCameraTo16x9Resolution(float value)
    {
        return value * 16f / 9f * Screen.height / Screen.width;
    }

    public static string ToRoman(int number)
    {
        int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
        string[] numerals = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
        string roman = string.Empty;
        for (int i = 0; i < values.Length; i++)
        {
            for (; number >= values[i]; number -= values[i])
            {
                roman += numerals[i];
            }
        }
        return roman;
    }

    /// <summary>
    /// Black text on light backgrounds, white on dark ones.
    /// </summary>
    public static Color AdjustTextColorToBackground(Color background)
    {
        return 0.299f * background.r + 0.587f * background.g + 0.114f * background.b > 0.5f ? Color.black : Color.white;
    }

    private void Update()
    {
        // SettingsPopup only flips the setting; the layouts follow it here, and once at start.
        if (isLandscape != Settings.IsLandscape)
        {
            isLandscape = Settings.IsLandscape;
            foreach (IAdaptiveUI adaptiveUI in GetComponentsInChildren<IAdaptiveUI>(true))
            {
                if (Settings.IsLandscape)
                    adaptiveUI.SwitchToLandscape();
                else
                    adaptiveUI.SwitchToPortrait();
            }
        }
    }

    #region Screens
    public void SetScreen(ScreenType type, bool isFading = true)
    {
        // Popups opened over the old screen close with it; the modal dialog and the tutorial box
        // stay, as they wait for the player.
        foreach (UIPopup popup in GetComponentsInChildren<UIPopup>())
        {
            if (!(popup is ModalDialog) && !(popup is TutorialPopup))
            {
                popup.Hide();
            }
        }

        CurrentScreen = type;
        foreach (UIScreen screen in screens)
        {
            if (screen.GetScreenType() != type)
            {
                screen.Hide(isFading);
            }
        }
        // The roulette wheel unlocks when it is enabled, which must come before the screen generates it,
        // also when the screen is still fading out from the last roll.
        if (type == ScreenType.Roulette)
        {
            GetScreen(type).gameObject.SetActive(false);
            GetScreen(type).gameObject.SetActive(true);
        }
        GetScreen(type).Show(isFading);
    }

    public void UpdateScreen()
    {
        // Moving onto the last floor happens under the end-level screen, which has no next floor to show then.
        if (CurrentScreen != ScreenType.EndLevel || GameManager.Instance.NextLevelDescription != null)
        {
            UpdateScreen(CurrentScreen);
        }
    }

    public void UpdateScreen(ScreenType type)
    {
        UIScreen screen = GetScreen(type);
        if (screen.gameObject.activeSelf)
        {
            screen.UpdateData();
        }
    }

    private UIScreen GetScreen(ScreenType type)
    {
        return screens.Find(screen => screen.GetScreenType() == type);
    }

    public void ShowDialog(ModalDialogDetails details)
    {
        modalDialog.Show(details);
    }

    /// <summary>
    /// Shows one of the notes NOTE_1 to NOTE_n.
    /// </summary>
    public void ShowRandomNote()
    {
        ShowDialog(new ModalDialogDetails(LanguageManager.Instance.GetTextValue("NOTE_" + Random.Range(1, notesNumber + 1)), new EventButtonDetails(LanguageManager.Instance.GetTextValue("CONTINUE"))));
    }
    #endregion

    #region Console
    /// <summary>
    /// A message without a console goes to the battle console during a battle, else to the level one.
    /// </summary>
    public void WriteConsole(ConsoleMessage message, float delay = 0f)
    {
        WriteConsole(GameManager.Instance.IsInBattle ? ConsoleType.Battle : ConsoleType.Level, message, delay);
    }

    public void WriteConsole(ConsoleType type, string languageKey)
    {
        WriteConsole(type, new ConsoleMessage(languageKey));
    }

    public void WriteConsole(ConsoleType type, ConsoleMessage message, float delay = 0f)
    {
        if (delay > 0f)
        {
            StartCoroutine(WriteConsoleDelayed(type, message, delay));
            return;
        }

        // The newest line is last; only the last lines are kept.
        List<ConsoleMessage> lines = GetConsole(type);
        lines.Add(message);
        if (lines.Count > CONSOLE_LINES_NUMBER)
        {
            lines.RemoveAt(0);
        }
        UpdateConsole(type);
    }

    private IEnumerator WriteConsoleDelayed(ConsoleType type, ConsoleMessage message, float delay)
    {
        yield return new WaitForSeconds(delay);
        WriteConsole(type, message);
    }

    public void ClearConsole(ConsoleType type)
    {
        GetConsole(type).Clear();
        UpdateConsole(type);
    }

    private List<ConsoleMessage> GetConsole(ConsoleType type)
    {
        return type == ConsoleType.Level ? levelConsole : battleConsole;
    }

    private void UpdateConsole(ConsoleType type)
    {
        (type == ConsoleType.Level ? levelConsoleText : battleConsoleText).text = string.Join("\n", GetConsole(type).Select(ColoredText));
    }

    /// <summary>
    /// Good news for the player is green, bad news red, the rest keeps the console's colour.
    /// </summary>
    private static string ColoredText(ConsoleMessage message)
    {
        switch (message.type)
        {
            case MessageType.Positive:
            case MessageType.Good:
                return "<color=#6BC46B>" + message.Text + "</color>";
            case MessageType.Negative:
            case MessageType.Bad:
                return "<color=#E0605A>" + message.Text + "</color>";
            default:
                return message.Text;
        }
    }
    #endregion

    #region Mining
    public void ToggleMining()
    {
        ToggleMining(!miningMarks.Exists(mark => mark != null));
    }

    /// <summary>
    /// Mining marks go on the cells that can be dug, and a cancel mark on the player's room.
    /// </summary>
    public void ToggleMining(bool isOn)
    {
        foreach (GameObject mark in miningMarks)
        {
            Destroy(mark);
        }
        miningMarks.Clear();

        if (isOn)
        {
            foreach (Cell location in GameManager.Instance.ValidMiningLocations())
            {
                GameObject mark = Instantiate(mineRoomPrefab);
                mark.GetComponent<UIMineRoom>().Init(location);
                miningMarks.Add(mark);
            }

            GameObject cancelMark = Instantiate(cancelMinePrefab);
            cancelMark.GetComponent<UICancelMine>().Init(GameManager.Instance.ActivePlayer.LocationRoom.location);
            miningMarks.Add(cancelMark);
        }
    }
    #endregion

    #region Save & Load
    public IData GetState()
    {
        return data;
    }

    public void SetState(IData _data)
    {
        data = (UIData)_data;
        levelConsole = new List<ConsoleMessage>(data.levelConsole);
        battleConsole = new List<ConsoleMessage>(data.battleConsole);
        UpdateConsole(ConsoleType.Level);
        UpdateConsole(ConsoleType.Battle);
    }

    public void CreateSnapshot()
    {
        data.levelConsole = new List<ConsoleMessage>(levelConsole);
        data.battleConsole = new List<ConsoleMessage>(battleConsole);
    }
    #endregion
}
