// Stands in for the PlayFab client SDK (the game's online back end): its JSON namespace, which the
// game imports but takes nothing from.
namespace PlayFab.Json
{
}
