namespace Ragdoll.Upgrades
{
    /// <summary>
    /// Stored as an integer in saves and assets, so new bonuses belong at the end.
    /// </summary>
    public enum BonusType
    {
        firstAid,
        antiGrav,
        jetPack
    }
}
