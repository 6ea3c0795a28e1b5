namespace Ragdoll.Upgrades
{
    /// <summary>
    /// Stored as an integer in saves and assets, so new shields belong at the end.
    /// </summary>
    public enum ShieldType
    {
        basic,
        mirror,
        shock,
        thorns
    }
}
