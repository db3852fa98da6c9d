// Stands in for the PlayFab client SDK (the game's online back end): the client calls the game
// makes, served in process by PlayFabBackend (no network). Each answer comes on the next frame.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab.Internal;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        /// <summary>
        /// Every call in this stub ignores customData and extraHeaders, whereas PlayFab hands
        /// customData back on the result or error and sends the extra headers with the request.
        /// </summary>
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(false, resultCallback, errorCallback, (backend, player) =>
            {
                PlayFabAccount account = backend.accounts.Find(a => a.customId == request.CustomId);
                if (account == null && request.CreateAccount != true)
                    return new PlayFabError("User not found");
                if (account == null)
                    (account = backend.AddAccount()).customId = request.CustomId;
                return LogIn(account);
            });
        }

        public static void LoginWithPlayFab(LoginWithPlayFabRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(false, resultCallback, errorCallback, (backend, player) =>
            {
                PlayFabAccount account = backend.accounts.Find(a => a.username == request.Username);
                if (account == null)
                    return new PlayFabError("User not found");
                if (account.password != request.Password)
                    return new PlayFabError("Invalid username or password");
                return LogIn(account);
            });
        }

        /// <summary>
        /// Links the custom id to the logged-in account in place of the one it had; an id another
        /// account holds is refused.
        /// </summary>
        public static void LinkCustomID(LinkCustomIDRequest request, Action<LinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(true, resultCallback, errorCallback, (backend, player) =>
            {
                if (backend.accounts.Exists(a => a.customId == request.CustomId && a != player))
                    return new PlayFabError("Custom ID is already linked to another account");
                player.customId = request.CustomId;
                return new LinkCustomIDResult();
            });
        }

        public static void RegisterPlayFabUser(RegisterPlayFabUserRequest request, Action<RegisterPlayFabUserResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(false, resultCallback, errorCallback, (backend, player) =>
            {
                // Only the upper length limit is checked here; PlayFab also rejects usernames
                // shorter than 3 characters and passwords that are too short, which this stub lets
                // through.
                if (request.Username.Length > 20)
                    return new PlayFabError("Username must be between 3 and 20 characters");
                if (backend.accounts.Exists(a => a.username == request.Username || a.displayName == request.DisplayName))
                    return new PlayFabError("Username not available");
                PlayFabAccount account = backend.AddAccount();
                account.username = request.Username;
                account.displayName = request.DisplayName;
                account.password = request.Password;
                LogIn(account);
                return new RegisterPlayFabUserResult();
            });
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(true, resultCallback, errorCallback, (backend, player) =>
            {
                Dictionary<string, UserDataRecord> data = new Dictionary<string, UserDataRecord>();
                foreach (KeyValuePair<string, string> pair in player.data)
                    if (request.Keys == null || request.Keys.Contains(pair.Key))
                        data[pair.Key] = new UserDataRecord { Value = pair.Value };
                return new GetUserDataResult { Data = data };
            });
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(true, resultCallback, errorCallback, (backend, player) =>
            {
                foreach (KeyValuePair<string, string> pair in request.Data)
                    player.data[pair.Key] = pair.Value;
                return new UpdateUserDataResult();
            });
        }

        /// <summary>
        /// The title's data: the seed of the day's challenge, a number made from the date.
        /// </summary>
        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(true, resultCallback, errorCallback, (backend, player) =>
            {
                Dictionary<string, string> data = new Dictionary<string, string>();
                // Only dailySeed is served here; PlayFab serves whatever keys the title has set.
                if (request.Keys == null || request.Keys.Contains("dailySeed"))
                    data["dailySeed"] = backend.day;
                return new GetTitleDataResult { Data = data };
            });
        }

        /// <summary>
        /// A posted value replaces the player's last one.
        /// </summary>
        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(true, resultCallback, errorCallback, (backend, player) =>
            {
                foreach (StatisticUpdate update in request.Statistics)
                    player.statistics[update.StatisticName] = update.Value;
                return new UpdatePlayerStatisticsResult();
            });
        }

        /// <summary>
        /// The top of the board (10 entries unless asked otherwise).
        /// </summary>
        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(true, resultCallback, errorCallback, (backend, player) =>
            {
                return new GetLeaderboardResult { Leaderboard = Entries(backend.Leaderboard(request.StatisticName), 0, request.MaxResultsCount ?? 10, request.StatisticName) };
            });
        }

        /// <summary>
        /// A stretch of the board with the player in its middle where the ends allow.
        /// </summary>
        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(true, resultCallback, errorCallback, (backend, player) =>
            {
                List<PlayFabAccount> board = backend.Leaderboard(request.StatisticName);
                int count = request.MaxResultsCount ?? 10;
                int position = board.IndexOf(player);
                int start = Math.Max(0, Math.Min((position < 0 ? board.Count : position) - count / 2, board.Count - count));
                return new GetLeaderboardAroundPlayerResult { Leaderboard = Entries(board, start, count, request.StatisticName) };
            });
        }

        static List<PlayerLeaderboardEntry> Entries(List<PlayFabAccount> board, int start, int count, string statisticName)
        {
            List<PlayerLeaderboardEntry> entries = new List<PlayerLeaderboardEntry>();
            for (int i = start; i < board.Count && i < start + count; i++)
                entries.Add(new PlayerLeaderboardEntry { PlayFabId = board[i].playFabId, DisplayName = board[i].displayName, Position = i, StatValue = board[i].statistics[statisticName] });
            return entries;
        }

        static LoginResult LogIn(PlayFabAccount account)
        {
            PlayFabHttp.Instance.playFabId = account.playFabId;
            return new LoginResult { PlayFabId = account.playFabId };
        }

        /// <summary>
        /// The back end handles the request at once (its records then saved) and the answer, a
        /// result or a PlayFabError from the handler, reaches its callback on the next frame.
        /// </summary>
        static void Call<T>(bool needsLogin, Action<T> resultCallback, Action<PlayFabError> errorCallback, Func<PlayFabBackend, PlayFabAccount, object> handler)
        {
            PlayFabBackend backend = PlayFabBackend.Load();
            PlayFabAccount player = backend.Find(PlayFabHttp.Instance.playFabId);
            object answer = needsLogin && player == null ? new PlayFabError("Must be logged in to call this method") : handler(backend, player);
            if (answer is PlayFabError)
            {
                PlayFabHttp.Send(() => errorCallback((PlayFabError)answer));
                return;
            }
            backend.Save();
            PlayFabHttp.Send(() => resultCallback((T)answer));
        }
    }
}
