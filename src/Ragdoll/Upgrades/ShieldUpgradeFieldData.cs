using System;

namespace Ragdoll.Upgrades
{
    /// <summary>
    /// A struct, so a tier's List.Find gives a zero value for a field the tier does not list.
    /// </summary>
    [Serializable]
    public struct ShieldUpgradeFieldData
    {
        public ShieldUpgradeField field;
        public float value;
    }
}
