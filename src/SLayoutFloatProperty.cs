/*
 * Unclamped linear float interpolation, e.g. v0=2, v1=6, t=0.5 gives 4.
 */
using UnityEngine;

public class SLayoutFloatProperty : SLayoutProperty<float>
{
    public override float Lerp(float v0, float v1, float t)
    {
        return v0 + t * (v1 - v0);
    }
}
