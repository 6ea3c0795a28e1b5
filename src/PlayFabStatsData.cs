using System.Collections.Generic;
using UnityEngine;

// The player's statistics, rank stars and custom achievement progress, saved on this device.
public class PlayFabStatsData : ScriptableObject
{
    const string fileName = "PlayFabStats";
    const int starsPerRank = 5;

    // One value per StatName, by position.
    public List<int> stats = new List<int>();
    public int rankStars;
    public CustomAchievementData customAchievementData = new CustomAchievementData();

    static string SavePath()
    {
        return Application.persistentDataPath + "/Save/";
    }

    void OnEnable()
    {
        LoadManager.Load(this, fileName, SavePath());
    }

    public void SaveToDefaultPath()
    {
        LoadManager.Save(this, fileName, SavePath());
    }

    public int GetStat(StatName stat)
    {
        return (int)stat < stats.Count ? stats[(int)stat] : 0;
    }

    public void SetStat(StatName stat, int value)
    {
        while (stats.Count <= (int)stat)
        {
            stats.Add(0);
        }
        stats[(int)stat] = value;
    }

    // Every starsPerRank stars make one rank, starting from rank 1.
    public int GetRank()
    {
        return rankStars / starsPerRank + 1;
    }
}
