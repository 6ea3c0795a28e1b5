/*
 * Asset holding the jet sprite prefab with its local placement, and the amoeba prefab taken from
 * the pool by Boost.
 */
using UnityEngine;

namespace Ragdoll.Boosts
{
    [CreateAssetMenu()]
    internal class BoostsPropertyes : ScriptableObject
    {
        [Header("Jet Boost")]
        [SerializeField] internal RectTransform JetSpritePrefab;

        [SerializeField] internal Vector3 JetSpritePrefabLocalPosition = Vector3.zero;
        [SerializeField] internal Vector3 JetSpritePrefabScale = Vector3.one;

        [Header("Amoeba")]
        [SerializeField] internal SuperAmeba amoeba;

    }
}
