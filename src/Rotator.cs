/*
 * Spins the object about its local Z axis at rotSpeed degrees per second, stepped once per physics
 * update.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
	public float rotSpeed;

	private void FixedUpdate()
	{
		base.transform.Rotate(0f, 0f, rotSpeed * Time.fixedDeltaTime);
	}
}
