using UnityEngine;
namespace ArtificialIntelligence.Delegates
{
    // Answer of a path request: the waypoints, and whether a path was found.
    internal delegate void PathCallback(Vector3[] waypoints, bool pathSuccessful);
}
