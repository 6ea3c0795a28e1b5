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
		// Vector3.Angle is unsigned, 0 to 180; the x check below spreads it over 0 to 360.
		float num = Vector3.Angle(normal, Vector2.up);
		if (type != rotType.type1)
		{
			num = 0f - num;
		}
		if (normal.x > 0f)
		{
			num = 360f - num;
		}
		ParticleSystem[] array = systemWithSheet;
		foreach (ParticleSystem particleSystem in array)
		{
			if (particleSystem != null)
			{
				ParticleSystem.MainModule main = particleSystem.main;
				// startRotation is in radians.
				main.startRotation = num * ((float)Mathf.PI / 180f);
			}
		}
	}
}
