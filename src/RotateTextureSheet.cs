/*
 * When enabled, turns the stored normal into an angle measured from up and applies it, in radians,
 * as the start rotation of every assigned particle system.
 */
using UnityEngine;

public class RotateTextureSheet : MonoBehaviour
{
	public enum rotType
	{
		type1,
		type2
	}

	public ParticleSystem[] systemWithSheet;

	[HideInInspector]
	public Vector2 normal;

	public rotType type;

	private void OnEnable()
	{
		float angle = Vector3.Angle(normal, Vector2.up);
		if (type != rotType.type1)
		{
			angle = 0f - angle;
		}
		// Angle is unsigned, from 0 to 180, so a normal pointing right is mapped to 360 minus the
		// angle.
		if (normal.x > 0f)
		{
			angle = 360f - angle;
		}
		foreach (ParticleSystem particleSystem in systemWithSheet)
		{
			if (particleSystem != null)
			{
				ParticleSystem.MainModule main = particleSystem.main;
				main.startRotation = angle * (Mathf.PI / 180f);
			}
		}
	}
}
