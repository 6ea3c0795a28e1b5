/*
 * Newtonsoft reads and writes the private amounts through JsonProperty, while the JsonIgnore
 * getters expose them read-only and keep them out of the JSON. SerializeField also lets Unity
 * serialize the amounts. GetValue picks one amount by ShieldUpgradeField.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

namespace Ragdoll.Upgrades
{
    /// <summary>
    /// Saved upgrade amounts of one shield type; each is added to the shield's BoostData value.
    /// </summary>
    [Serializable]
    public class ShieldUpgradeData
    {
        [JsonProperty]
        public ShieldType type;
        [JsonProperty]
        [SerializeField]
        private float hp;
        [JsonProperty]
        [SerializeField]
        private float resistance;
        [JsonProperty]
        [SerializeField]
        private float damage;
        [JsonProperty]
        [SerializeField]
        private float distance;
        [JsonProperty]
        [SerializeField]
        private float reflect;
        /// <summary>
        /// level and currentTier are internal without SerializeField, so only the JSON keeps them.
        /// </summary>
        [JsonProperty]
        internal int level;
        [JsonProperty]
        internal int currentTier;

        [JsonIgnore]
        public float Hp => hp;
        [JsonIgnore]
        public float Resistance => resistance;
        [JsonIgnore]
        public float Damage => damage;
        [JsonIgnore]
        public float Distance => distance;
        [JsonIgnore]
        public float Reflect => reflect;

        internal float GetValue(ShieldUpgradeField field)
        {
            switch (field)
            {
                case ShieldUpgradeField.hp: return hp;
                case ShieldUpgradeField.resistance: return resistance;
                case ShieldUpgradeField.damage: return damage;
                case ShieldUpgradeField.distance: return distance;
                case ShieldUpgradeField.reflect: return reflect;
                // A value outside the enum adds nothing, as 0.
                default: return 0;
            }
        }
    }
}
