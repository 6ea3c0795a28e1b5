/*
 * Unity-serialized asset holding a single counter, ShowedAds, which starts at zero.
 */
using UnityEngine;

namespace Ragdoll.Roulette
{
    internal class SoulsData : ScriptableObject
    {
        [SerializeField] internal int ShowedAds = 0;
    }
}
