using System;
using Server.Time;
using UnityEngine;
using Xunit;

public class ServicesTests
{
    [Fact]
    public void StatsAreKeptAndSavedAndReachAchievementTiers()
    {
        Engine.Reset();
        var list = ScriptableObject.CreateInstance<AchievementListData>();
        list.achievements.Add(new AchievementInfo { hasTiers = true });
        var stats = new GameObject("PlayFab").AddComponent<PlayFabStats>();
        stats.achievements = list;
        stats.goals.Add(new PlayFabStats.AchievementGoal { achievementIndex = 0, stat = StatName.coinsGot, tiers = new[] { 10, 50, 100 } });

        stats.IncrementLocalStat(StatName.coinsGot, 40);
        // Not logged in to PlayFab: the value is kept on this device only.
        stats.IncrementLocalStat(StatName.coinsGot, 20, isNeedSendToServer: true);
        stats.ShowNewAchievements();
        stats.AddRank(-1);
        Engine.Step();

        Assert.Equal(60, stats.GetStatistic(StatName.coinsGot));
        Assert.True(list.achievements[0].t2got);
        Assert.False(list.achievements[0].t3got);
        var next = ScriptableObject.CreateInstance<PlayFabStatsData>();
        Assert.Equal(60, next.GetStat(StatName.coinsGot));
        Assert.Equal(0, next.rankStars);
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
