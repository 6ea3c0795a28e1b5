using System;

// One daily quest in the list: reach count of stat today. A value limits it to reports of that
// value (a hero, a gun, a level); an empty value counts every report.
[Serializable]
public class QuestInfo
{
    public int index;
    public DailyQuestType type;
    public DailyStatName stat;
    public string value;
    public int count = 1;
}
