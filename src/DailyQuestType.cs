/// <summary>
/// Stored as an integer, so reordering the categories reassigns quests that are already saved.
/// </summary>
public enum DailyQuestType
{
    retention,       //Retention
    monetization,    //Monetization
    viral            //Viral propaganda
}
