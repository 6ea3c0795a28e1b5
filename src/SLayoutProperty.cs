/*
 * Exposes a value through getter and setter delegates, with a per-type Lerp for animating it.
 */
using System;

public abstract class SLayoutProperty<T>
{
    public Func<T> getter;
    public Action<T> setter;

    public SAnimatedProperty<T> animatedProperty;

    public abstract T Lerp(T v0, T v1, float t);

    public T value
    {
        get { return getter(); }
        set
        {
            // Any animation being defined registers this property before the new value is written.
            SLayoutAnimation.AnimationUnderDefinition()?.SetupPropertyAnim(this);
            setter(value);
        }
    }
}
