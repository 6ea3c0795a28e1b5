/*
 * Interpolates Color values per component with Color.Lerp, which clamps t to 0..1.
 */
using UnityEngine;

public class SLayoutColorProperty : SLayoutProperty<Color>
{
    public override Color Lerp(Color v0, Color v1, float t)
    {
        return Color.Lerp(v0, v1, t);
    }
}
