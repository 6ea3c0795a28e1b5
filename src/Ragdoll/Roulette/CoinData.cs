/*
 * ScriptableObject holding one ads-shown counter that starts at zero.
 */
using UnityEngine;

namespace Ragdoll.Roulette
{
    internal class CoinData : ScriptableObject
    {
        [SerializeField] internal int ShowedAds = 0;
    }
}
