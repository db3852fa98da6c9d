// Stands in for the PlayFab client SDK (the game's online back end): the error handed to a
// request's error callback.
namespace PlayFab
{
    public class PlayFabError
    {
        public string ErrorMessage;

        public PlayFabError(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public override string ToString()
        {
            return "PlayFabError: " + ErrorMessage;
        }
    }
}
