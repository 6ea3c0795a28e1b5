/// <summary>
/// Base for one timed animation: a delay and a duration, plus hooks to start, remove and
/// interpolate.
/// </summary>
public abstract class SAnimatedProperty
{
	public float delay;

	public float duration;

	public abstract void Start();

	public abstract void Remove();

	public abstract void Animate(float lerpValue);
}
