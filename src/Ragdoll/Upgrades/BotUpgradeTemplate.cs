using System;

namespace Ragdoll.Upgrades
{
    /// <summary>
    /// The opponent's upgrades for one bot level. A struct, so a level without a template is found as
    /// an entry whose settings are null.
    /// </summary>
    [Serializable]
    public struct BotUpgradeTemplate
    {
        public int level;
        public UpgradesList settings;
    }
}
