/*
 * Builds a small A* level with one wall and checks that a path is found over the wall, that no
 * path is found to a point inside it, that a walker following the turn lines of the resulting
 * APath ends at the goal, and that the node heap hands nodes back in rising cost. Every test first
 * calls BuildLevel, which resets the engine and registers the layer names so that the grid's
 * "Obstacle" mask and the wall's layer are the same layer.
 */
using ArtificialIntelligence.Path;
using Ragdoll.Settings;
using UnityEngine;
using Xunit;
using Grid = ArtificialIntelligence.Path.Grid;

public class PathTests
{
    /// <summary>
    /// Both points lie in the bottom row, on either side of the wall, so any path between them must
    /// climb over it.
    /// </summary>
    static readonly Vector3 Start = new Vector3(-3.5f, -2.5f), Goal = new Vector3(3.5f, -2.5f);

    // A bot level's A* grid: 10 x 6 unit cells round the origin, and a wall on the "Obstacle"
    // layer standing in column 5 from the floor up to y 0.8, so only rows 4 and 5 pass it.
    static Grid BuildLevel()
    {
        Engine.Reset();
        // Each name's position in the list is its layer number, so "Obstacle" becomes layer 8; the
        // null entries leave those layers unnamed.
        Engine.SetLayers("Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Obstacle");
        // The flag is raised only while Build runs and is cleared right after, so the components
        // built inside see it set and later tests start with it cleared.
        StaticSettings.IsThisGameThisBot = true;
        Grid grid = null;
        Engine.Build(() =>
        {
            var wall = new GameObject("Wall");
            wall.layer = LayerMask.NameToLayer("Obstacle");
            // Centred at y -1.1 with height 3.8, the wall spans y -3.0 to 0.8 and x 0.4 to 0.6,
            // all inside column 5, which covers x 0 to 1.
            wall.transform.position = new Vector3(0.5f, -1.1f);
            wall.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 3.8f);
            grid = new GameObject("A*").AddComponent<Grid>();
            grid.unwalkableMask = LayerMask.GetMask("Obstacle");
            grid.gridWorldSize = new Vector2(10f, 6f);
            // A radius of 0.5 gives one-unit cells, so the 10 x 6 area becomes 10 x 6 nodes.
            grid.nodeRadius = 0.5f;
            grid.walkableRegions = new Grid.TerrainType[0];
        });
        StaticSettings.IsThisGameThisBot = false;
        return grid;
    }

    [Fact]
    public void PathGoesOverTheWall()
    {
        var grid = BuildLevel();

        Assert.True(Pathfinding.FindPath(grid, Start, Goal, out Vector3[] waypoints));

        // The point (0.5, 0.5) is the centre of row 3 in column 5, which the wall reaches up to
        // 0.8, so that node must be blocked.
        Assert.False(grid.NodeFromWorldPoint(new Vector3(0.5f, 0.5f)).walkable);
        Assert.Equal(Goal, waypoints[waypoints.Length - 1]);
        // The check starts from Start, so the first leg is tested as well.
        Vector3 from = Start;
        foreach (Vector3 to in waypoints)
        {
            // Every waypoint must be on a walkable node. For the gap check below: a leg from
            // (-1.5, -2.5) to (1.5, 2.5) reaches x 0.5 at t = 2/3, where y ≈ 0.83, which is under
            // the row-4 centre of 1.5, so that leg would fail.
            Assert.True(grid.NodeFromWorldPoint(to).walkable);
            // The straight leg that crosses the wall's column does so in the gap.
            if (from.x <= 0.5f && to.x >= 0.5f && to.x > from.x)
                Assert.True(Mathf.Lerp(from.y, to.y, (0.5f - from.x) / (to.x - from.x)) >= 1.5f - 0.001f);
            from = to;
        }
    }

    [Fact]
    public void NoPathToAWalledInPoint()
    {
        var grid = BuildLevel();

        // (0.5, -2.5) is in the wall's column in the bottom row, so the goal node is unwalkable
        // and FindPath returns false.
        Assert.False(Pathfinding.FindPath(grid, Start, new Vector3(0.5f, -2.5f), out _));
    }

    [Fact]
    public void WalkerCrossesEachTurnLineAndStopsAtTheEnd()
    {
        var grid = BuildLevel();
        Pathfinding.FindPath(grid, Start, Goal, out Vector3[] waypoints);
        var path = new APath(waypoints, Start, 2f, 25f);

        // As Bot.FollowPath: head for the current look point, take the next once its line is crossed.
        Vector2 position = Start;
        int pathIndex = 0, steps = 0;
        // The 1000-step cap stops a walker that never reaches the finish line, so the asserts
        // below fail instead of the loop hanging.
        while (steps++ < 1000)
        {
            // The crossing is tested before each move, so reaching the finish line breaks out with
            // the position left where it crossed.
            if (path.turnBoundaries[pathIndex].HasCrossedLine(position))
            {
                if (pathIndex == path.finishLineIndex)
                    break;
                pathIndex++;
            }
            position = Vector2.MoveTowards(position, path.lookPoints[pathIndex], 0.05f);
        }

        Assert.Equal(path.finishLineIndex, pathIndex);
        Assert.True(Vector2.Distance(position, Goal) < 0.1f);
    }

    [Fact]
    public void HeapGivesTheCheapestNodeFirst()
    {
        var heap = new Heap<Node>(5);
        // Only gCost is set, and the test expects fCost to come back equal to it, so the expected
        // order is the gCosts sorted.
        foreach (int cost in new[] { 30, 10, 50, 20, 40 })
            heap.Add(new Node(true, Vector3.zero, 0, 0, 0) { gCost = cost });

        var order = new int[5];
        for (int i = 0; i < 5; i++)
            order[i] = heap.RemoveFirst().fCost;

        Assert.Equal(new[] { 10, 20, 30, 40, 50 }, order);
    }
}
