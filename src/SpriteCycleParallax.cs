/*
 * Each frame, drives the SpriteCycle on the same object from a target, which is the main camera
 * unless one is set. The target's x times factor.x becomes the scroll position, and its y times
 * factor.y becomes the object's local height.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(SpriteCycle))]
public class SpriteCycleParallax : MonoBehaviour
{
	public Transform target;

	public Vector2 factor;

	private SpriteCycle spriteCicle;

	private void Awake()
	{
		spriteCicle = GetComponent<SpriteCycle>();
	}

	private void Start()
	{
		// The main camera is used only when no target was assigned.
		if (!target && Camera.main)
			target = Camera.main.transform;
	}

	private void Update()
	{
		if (target && spriteCicle)
		{
			spriteCicle.position = target.position.x * factor.x;

			Vector3 pos = transform.localPosition;
			pos.y = target.position.y * factor.y;
			transform.localPosition = pos;
		}
	}
}
