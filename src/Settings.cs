/// <summary>
/// Player settings, kept in PlayerPrefs.
/// </summary>
public static class Settings
{
    /// <summary>
    /// Static boolean settings. Each one is read from and written to PlayerPrefs under its own key
    /// through the Utility helpers, so every get reads the stored value again and nothing is cached
    /// here. The getter's second argument is the value used when nothing has been stored. That
    /// value is true for sound, music, camera follow, item glow, blur and landscape, and false for
    /// FPS, version and antialiasing. A setter writes only its own key.
    /// </summary>
    public static bool SoundEnabled { get { return Utility.GetBoolPlayerPrefs("SOUND_ENABLED", true); } set { Utility.SetBoolPlayerPrefs("SOUND_ENABLED", value); } }
    public static bool MusicEnabled { get { return Utility.GetBoolPlayerPrefs("MUSIC_ENABLED", true); } set { Utility.SetBoolPlayerPrefs("MUSIC_ENABLED", value); } }
    public static bool CameraFollowsPlayer { get { return Utility.GetBoolPlayerPrefs("CAMERA_FOLLOWS_PLAYER", true); } set { Utility.SetBoolPlayerPrefs("CAMERA_FOLLOWS_PLAYER", value); } }
    public static bool GlowActiveItems { get { return Utility.GetBoolPlayerPrefs("GLOW_ACTIVE_ITEMS", true); } set { Utility.SetBoolPlayerPrefs("GLOW_ACTIVE_ITEMS", value); } }
    public static bool ShowFps { get { return Utility.GetBoolPlayerPrefs("SHOW_FPS", false); } set { Utility.SetBoolPlayerPrefs("SHOW_FPS", value); } }
    public static bool ShowVersion { get { return Utility.GetBoolPlayerPrefs("SHOW_VERSION", false); } set { Utility.SetBoolPlayerPrefs("SHOW_VERSION", value); } }
    public static bool Blur { get { return Utility.GetBoolPlayerPrefs("BLUR", true); } set { Utility.SetBoolPlayerPrefs("BLUR", value); } }
    public static bool Antialiasing { get { return Utility.GetBoolPlayerPrefs("ANTIALIASING", false); } set { Utility.SetBoolPlayerPrefs("ANTIALIASING", value); } }
    public static bool IsLandscape { get { return Utility.GetBoolPlayerPrefs("IS_LANDSCAPE", true); } set { Utility.SetBoolPlayerPrefs("IS_LANDSCAPE", value); } }
}
