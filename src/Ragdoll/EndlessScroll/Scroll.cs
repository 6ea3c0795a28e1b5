/*
 * Component that only holds a serialized list of RectTransforms.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ragdoll.EndlessScroll
{
    internal class Scroll : MonoBehaviour
    {
        [SerializeField] private List<RectTransform> all = new List<RectTransform>();

    }
}
