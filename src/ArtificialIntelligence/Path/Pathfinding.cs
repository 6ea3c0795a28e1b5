using System.Collections.Generic;
using UnityEngine;
namespace ArtificialIntelligence.Path
{
    // A* search over the nodes of a Grid. Terrain and obstacle-proximity penalties add to the
    // cost of stepping onto a node, so paths keep away from walls where they can.
    internal static class Pathfinding
    {
        internal static bool FindPath(Grid grid, Vector3 startPos, Vector3 targetPos, out Vector3[] waypoints)
        {
            waypoints = new Vector3[0];
            Node startNode = grid.NodeFromWorldPoint(startPos);
            Node targetNode = grid.NodeFromWorldPoint(targetPos);
            if (!startNode.walkable || !targetNode.walkable)
            {
                return false;
            }
            //open set sorted by fCost, closed set of visited nodes
            Heap<Node> openSet = new Heap<Node>(grid.MaxSize);
            HashSet<Node> closedSet = new HashSet<Node>();
            startNode.gCost = 0;
            startNode.hCost = GetDistance(startNode, targetNode);
            startNode.parent = null;
            openSet.Add(startNode);
            while (openSet.Count > 0)
            {
                Node currentNode = openSet.RemoveFirst();
                closedSet.Add(currentNode);
                if (currentNode == targetNode)
                {
                    waypoints = RetracePath(startNode, targetNode);
                    // Start and target in one node give no waypoint, and nothing to follow.
                    return waypoints.Length > 0;
                }
                foreach (Node neighbour in grid.GetNeighbours(currentNode))
                {
                    if (!neighbour.walkable || closedSet.Contains(neighbour))
                    {
                        continue;
                    }
                    int newCostToNeighbour = currentNode.gCost + GetDistance(currentNode, neighbour) + neighbour.movementPenalty;
                    // Nodes left from an earlier search carry stale costs, so a node not yet in
                    // this open set is always taken.
                    bool inOpenSet = openSet.Contains(neighbour);
                    if (newCostToNeighbour < neighbour.gCost || !inOpenSet)
                    {
                        neighbour.gCost = newCostToNeighbour;
                        neighbour.hCost = GetDistance(neighbour, targetNode);
                        neighbour.parent = currentNode;
                        if (!inOpenSet)
                        {
                            openSet.Add(neighbour);
                        }
                        else
                        {
                            openSet.UpdateItem(neighbour);
                        }
                    }
                }
            }
            return false;
        }

        // Walks the parents back from the target and keeps only the nodes where the direction
        // changes, plus the target itself.
        static Vector3[] RetracePath(Node startNode, Node endNode)
        {
            List<Vector3> waypoints = new List<Vector3>();
            Vector2 directionOld = Vector2.zero;
            Node currentNode = endNode;
            while (currentNode != startNode)
            {
                Node parent = currentNode.parent;
                Vector2 directionNew = new Vector2(parent.gridX - currentNode.gridX, parent.gridY - currentNode.gridY);
                if (currentNode == endNode || directionNew != directionOld)
                {
                    waypoints.Add(currentNode.worldPosition);
                }
                directionOld = directionNew;
                currentNode = parent;
            }
            waypoints.Reverse();
            return waypoints.ToArray();
        }

        // Grid distance in tenths: 10 a straight step, 14 a diagonal one.
        static int GetDistance(Node nodeA, Node nodeB)
        {
            int dstX = Mathf.Abs(nodeA.gridX - nodeB.gridX);
            int dstY = Mathf.Abs(nodeA.gridY - nodeB.gridY);
            if (dstX > dstY)
            {
                return 14 * dstY + 10 * (dstX - dstY);
            }
            return 14 * dstX + 10 * (dstY - dstX);
        }
    }
}
