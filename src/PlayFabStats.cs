using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

// The player's statistics, rank and achievements: counted and saved on this device, and sent to
// PlayFab while logged in; it logs in when the game starts. It lives through scene loads; the first
// copy stays.
public class PlayFabStats : MonoBehaviour
{
    public static PlayFabStats instance;

    // An achievement reached through a statistic: its tier i is reached when the statistic gets to
    // tiers[i] (only the first tier for an achievement without tiers).
    [Serializable]
    public class AchievementGoal
    {
        public int achievementIndex;
        public StatName stat;
        public int[] tiers;
    }

    const string achievementsFile = "Achievements";

    public PlayFabStatsData dataAsset;
    [Tooltip("The same list GlobalController holds; the tiers reached and claimed are saved with it")]
    public AchievementListData achievements;
    public List<AchievementGoal> goals = new List<AchievementGoal>();

    static string SavePath()
    {
        return Application.persistentDataPath + "/Save/";
    }

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        // Signs in with the device's id, creating the account on the first start.
        PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest { CustomId = SystemInfo.deviceUniqueIdentifier, CreateAccount = true },
            result => Debug.Log("PlayFab: logged in as " + result.PlayFabId), OnPlayFabError);
        if (dataAsset == null)
        {
            dataAsset = ScriptableObject.CreateInstance<PlayFabStatsData>();
        }
        if (achievements != null)
        {
            LoadManager.Load(achievements, achievementsFile, SavePath());
        }
    }

    public int GetStatistic(StatName stat)
    {
        return dataAsset.GetStat(stat);
    }

    public void IncrementLocalStat(StatName stat, int amount = 1, bool isNeedSendToServer = false)
    {
        dataAsset.SetStat(stat, dataAsset.GetStat(stat) + amount);
        dataAsset.SaveToDefaultPath();
        if (isNeedSendToServer)
        {
            SendStatistics(new List<StatisticUpdate> { Statistic(stat) });
        }
    }

    // The tutorial step reached is kept in testXP; it never goes back.
    public void SetTutorialAchievement(int step, bool isNeedSendToServer)
    {
        int reached = GetStatistic(StatName.testXP);
        if (step > reached)
        {
            IncrementLocalStat(StatName.testXP, step - reached, isNeedSendToServer);
            ShowNewAchievements();
        }
    }

    // Adds (or with a negative number takes) rank stars; the stars never go below zero.
    public void AddRank(int stars)
    {
        dataAsset.rankStars = Mathf.Max(0, dataAsset.rankStars + stars);
        dataAsset.SaveToDefaultPath();
    }

    // Marks the tiers the statistics have reached since the last check; the achievement panels and
    // the menu's marker show them until they are claimed.
    public void ShowNewAchievements()
    {
        if (achievements == null)
        {
            return;
        }
        bool reached = false;
        foreach (AchievementGoal goal in goals)
        {
            if (goal.achievementIndex >= achievements.achievements.Count)
            {
                continue;
            }
            AchievementInfo info = achievements.achievements[goal.achievementIndex];
            int value = GetStatistic(goal.stat);
            reached |= Reach(ref info.t1got, goal, 0, value);
            if (info.hasTiers)
            {
                reached |= Reach(ref info.t2got, goal, 1, value);
                reached |= Reach(ref info.t3got, goal, 2, value);
            }
        }
        if (reached)
        {
            LoadManager.Save(achievements, achievementsFile, SavePath());
        }
    }

    static bool Reach(ref bool got, AchievementGoal goal, int tier, int value)
    {
        if (got || tier >= goal.tiers.Length || value < goal.tiers[tier])
        {
            return false;
        }
        Debug.Log("Achievement " + goal.achievementIndex + " reached tier " + (tier + 1));
        got = true;
        return true;
    }

    public void UploadAllStats()
    {
        dataAsset.SaveToDefaultPath();
        var updates = new List<StatisticUpdate>();
        foreach (StatName stat in Enum.GetValues(typeof(StatName)))
        {
            updates.Add(Statistic(stat));
        }
        updates.Add(new StatisticUpdate { StatisticName = "rankStars", Value = dataAsset.rankStars });
        SendStatistics(updates);
    }

    // Saves the achievements and the custom achievement data, and sends both as user data.
    public void SetUserAchievementData()
    {
        dataAsset.SaveToDefaultPath();
        if (achievements != null)
        {
            LoadManager.Save(achievements, achievementsFile, SavePath());
        }
        if (!PlayFabClientAPI.IsClientLoggedIn())
        {
            return;
        }
        var data = new Dictionary<string, string>();
        data["customAchievementData"] = JsonUtility.ToJson(dataAsset.customAchievementData);
        if (achievements != null)
        {
            data["achievements"] = JsonUtility.ToJson(achievements);
        }
        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest { Data = data }, result => { }, OnPlayFabError);
    }

    StatisticUpdate Statistic(StatName stat)
    {
        return new StatisticUpdate { StatisticName = stat.ToString(), Value = GetStatistic(stat) };
    }

    // Nothing is sent while logged out; UploadAllStats sends every value again after each match.
    void SendStatistics(List<StatisticUpdate> updates)
    {
        if (PlayFabClientAPI.IsClientLoggedIn())
        {
            PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest { Statistics = updates }, result => { }, OnPlayFabError);
        }
    }

    void OnPlayFabError(PlayFabError error)
    {
        Debug.LogWarning("PlayFab stats: " + error.GenerateErrorReport());
    }
}
