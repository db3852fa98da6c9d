/*
 * Fills leaderboard rows with rank, name and stat value, showing at most ten entries.
 */
using PlayFab.ClientModels;
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
    [SerializeField]
    private UIRow[] rows;

    public void Init(List<PlayerLeaderboardEntry> leaderboard)
    {
        // Every row is hidden first so entries from an earlier, longer leaderboard don't linger.
        for (int i = 0; i < rows.Length; i++)
        {
            rows[i].Enabled = false;
        }
        for (int i = 0; i < 10; i++)
        {
            if (i >= leaderboard.Count)
            {
                break;
            }

            // Adding 1 turns Position 0 into the label "1. ", and the name goes through
            // Utility.Truncate with 16.
            rows[i].Init(leaderboard[i].Position + 1 + ". " +
                Utility.Truncate(leaderboard[i].DisplayName, 16), leaderboard[i].StatValue.ToString(), MessageType.Regular, false);
            rows[i].Enabled = true;
        }
    }
}
