/*
 * Fades the alpha of each material along a shared curve. Each material starts after its own delay,
 * counted in seconds since the game started, and runs at its own timeMod speed. The delay and
 * timeMod arrays are read by the same index as mat. OnDisable resets every material to opaque
 * white.
 */
using UnityEngine;

public class StarsMaterialAnimator : MonoBehaviour
{
    public Material[] mat;
    public AnimationCurve curve;
    public float[] timeMod;
    public float[] delay;

    private void Update()
    {
        for (int i = 0; i < mat.Length; i++)
        {
            if (Time.time > delay[i])
            {
                // Example: with a delay of 2 and a timeMod of 0.5, at time 6 the curve is read at
                // 2.
                mat[i].color = new Color(1, 1, 1, curve.Evaluate((Time.time - delay[i]) * timeMod[i]));
            }
        }
    }

    private void OnDisable()
    {
        foreach (var m in mat)
        {
            m.color = Color.white;
        }
    }
}
