/*
 * Interpolates float angles along the shortest arc, wrapping at 360 degrees.
 */
using UnityEngine;

public class SLayoutAngleProperty : SLayoutProperty<float>
{
    public override float Lerp(float v0, float v1, float t)
    {
        // LerpAngle clamps t to 0..1.
        return Mathf.LerpAngle(v0, v1, t);
    }
}
