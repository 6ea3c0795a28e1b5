/*
 * Asset holding two serialized integers, tries and goods.
 */
using UnityEngine;

namespace Ragdoll.Roulette
{
    class RouletteReward : ScriptableObject
    {
        [SerializeField] internal int tries;
        [SerializeField] internal int goods;
    }
}
