using System;

namespace Ragdoll.Upgrades
{
    /// <summary>
    /// The weapon's own assets, from which the shop reads each stat's value before upgrades.
    /// </summary>
    [Serializable]
    public struct WeaponStartProperties
    {
        public GunObject gunAsset;
        public BulletDestroy bulletDestroy;
        public ExplosionCon explosion;
        public CrabController crab;
        public ImpactEffectsList bulletImpactAsset;
    }
}
