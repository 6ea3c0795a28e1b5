namespace Ragdoll.Roulette
{
    /// <summary>
    /// Prize groups of the wheel. The names are part of the save folders (PathsAndNames), so they
    /// must not be renamed.
    /// </summary>
    public enum GroupType
    {
        coins,
        souls,
        energy,
        skins,
        premium,
        epickSkinsAndLevelPacks
    }
}
