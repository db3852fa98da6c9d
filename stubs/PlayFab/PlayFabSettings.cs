// Stands in for the PlayFab client SDK (the game's online back end): its settings. The in-process
// back end serves one title, so the title id is passed along and not checked.
namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId;
    }
}
