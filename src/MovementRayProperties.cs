using System;

// A pair of rays cast by CrabController: from originOffsetY up the body and distanceFromCenter
// to each side, rayLength long.
[Serializable]
public class MovementRayProperties
{
    public float originOffsetY;
    public float distanceFromCenter;
    public float rayLength;
}
