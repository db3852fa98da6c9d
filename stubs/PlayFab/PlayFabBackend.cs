// Stands in for the PlayFab back end that the client SDK talks to: its records, kept as JSON in
// playfab.json in the data folder (Application.persistentDataPath). Passwords are kept in plain
// text: this is a local stand-in, not a service.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace PlayFab.Internal
{
    public class PlayFabAccount
    {
        public string playFabId;
        public string username;
        public string displayName;
        public string password;
        public string customId;
        public Dictionary<string, string> data = new Dictionary<string, string>();
        public Dictionary<string, int> statistics = new Dictionary<string, int>();
    }

    public class PlayFabBackend
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public string day;
        public List<PlayFabAccount> accounts = new List<PlayFabAccount>();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playfab.json"); } }

        public static string Today { get { return DateTime.Today.ToString("yyyyMMdd"); } }

        /// <summary>
        /// Reads the records. The title's daily reset runs on the first request of a day: the
        /// "Daily challenge" statistic and the players' playedDailyChallenge mark start afresh.
        /// </summary>
        public static PlayFabBackend Load()
        {
            PlayFabBackend backend = File.Exists(FilePath) ? JsonSerializer.Deserialize<PlayFabBackend>(File.ReadAllText(FilePath), options) : new PlayFabBackend();
            if (backend.day != Today)
            {
                backend.day = Today;
                foreach (PlayFabAccount account in backend.accounts)
                {
                    account.statistics.Remove("Daily challenge");
                    account.data.Remove("playedDailyChallenge");
                }
            }
            return backend;
        }

        public void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(this, options));
        }

        public PlayFabAccount AddAccount()
        {
            PlayFabAccount account = new PlayFabAccount();
            account.playFabId = (accounts.Count + 1).ToString("X16");
            accounts.Add(account);
            return account;
        }

        public PlayFabAccount Find(string playFabId)
        {
            return accounts.Find(account => account.playFabId == playFabId);
        }

        /// <summary>
        /// Players holding the statistic, best value first; ties keep the order of sign-up.
        /// </summary>
        public List<PlayFabAccount> Leaderboard(string statisticName)
        {
            List<PlayFabAccount> sorted = new List<PlayFabAccount>();
            foreach (PlayFabAccount account in accounts.FindAll(account => account.statistics.ContainsKey(statisticName)))
            {
                int index = sorted.FindIndex(other => other.statistics[statisticName] < account.statistics[statisticName]);
                sorted.Insert(index < 0 ? sorted.Count : index, account);
            }
            return sorted;
        }
    }
}
