/*
 * Runs the room roulette screen: UpdateData resets the shared picked room type to Unknown,
 * regenerates the roulette and unlocks the controls. ToggleControls locks the back button, the
 * special-roll toggle and the room description during a roll, and that also blocks the Escape
 * shortcut, which checks the back button's interactable flag. The orientation switches re-anchor
 * the side panel and re-place the roulette camera and object. UpdateLuck writes the luck and
 * special-roll labels, and HighlightRolledRoom is a coroutine that briefly shows the rolled-room
 * popup before invoking a callback.
 */
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class RouletteUI : UIScreen, IAdaptiveUI {
    [SerializeField] private RoomRolledPopup roomRolledPopup;
    public Text backButtonText;
    [SerializeField] private Text playerLuckText;
    [SerializeField] private Button rouletteBackButton;
    [SerializeField] private Toggle specialRollToggle;
    [SerializeField] private Text specialRollText;
    [SerializeField] private RectTransform panelTransform;
    [SerializeField] private GameObject rouletteObject;
    public RoomDescriptionUI roomDescriptionUI;
    /// <summary>
    /// Static, so it is shared by every instance; UpdateData resets it to Unknown.
    /// </summary>
    public static RoomType pickedRoomType;
    [HideInInspector]
    public List<RoomBarUI> roomBars = new List<RoomBarUI>();

    public override ScreenType GetScreenType() {
        return ScreenType.Roulette;
    }

    public bool SpecialRoll {
        get { return specialRollToggle.isOn; }
    }

    public override void UpdateLanguage() {
        backButtonText.text = LanguageManager.Instance.GetTextValue("BACK");
        specialRollText.text = LanguageManager.Instance.GetTextValue("LABEL_SPECIAL_ROLL") + "\nx / x";
        foreach (RoomBarUI roomBar in roomBars) { roomBar.UpdateLanguage(); }
    }

    public void SwitchToLandscape() {
        panelTransform.anchorMin = new Vector2(1, 0);
        panelTransform.anchorMax = new Vector2(1, 1);
        panelTransform.pivot = new Vector2(1, 1);
        // offsetMin is set after anchoredPosition because Unity's offsetMin setter keeps
        // offsetMax, so the top edge placed here stays while the bottom edge moves 30 units above
        // its anchor.
        panelTransform.anchoredPosition = new Vector3(-30, -30);
        panelTransform.offsetMin = new Vector2(panelTransform.offsetMin.x, 30);
        UpdateRoulette();
    }

    public void SwitchToPortrait() {
        panelTransform.anchorMin = new Vector2(0.5f, 0);
        panelTransform.anchorMax = new Vector2(0.5f, 0.5f);
        panelTransform.pivot = new Vector2(0.5f, 1f);
        panelTransform.anchoredPosition = new Vector3(0, 0);
        panelTransform.offsetMin = new Vector2(panelTransform.offsetMin.x, 100);
        UpdateRoulette();
    }

    /// <summary>
    /// The camera and roulette object are placed before the base Show, so the screen appears with
    /// the layout for the current orientation.
    /// </summary>
    public override void Show(bool isFading = false) {
        UpdateRoulette();
        base.Show(isFading);
    }

    public override void UpdateData() {
        pickedRoomType = RoomType.Unknown;
        GameManager.Instance.roulette.Generate(RoomType.Unknown);
        ToggleControls(true);
        pickedRoomType = RoomType.Unknown;
    }

    /// <summary>
    /// Each time the object is enabled, the special-roll toggle is turned off and the room
    /// description is hidden.
    /// </summary>
    void OnEnable() {
        Init();
    }

    protected override void Update() {
        if (
           UIPopup.activePopupsNum == 0 &&
           Input.GetKeyDown(KeyCode.Escape) &&
           rouletteBackButton.interactable
        ) {
            Back();
        }
    }

    public void Init() {
        specialRollToggle.isOn = false;
        roomDescriptionUI.Hide();
    }

    private void UpdateRoulette() {
        // Only a strictly wider screen counts as landscape; a square screen takes the portrait
        // values of size 550 and position (0, 270).
        UIManager.Instance.rouletteCamera.orthographicSize = (UnityEngine.Screen.width > UnityEngine.Screen.height) ? UIManager.NormalizeCameraTo16x9Resolution(320) : 550;
        rouletteObject.transform.position = (UnityEngine.Screen.width > UnityEngine.Screen.height) ? new Vector3(UIManager.NormalizeCameraTo16x9Resolution(-210), 0) : new Vector3(0, 270);
    }

    /// <summary>
    /// Returns to previous screen.
    /// </summary>
    public void Back() {
        UIManager.Instance.SetScreen(ScreenType.GameLevel);
    }

    /// <summary>
    /// Must be started as a coroutine: the popup fades in, stays for 1.2 seconds and fades out, and
    /// only then does the optional callback run.
    /// </summary>
    public IEnumerator HighlightRolledRoom(System.Action callback = null) {
        roomRolledPopup.Show(true);
        yield return new WaitForSeconds(1.2f);
        roomRolledPopup.Hide(true);
        if (callback != null) {
            callback();
        }
    }

    public void HideRolledRoom() {
        roomRolledPopup.Hide();
    }

    public void ToggleControls(bool active) {
        rouletteBackButton.interactable = active;
        // The toggle becomes usable only with more than one special roll; one roll left keeps it
        // disabled even when active is true.
        specialRollToggle.interactable = active && GameManager.Instance.ActivePlayer.SpecialRolls > 1;
        roomDescriptionUI.ToggleLock(!active);
    }

    public void UpdateLuck(float baseLuck, float extraLuck) {
        // For example, baseLuck 10 and extraLuck 5 produce the translated LUCK label followed by
        // "15% (+5)"; when extraLuck is 0 the suffix is omitted.
        specialRollText.text = LanguageManager.Instance.GetTextValue("LABEL_SPECIAL_ROLL") + "\n" +
        (int) GameManager.Instance.ActivePlayer.SpecialRolls + " / " + GameManager.Instance.ActivePlayer.MaxRolls;
        playerLuckText.text = LanguageManager.Instance.GetTextValue("LUCK") + ": " +
                             (baseLuck + extraLuck) + "%" + (extraLuck > 0 ? " (+" + extraLuck + ")" : string.Empty);
        // This repeats the more-than-one rule from ToggleControls, so a luck update can re-enable
        // the toggle whatever ToggleControls last set.
        specialRollToggle.interactable = GameManager.Instance.ActivePlayer.SpecialRolls > 1;
    }
}
