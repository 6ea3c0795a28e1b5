/*
 * Animates one typed layout property from start to the value the property held when Start ran,
 * reusing instances through a per-type pool. Create pops or allocates an instance and links it
 * both ways with the property. Start captures the current value as end and snaps the property to
 * start. Animate writes the interpolated value.
 */
using System.Collections.Generic;

public class SAnimatedProperty<T> : SAnimatedProperty
{
	public SLayoutProperty<T> property;

	public SLayoutAnimation animation;

	public T start;

	public T end;

	private static Stack<SAnimatedProperty<T>> _reusePool = new Stack<SAnimatedProperty<T>>();

	public override void Start()
	{
		end = property.getter();
		property.setter(start);
	}

	public override void Remove()
	{
		property.animatedProperty = null;
		property = null;
		animation = null;
		start = default(T);
		end = default(T);
		// After Remove the instance must not be touched, because a later Create may hand it to
		// another property.
		_reusePool.Push(this);
	}

	public override void Animate(float lerpValue)
	{
		property.value = property.Lerp(start, end, lerpValue);
	}

	public static SAnimatedProperty<T> Create(float duration, float delay, SLayoutProperty<T> layoutProperty, SLayoutAnimation anim)
	{
		SAnimatedProperty<T> sAnimatedProperty = ((_reusePool.Count <= 0) ? new SAnimatedProperty<T>() : _reusePool.Pop());
		sAnimatedProperty.duration = duration;
		sAnimatedProperty.delay = delay;
		sAnimatedProperty.animation = anim;
		sAnimatedProperty.property = layoutProperty;
		layoutProperty.animatedProperty = sAnimatedProperty;
		return sAnimatedProperty;
	}
}
