using UnityEngine;
namespace ArtificialIntelligence.Path
{
    // One cell of the pathfinding grid, with the A* costs of the current search.
    internal class Node : IHeapItem<Node>
    {
        internal bool walkable;
        internal Vector3 worldPosition;
        internal int gridX;
        internal int gridY;
        internal int movementPenalty;
        //cost from the start node
        internal int gCost;
        //estimated cost to the target node
        internal int hCost;
        internal Node parent;
        int heapIndex;

        internal Node(bool _walkable, Vector3 _worldPos, int _gridX, int _gridY, int _penalty)
        {
            walkable = _walkable;
            worldPosition = _worldPos;
            gridX = _gridX;
            gridY = _gridY;
            movementPenalty = _penalty;
        }

        internal int fCost { get { return gCost + hCost; } }

        public int HeapIndex { get { return heapIndex; } set { heapIndex = value; } }

        // The cheaper node ranks higher, so the heap root is the node with the lowest fCost; on
        // a tie, the one closer to the target.
        public int CompareTo(Node nodeToCompare)
        {
            int compare = fCost.CompareTo(nodeToCompare.fCost);
            if (compare == 0)
            {
                compare = hCost.CompareTo(nodeToCompare.hCost);
            }
            return -compare;
        }
    }
}
