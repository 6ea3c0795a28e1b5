namespace DailyReward
{
    /// <summary>
    /// What a calendar day gives.
    /// </summary>
    enum DailyRewardType
    {
        Coin,
        Souls,
        Energy,
        Skin,
        Chest
    }
}
