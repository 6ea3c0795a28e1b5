/*
 * The values a bonus upgrade can change: time and hitPointAid.
 */
namespace Ragdoll.Upgrades
{
    public enum BonusUpgradeField
    {
        time,
        hitPointAid
    }
}
