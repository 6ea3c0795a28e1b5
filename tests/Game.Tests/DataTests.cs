/*
 * Checks that player settings, hero choice and daily quest progress persist. Each test writes
 * through one instance and reads through another created afterwards, which loads the save again.
 * MakeQuests first builds a GlobalController, because picking a new day's quests queues a reminder
 * through its settings and notification wrapper.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI.Extensions.CharacterStore;
using Xunit;

public class DataTests
{
    /// <summary>
    /// Created by name; a new instance reads what SaveToDefaultPath wrote.
    /// </summary>
    static PlayerGlobalSettings MakeSettings() => ScriptableObject.CreateInstance("PlayerGlobalSettings") as PlayerGlobalSettings;

    // The quests are made with the global object, whose settings hold the new quests' reminder.
    static DailyQuestData MakeQuests(params QuestInfo[] quests)
    {
        Engine.Build(() =>
        {
            var global = new GameObject("GlobalController").AddComponent<GlobalController>();
            global.gameSettings = ScriptableObject.CreateInstance<LevelSettings>();
            global.gameSettings.notifications.dailyQuestReady = "New quests";
            global.notifications = global.gameObject.AddComponent<NotificationWrapper>();
        });
        // The list is created but never passed on; the assertions expect DailyQuestData to find
        // these quests when it is created on the next line.
        var list = ScriptableObject.CreateInstance<DailyQuestList>();
        list.questList.AddRange(quests);
        return ScriptableObject.CreateInstance("DailyQuestData") as DailyQuestData;
    }

    [Fact]
    public void SavedSettingsAreReadBackByTheNextInstance()
    {
        Engine.Reset();
        var settings = MakeSettings();
        var premiumEnd = new DateTime(2031, 5, 6, 7, 8, 9);
        settings.Points = 350;
        settings.Souls = 12;
        settings.Energy = 3;
        settings.PremiumTime = premiumEnd;
        settings.Music = true;
        settings.Sound = false;
        settings.ControlsType = (int)InputType.moveAndShoot;
        settings.OpenedPacks.Add(2);
        settings.notifications.Add(new NotificationSettings { message = "chest", time = premiumEnd });
        settings.matchData[1] = 1;
        // Only this call writes the file that the second instance reads.
        settings.SaveToDefaultPath();

        var again = MakeSettings();

        // The save goes to Save/PlayerGlobalSettings.json under the persistent data path.
        Assert.True(File.Exists(Application.persistentDataPath + "/Save/PlayerGlobalSettings.json"));
        Assert.Equal(350, again.Points);
        Assert.Equal(12, again.Souls);
        Assert.Equal(3, again.Energy);
        Assert.Equal(premiumEnd, again.PremiumTime);
        Assert.True(again.Music);
        Assert.False(again.Sound);
        // Vibro is never set yet reads back true, so its default is true.
        Assert.True(again.Vibro);
        Assert.Equal((int)InputType.moveAndShoot, again.ControlsType);
        Assert.Equal(new[] { 2 }, again.OpenedPacks);
        Assert.Equal(premiumEnd, again.notifications[0].time);
        // FirstPlay must come back unchanged from the first instance.
        Assert.Equal(settings.FirstPlay, again.FirstPlay);
        // matchData was set but comes back empty, so it is not kept in the save.
        Assert.Empty(again.matchData);
    }

    [Fact]
    public void TheSelectedHeroComesFromTheHeroSaves()
    {
        Engine.Reset();
        // With no hero saved, the current hero is Man.
        Assert.Equal(HeroType.Man, MakeSettings().GetCurrentType());

        var leia = ScriptableObject.CreateInstance<CharacterObject>();
        leia.characterType = HeroType.Leia;
        leia.isSelected = true;
        leia.isGirl = true;
        // The hero save marks Leia as selected; LoadSelectedCharacter picks her up, along with
        // isGirl.
        LoadManager.SaveCharacterData(leia);
        var settings = MakeSettings();
        settings.LoadSelectedCharacter();

        Assert.Equal(HeroType.Leia, settings.GetCurrentType());
        Assert.True(settings.GetCurrentObject().isGirl);
    }

    [Fact]
    public void StatisticsCountTowardTodaysQuests()
    {
        Engine.Reset();
        var quests = MakeQuests(
            new QuestInfo { index = 0, type = DailyQuestType.retention, stat = DailyStatName.gamesPlayed, count = 2 },
            new QuestInfo { index = 1, type = DailyQuestType.monetization, stat = DailyStatName.spendCoins, count = 100 },
            new QuestInfo { index = 2, type = DailyQuestType.viral, stat = DailyStatName.charPlayed, value = "Joker", count = 1 });
        // All three quests become today's quests, indexes 0, 1 and 2.
        Assert.Equal(new[] { 0, 1, 2 }, quests.todaysQuests);

        // Two games meet the count of 2, and 40 of the 100 coins are spent. Playing Man doesn't
        // count toward the Joker quest.
        quests.AddStatistic(DailyStatName.gamesPlayed, 1);
        quests.AddStatistic(DailyStatName.gamesPlayed, 1);
        quests.AddStatistic(DailyStatName.spendCoins, 40);
        quests.AddStatistic(DailyStatName.charPlayed, "Man");

        // A new instance reloads the status, which shows progress is saved as it is added.
        var again = ScriptableObject.CreateInstance("DailyQuestData") as DailyQuestData;
        Assert.True(again.statusList[0].IsAchieved());
        Assert.Equal(40, again.statusList[1].progress);
        Assert.False(again.statusList[2].IsAchieved());
        // The matching hero name is what completes the quest.
        again.AddStatistic(DailyStatName.charPlayed, "Joker");
        Assert.True(again.statusList[2].IsAchieved());
    }

    [Fact]
    public void ANewDayPicksFreshQuests()
    {
        Engine.Reset();
        var quests = MakeQuests(new QuestInfo { index = 4, type = DailyQuestType.retention, stat = DailyStatName.wins, count = 1 });
        quests.AddStatistic(DailyStatName.wins, 1);
        Assert.True(quests.statusList[0].IsAchieved());

        // A load time of today keeps the status. A day later a new pick takes place and resets the
        // progress, even though the same quest index is picked again.
        quests.ThisLoadTime = DateTime.Now;
        Assert.True(quests.statusList[0].IsAchieved());
        quests.ThisLoadTime = DateTime.Now.AddDays(1);

        Assert.Equal(new[] { 4 }, quests.todaysQuests);
        Assert.False(quests.statusList[0].IsAchieved());
        // Each pick queues the reminder for when the next day's quests come.
        var reminder = PlayerGlobalSettings.Instance.notifications.Single();
        Assert.Equal("New quests", reminder.message);
        // The reminder falls within a minute after next midnight.
        Assert.InRange((reminder.time - DateTime.Today.AddDays(1)).TotalMinutes, 0, 1);
    }
}
