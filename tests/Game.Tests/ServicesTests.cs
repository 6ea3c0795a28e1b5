using System;
using System.IO;
using Server.Time;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ServicesTests
{
    // From the boot with the shipped achievements and goals: the coins earned in play reach the coins achievement's
    // first tier; the stats and the tiers reached are saved.
    [Fact]
    public void StatsAreKeptAndSavedAndReachAchievementTiers()
    {
        Engine.Reset();
        Boot.AddScenes(Path.Combine(AppContext.BaseDirectory, "Data"));
        SceneManager.LoadScene(0);
        Engine.Step();
        var stats = PlayFabStats.instance;
        var coins = new GameObject("Coins").AddComponent<CoinsHandler>();

        coins.AddCoins(600);
        Assert.False(stats.achievements.achievements[1].t1got);
        coins.AddCoins(500);
        stats.AddRank(-1);
        Engine.Step();

        Assert.Equal(1100, stats.GetStatistic(StatName.coinsGot));
        Assert.True(stats.achievements.achievements[1].t1got);
        Assert.False(stats.achievements.achievements[1].t2got);
        var next = ScriptableObject.CreateInstance<PlayFabStatsData>();
        Assert.Equal(1100, next.GetStat(StatName.coinsGot));
        Assert.Equal(0, next.rankStars);
        var saved = ScriptableObject.CreateInstance<AchievementListData>();
        LoadManager.Load(saved, "Achievements", Application.persistentDataPath + "/Save/");
        Assert.True(saved.achievements[1].t1got);
    }

    [Fact]
    public void ServerTimeAnswersWithUtcOnTheNextFrameAndNtpFallsBackToTheClock()
    {
        Engine.Reset();
        DateTime? answer = null;
        DateTime before = DateTime.UtcNow;

        new TimeManager().ServerTime(time => answer = time);
        Assert.Null(answer);
        Engine.Step();

        Assert.InRange(answer.Value, before, DateTime.UtcNow);
        // No time server answers on this machine: the local clock.
        Assert.InRange(TimeManager.NtpTime(), before.ToLocalTime(), DateTime.Now);
    }
}
