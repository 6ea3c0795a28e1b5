/*
 * ScriptableObject holding the last online play date and an ads-shown counter.
 */
using System;
using UnityEngine;

namespace Ragdoll.Roulette
{
    internal class EliteGiftsData : ScriptableObject
    {
        [SerializeField] internal DateTime LastOnlinePlayDate;
        [SerializeField] internal int ShowedAds = 0;
    }
}
