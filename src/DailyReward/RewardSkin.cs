/*
 * Icon set for one reward type with amount bands, read by SetupGifts to choose one of three icons.
 */
using System;
using UnityEngine;

namespace DailyReward
{
    [Serializable]
    class RewardSkin
    {
        [SerializeField]
        internal DailyRewardType dailyRewardType;
        [SpaceAttribute(10)]
        [SerializeField]
        internal Sprite slightly;
        /// <summary>
        /// The defaults leave every band unbounded, so any non-negative amount picks slightly.
        /// </summary>
        [SerializeField]
        internal int slightlyMax = Int32.MaxValue;
        [SpaceAttribute(10)]
        [SerializeField]
        internal Sprite normally;
        [SerializeField]
        internal int normallyMin = Int32.MinValue;
        [SerializeField]
        internal int normallyMax = Int32.MaxValue;
        [SpaceAttribute(10)]
        [SerializeField]
        internal Sprite many;
        [SerializeField]
        internal int manyMin = Int32.MinValue;
    }
}
