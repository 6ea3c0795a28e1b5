/*
 * One bonus upgrade tier: the list of fields it changes.
 */
using System;
using System.Collections.Generic;

namespace Ragdoll.Upgrades
{
    [Serializable]
    public struct BonusUpgradeTier
    {
        public List<BonusUpgradeFieldData> fields;
    }
}
