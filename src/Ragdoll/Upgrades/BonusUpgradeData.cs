using System;
using UnityEngine;
using Newtonsoft.Json;

namespace Ragdoll.Upgrades
{
    /// <summary>
    /// Saved upgrade amounts of one bonus type: extra work time for boosts, extra hit points for first aid.
    /// </summary>
    [Serializable]
    public class BonusUpgradeData
    {
        [JsonProperty]
        public BonusType type;
        [JsonProperty]
        [SerializeField]
        private float time;
        [JsonProperty]
        [SerializeField]
        private float hitPointAid;

        [JsonIgnore]
        public float Time => time;
        [JsonIgnore]
        public float HitPointAid => hitPointAid;
    }
}
