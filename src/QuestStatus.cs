using System;

// Today's progress on one quest, with a copy of what the quest counts, so the save stands alone.
[Serializable]
public class QuestStatus
{
    public int questIndex;
    public DailyStatName stat;
    public string value;
    public int needed;
    public int progress;
    public bool claimed;
    public bool claimedMore;

    public bool IsAchieved()
    {
        return progress >= needed;
    }

    internal bool Counts(DailyStatName name, string reported)
    {
        return stat == name && !IsAchieved() && (string.IsNullOrEmpty(value) || value == reported);
    }
}
