using UnityEngine;
namespace ArtificialIntelligence.Path
{
    // A found path the bot follows: its look points, and one turn line per point, drawn turnDst
    // before the point so the bot turns toward the next point early. The last line lies on the
    // last point and ends the path.
    internal class APath
    {
        internal readonly Vector3[] lookPoints;
        internal readonly Line[] turnBoundaries;
        internal readonly int finishLineIndex;

        internal APath(Vector3[] waypoints, Vector3 startPos, float turnDst, float stoppingDst)
        {
            lookPoints = waypoints;
            turnBoundaries = new Line[lookPoints.Length];
            finishLineIndex = turnBoundaries.Length - 1;
            Vector2 previousPoint = startPos;
            for (int i = 0; i < lookPoints.Length; i++)
            {
                Vector2 currentPoint = lookPoints[i];
                Vector2 dirToCurrentPoint = (currentPoint - previousPoint).normalized;
                // A turn line never moves back past the previous one, so short legs still end
                // on their own point.
                float turnDistance = Mathf.Min(turnDst, Vector2.Distance(currentPoint, previousPoint));
                Vector2 turnBoundaryPoint = i == finishLineIndex ? currentPoint : currentPoint - dirToCurrentPoint * turnDistance;
                turnBoundaries[i] = new Line(turnBoundaryPoint, previousPoint - dirToCurrentPoint);
                previousPoint = turnBoundaryPoint;
            }
        }

        internal void DrawWithGizmos()
        {
            Gizmos.color = Color.black;
            foreach (Vector3 p in lookPoints)
            {
                Gizmos.DrawCube(p, Vector3.one * 0.3f);
            }
            Gizmos.color = Color.white;
            foreach (Line l in turnBoundaries)
            {
                l.DrawWithGizmos(2f);
            }
        }
    }
}
