/*
 * Names the five amounts ShieldUpgradeData.GetValue can return.
 */
namespace Ragdoll.Upgrades
{
    public enum ShieldUpgradeField
    {
        hp,
        resistance,
        damage,
        distance,
        reflect
    }
}
