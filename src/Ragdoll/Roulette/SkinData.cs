using System;
using UnityEngine;

namespace Ragdoll.Roulette
{
    /// <summary>
    /// Saved progress record used by the roulette mod. The purchase date is kept as ticks, since
    /// the serializer skips DateTime.
    /// </summary>
    internal class SkinData : ScriptableObject
    {
        [SerializeField] internal int ShowedAds = 0;
        [SerializeField] long lastCharacterPurchaseTicks;

        internal DateTime DateOfTheLastCharacterPurchase
        {
            get { return new DateTime(lastCharacterPurchaseTicks); }
            set { lastCharacterPurchaseTicks = value.Ticks; }
        }
    }
}
