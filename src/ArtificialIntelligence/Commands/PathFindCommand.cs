using System;
using ArtificialIntelligence.Delegates;
using ArtificialIntelligence.Path;
using UnityEngine;
namespace ArtificialIntelligence.Commands
{
    // Searches a path from the bot to the target point on the level's grid and answers at once.
    // Without a built grid (not a bot game) there is nothing to search, and the failure is called.
    internal class PathFindCommand
    {
        internal PathFindCommand(Bot bot, Vector3 target, PathCallback onPathFound, Action onFailure)
        {
            if (bot.grid == null || bot.grid.grid == null)
            {
                onFailure();
                return;
            }
            bool success = Pathfinding.FindPath(bot.grid, bot.transform.position, target, out Vector3[] waypoints);
            onPathFound(waypoints, success);
        }
    }
}
