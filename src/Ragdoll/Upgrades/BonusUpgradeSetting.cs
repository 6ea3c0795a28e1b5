/*
 * Upgrade data of one bonus type, as three fixed tiers.
 */
using System;

namespace Ragdoll.Upgrades
{
    [Serializable]
    public struct BonusUpgradeSetting
    {
        public BonusType type;
        public BonusUpgradeTier tier1;
        public BonusUpgradeTier tier2;
        public BonusUpgradeTier tier3;
    }
}
