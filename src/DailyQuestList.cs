using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class DailyQuestList : ScriptableObject
{
    // The list loaded with the boot scene (GlobalController.dailyQuest); DailyQuestData draws
    // today's quests from it.
    internal static DailyQuestList loaded;

    public List<QuestInfo> questList = new List<QuestInfo>();

    void OnEnable()
    {
        loaded = this;
    }
}
