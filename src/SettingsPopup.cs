/*
 * Binds the settings screen to the static Settings values. UpdateLanguage fills the labels,
 * UpdateData copies the current settings into the toggles, and each OnSwitch handler writes one
 * setting back. The sound and music handlers also set an audio mixer volume. Awake shows the
 * screen switch button and hides the FPS row.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class SettingsPopup : UIPopup
{
    [SerializeField]
    private Text settingsLabelText;
    [SerializeField]
    private Text soundText;
    [SerializeField]
    private Toggle soundToggle;
    [SerializeField]
    private Text musicText;
    [SerializeField]
    private Toggle musicToggle;
    [SerializeField]
    private Text cameraFollowsText;
    [SerializeField]
    private Toggle cameraFollowsToggle;
    [SerializeField]
    private Text itemGlowingText;
    [SerializeField]
    private Toggle itemGlowingToggle;
    [SerializeField]
    private GameObject showFpsLine;
    [SerializeField]
    private Text showFpsText;
    [SerializeField]
    private Toggle showFpsToggle;
    [SerializeField]
    private Text switchScreenText;
    [SerializeField]
    private Toggle blurToggle;
    [SerializeField]
    private Text blurText;

    [SerializeField]
    private AudioMixer audioMixer;
    [SerializeField]
    private Button switchScreenButton;

    public override void UpdateLanguage()
    {
        settingsLabelText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("SETTINGS_LABEL");
        cameraFollowsText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("SETTINGS_CAMERA_FOLLOWS");
        soundText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("SETTINGS_SWITCH_SOUND");
        musicText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("SETTINGS_SWITCH_MUSIC");
        switchScreenText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("SETTINGS_SWITCH_SCREEN");
        itemGlowingText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("SETTINGS_ITEMS_GLOWING");
        showFpsText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("SETTINGS_SHOW_FPS");
        blurText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("SETTINGS_BLUR");
    }

    /// <summary>
    /// Setting a Toggle's isOn to a different value fires its change event. If the handlers below
    /// are hooked to these toggles, they run here and write the same values back, reapplying the
    /// mixer volumes for sound and music.
    /// </summary>
    public override void UpdateData()
    {
        cameraFollowsToggle.isOn = Settings.CameraFollowsPlayer;
        soundToggle.isOn = Settings.SoundEnabled;
        musicToggle.isOn = Settings.MusicEnabled;
        itemGlowingToggle.isOn = Settings.GlowActiveItems;
        showFpsToggle.isOn = Settings.ShowFps;
        blurToggle.isOn = Settings.Blur;
    }

	/// <summary>
	/// Runs once when the object first activates, overriding whatever the scene set for these two
	/// objects.
	/// </summary>
	void Awake()
    {
        switchScreenButton.gameObject.SetActive(true);
        showFpsLine.SetActive(false);
    }

    public void OnSwitchShowVersion(bool showVersion)
    {
        Settings.ShowVersion = showVersion;
    }

    public void OnSwitchScreen()
    {
        // Each press flips the orientation, so two presses restore it.
        Settings.IsLandscape = !Settings.IsLandscape;
    }

    public void OnSwitchSound(bool isSoundOn)
    {
        // 0 dB leaves the group at full level and -80 dB, the mixer's lowest volume, mutes it; the
        // parameter name must be exposed on the mixer.
        audioMixer.SetFloat("MasterVolume", isSoundOn ? 0 : -80);
        Settings.SoundEnabled = isSoundOn;
    }

    public void OnSwitchMusic(bool isMusicOn)
    {
        // Uses the same 0 or -80 dB switch as sound, on the music parameter.
        audioMixer.SetFloat("MusicVolume", isMusicOn ? 0 : -80);
        Settings.MusicEnabled = isMusicOn;
    }

    public void OnSwitchCameraMode(bool isFollowingPlayer)
    {
        Settings.CameraFollowsPlayer = isFollowingPlayer;
    }

    public void OnSwitchGlowMode(bool isGlowing)
    {
        Settings.GlowActiveItems = isGlowing;
    }

    public void OnSwitchShowFps(bool showFps)
    {
        Settings.ShowFps = showFps;
    }

    public void OnSwitchBlur(bool blur)
    {
        Settings.Blur = blur;
    }

    public void OnSwitchAntialiasing(bool antialiasing)
    {
        Settings.Antialiasing = antialiasing;
    }
}
