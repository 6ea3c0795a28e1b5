/*
 * Marks its linked grid node blocked while solid colliders on the grid's triggerLayers are inside
 * its trigger box, and open again when the last one leaves.
 */
using System.Collections.Generic;
using UnityEngine;
namespace ArtificialIntelligence.Path
{
    internal class NodeTrigger : MonoBehaviour
    {
        [SerializeField]
        internal Node node;
        [SerializeField]
        internal Grid grid;
        // The solid colliders now inside; the node opens when the last one leaves.
        readonly HashSet<Collider2D> solidsInside = new HashSet<Collider2D>();

        /// <summary>
        /// Bit test: a collider on layer 8 passes only if bit 256 is set in triggerLayers. While
        /// node is null, nothing counts.
        /// </summary>
        bool IsLayerEnter(Collider2D other) => grid.triggerLayers == (grid.triggerLayers | (1 << other.gameObject.layer)) && node != null;

        void OnTriggerEnter2D(Collider2D other)
        {
            if (IsLayerEnter(other))
            {
                if(!other.isTrigger && !other.usedByEffector)
                {
                    solidsInside.Add(other);
                    node.walkable = false;
                }
            }
        }

        void OnTriggerExit2D(Collider2D other)
        {
            if (IsLayerEnter(other))
            {
                if (!other.isTrigger && !other.usedByEffector)
                {
                    solidsInside.Remove(other);
                    node.walkable = solidsInside.Count == 0;
                }
            }
        }
    }
}
