/*
 * An animated property that passes each interpolation value to a caller-supplied delegate instead
 * of writing a layout property, so Start and Remove have nothing to do.
 */
using System;

public class SAnimatedCustomProperty : SAnimatedProperty
{
	private Action<float> _customAnim;

	public SAnimatedCustomProperty(Action<float> customAnim, float duration, float delay)
	{
		_customAnim = customAnim;
		base.duration = duration;
		base.delay = delay;
	}

	public override void Start()
	{
	}

	public override void Remove()
	{
	}

	public override void Animate(float lerpValue)
	{
		_customAnim(lerpValue);
	}
}
