namespace Ragdoll.Roulette
{
    /// <summary>
    /// Tier of a prize. The table calls the normal tier usual and the wheel calls it common; both
    /// names are one value.
    /// </summary>
    public enum ItemType
    {
        usual,
        common = usual,
        rare
    }
}
