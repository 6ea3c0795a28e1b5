/*
 * ScriptableObject holding a loss count and an ads-shown counter, both starting at zero.
 */
using UnityEngine;

namespace Ragdoll.Roulette
{
    internal class EnergyData : ScriptableObject
    {
        [SerializeField] internal int losesCount = 0;
        [SerializeField] internal int ShowedAds = 0;
    }
}
