// Stands in for the PlayFab client SDK (the game's online back end): the request and result types
// of PlayFab.ClientModels that the game uses, with the members it reads or sets.
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class LoginWithCustomIDRequest
    {
        public string CustomId { get; set; }
        public bool? CreateAccount { get; set; }
    }

    public class LoginWithPlayFabRequest
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string TitleId { get; set; }
    }

    public class LoginResult
    {
        public string PlayFabId { get; set; }
    }

    /// <summary>
    /// PlayFab's request also has ForceLink, which moves a custom id off another account; this stub
    /// has none and always refuses such a link.
    /// </summary>
    public class LinkCustomIDRequest
    {
        public string CustomId { get; set; }
    }

    public class LinkCustomIDResult
    {
    }

    public class RegisterPlayFabUserRequest
    {
        public string Username { get; set; }
        public string DisplayName { get; set; }
        public string Password { get; set; }
        public string TitleId { get; set; }
        public bool? RequireBothUsernameAndEmail { get; set; }
    }

    public class RegisterPlayFabUserResult
    {
    }

    public class GetUserDataRequest
    {
        public List<string> Keys { get; set; }
    }

    public class UserDataRecord
    {
        public string Value { get; set; }
    }

    public class GetUserDataResult
    {
        public Dictionary<string, UserDataRecord> Data { get; set; }
    }

    public class UpdateUserDataRequest
    {
        public Dictionary<string, string> Data { get; set; }
    }

    public class UpdateUserDataResult
    {
    }

    public class GetTitleDataRequest
    {
        public List<string> Keys { get; set; }
    }

    public class GetTitleDataResult
    {
        public Dictionary<string, string> Data { get; set; }
    }

    public class StatisticUpdate
    {
        public string StatisticName { get; set; }
        public int Value { get; set; }
    }

    public class UpdatePlayerStatisticsRequest
    {
        public List<StatisticUpdate> Statistics { get; set; }
    }

    public class UpdatePlayerStatisticsResult
    {
    }

    public class PlayerLeaderboardEntry
    {
        public string PlayFabId { get; set; }
        public string DisplayName { get; set; }
        public int Position { get; set; }
        public int StatValue { get; set; }
    }

    /// <summary>
    /// PlayFab's request also takes a StartPosition; this stub has none, so a board is always read
    /// from its top.
    /// </summary>
    public class GetLeaderboardRequest
    {
        public string StatisticName { get; set; }
        public int? MaxResultsCount { get; set; }
    }

    public class GetLeaderboardResult
    {
        public List<PlayerLeaderboardEntry> Leaderboard { get; set; }
    }

    public class GetLeaderboardAroundPlayerRequest
    {
        public string StatisticName { get; set; }
        public int? MaxResultsCount { get; set; }
    }

    public class GetLeaderboardAroundPlayerResult
    {
        public List<PlayerLeaderboardEntry> Leaderboard { get; set; }
    }
}
