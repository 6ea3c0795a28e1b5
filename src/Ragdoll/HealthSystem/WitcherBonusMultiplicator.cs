namespace Ragdoll.HealthSystem
{
    // Boosts and shields last longer on the Witcher: their work time is multiplied by this bonus.
    internal class WitcherBonusMultiplicator
    {
        private const float witcherBonus = 1.5f;

        internal float HeraltBonus(Health health)
        {
            if (health != null && health.specials != null && health.specials.specialType == SpecialType.Witcher)
                return witcherBonus;
            return 1f;
        }
    }
}
