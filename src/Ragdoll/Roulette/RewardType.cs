namespace Ragdoll.Roulette
{
    /// <summary>
    /// What a single prize gives. The name is part of the item's save-file name.
    /// </summary>
    public enum RewardType
    {
        coins,
        souls,
        energy,
        skins,
        premium,
        levelPacks
    }
}
