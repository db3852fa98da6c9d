using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A floor of the game: its number and the descriptions it can be generated from.
/// </summary>
public class LevelInfo : ScriptableObject
{
    public int number;

    [SerializeField] private List<LevelDescription> descriptions = new List<LevelDescription>();
    [SerializeField] private AttackerStat playerStat;
    [SerializeField] private List<LevelStat> stats = new List<LevelStat>();

    /// <summary>
    /// The same seed always gives the same description object.
    /// </summary>
    public LevelDescription Description(int seed)
    {
        return descriptions[Mathf.Abs(seed % descriptions.Count)];
    }

    /// <summary>
    /// Balancing tool: estimates every description against playerStat. Each description first
    /// generates its test levels to learn its median room count.
    /// </summary>
    public void CalculateStats()
    {
        stats.Clear();
        foreach (LevelDescription description in descriptions)
        {
            description.UpdateLevelStats(number);
            stats.Add(description.CalculateStats(number, playerStat));
        }
    }
}
