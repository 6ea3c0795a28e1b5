/*
 * Serializable data holder with four edge floats, the Min, Max and Pivot vectors, and a
 * useCurrentSetup flag.
 */
using System;
using UnityEngine;

[Serializable]
public class Element
{
	public bool useCurrentSetup;

	public float Left;

	public float Top;

	public float Right;

	public float Bottom;

	public Vector2 Min;

	public Vector2 Max;

	public Vector2 Pivot;
}
