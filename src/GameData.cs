using System;
using System.Collections.Generic;

/// <summary>
/// The whole saved run, written and read by SaveLoad.
/// </summary>
[Serializable]
public class GameData : IData
{
    public string prefabName { get; set; }

    public int seed;
    public int currentLevel;
    public int turnNumber;
    public List<LevelData> levelsData = new List<LevelData>();
    public PlayerData player;
    public BattleData battleData;
    public UIData uiData;
}
