using System;
using System.Collections.Generic;
using UnityEngine;

// Today's quests and the progress on them. GlobalController creates it once; it loads its save
// when made and picks new quests when the day changes.
public class DailyQuestData : ScriptableObject
{
    public static DailyQuestData Instance { get; set; }

    const string fileName = "DailyQuestData";

    public List<int> todaysQuests = new List<int>();
    public List<QuestStatus> statusList = new List<QuestStatus>();
    // The day the quests were picked for, as ticks.
    [SerializeField] long questsDay;

    // The time this load is counted from (server time when known): a new day picks new quests.
    public DateTime ThisLoadTime
    {
        set
        {
            if (value.Date.Ticks != questsDay)
            {
                PickQuests(value);
            }
        }
    }

    static string SavePath()
    {
        return Application.persistentDataPath + "/Save/";
    }

    void OnEnable()
    {
        LoadManager.Load(this, fileName, SavePath());
        ThisLoadTime = DateTime.Now;
    }

    public void SaveToDefaultPath()
    {
        LoadManager.Save(this, fileName, SavePath());
    }

    // One quest of each type, drawn from the quest list at random; a reminder is queued for the next day's.
    void PickQuests(DateTime time)
    {
        if (DailyQuestList.loaded == null || DailyQuestList.loaded.questList.Count == 0)
        {
            return;
        }
        var quests = DailyQuestList.loaded.questList;
        todaysQuests.Clear();
        statusList.Clear();
        foreach (DailyQuestType type in Enum.GetValues(typeof(DailyQuestType)))
        {
            var ofType = quests.FindAll(q => q.type == type);
            if (ofType.Count == 0)
            {
                continue;
            }
            var quest = ofType[UnityEngine.Random.Range(0, ofType.Count)];
            todaysQuests.Add(quest.index);
            statusList.Add(new QuestStatus { questIndex = quest.index, stat = quest.stat, value = quest.value, needed = quest.count });
        }
        questsDay = time.Date.Ticks;
        SaveToDefaultPath();
        GlobalController.instance.gameSettings.notifications.QuestNotification((int)Math.Ceiling((time.Date.AddDays(1) - time).TotalMinutes));
    }

    public void AddStatistic(DailyStatName stat, int amount)
    {
        Count(stat, null, amount);
    }

    // A named report (a hero, a gun, a level) counts once.
    public void AddStatistic(DailyStatName stat, string value)
    {
        Count(stat, value, 1);
    }

    void Count(DailyStatName stat, string value, int amount)
    {
        bool changed = false;
        foreach (var status in statusList)
        {
            if (todaysQuests.Contains(status.questIndex) && status.Counts(stat, value))
            {
                status.progress = Mathf.Min(status.progress + amount, status.needed);
                changed = true;
            }
        }
        if (changed)
        {
            SaveToDefaultPath();
        }
    }
}
