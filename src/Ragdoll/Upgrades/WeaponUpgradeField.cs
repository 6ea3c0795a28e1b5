/*
 * Weapon stats an upgrade can change, from damage to crabSpeed.
 */
namespace Ragdoll.Upgrades
{
    public enum WeaponUpgradeField
    {
        damage,
        rate,
        distance,
        spread,
        extraShot,
        bulletLifeTime,
        cooldown,
        extraBurst,
        crabSpeed
    }
}
