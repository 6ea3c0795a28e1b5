using UnityEngine;
namespace ArtificialIntelligence.Path
{
    // A turn line of APath: the line through pointOnLine, square to the way it is approached.
    internal struct Line
    {
        Vector2 pointOnLine;
        //unit direction from the approach side across the line
        Vector2 crossDirection;

        internal Line(Vector2 _pointOnLine, Vector2 pointBeforeLine)
        {
            pointOnLine = _pointOnLine;
            crossDirection = (_pointOnLine - pointBeforeLine).normalized;
        }

        // True once the point has reached the far side of the line, or lies on it.
        internal bool HasCrossedLine(Vector2 point) => Vector2.Dot(point - pointOnLine, crossDirection) >= 0f;

        internal void DrawWithGizmos(float length)
        {
            Vector2 along = new Vector2(-crossDirection.y, crossDirection.x) * length / 2f;
            Gizmos.DrawLine(pointOnLine - along, pointOnLine + along);
        }
    }
}
