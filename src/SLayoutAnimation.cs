using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One SLayout.Animate call. The action runs at once; every layout property it sets is recorded
/// here and then tweened from its old value to the new one over the duration, on unscaled time, so
/// it also plays while Time.timeScale is 0. The completion runs once at the end, never after Cancel.
/// </summary>
public class SLayoutAnimation
{
    // Frame sums of 1/60 s fall a little short of round durations.
    const float TimeEpsilon = 0.0001f;

    static SLayoutAnimation _animationUnderDefinition;

    static Runner _runner;

    SLayout _owner;
    float _duration;
    float _time;
    int _startFrame;
    Action _completionAction;
    List<SAnimatedProperty> _properties = new List<SAnimatedProperty>();

    internal SLayoutAnimation(float duration, Action animAction, Action completionAction, SLayout owner)
    {
        _owner = owner;
        _duration = duration;
        _completionAction = completionAction;
        _startFrame = Time.frameCount;

        SLayoutAnimation outer = _animationUnderDefinition;
        _animationUnderDefinition = this;
        try
        {
            if (animAction != null)
                animAction();
        }
        catch
        {
            _animationUnderDefinition = outer;
            RemoveProperties();
            throw;
        }
        _animationUnderDefinition = outer;

        // The action left the new values in place: each property keeps them as its end and goes
        // back to its start.
        for (int i = 0; i < _properties.Count; i++)
            _properties[i].Start();

        runningAnimations.Add(this);
    }

    /// <summary>
    /// The animation whose action is running now, or null. Property writes made while ticking go
    /// straight through.
    /// </summary>
    public static SLayoutAnimation AnimationUnderDefinition()
    {
        return _animationUnderDefinition;
    }

    /// <summary>
    /// Called by a property just before the action writes it, while the getter still gives the
    /// old value. A property that another animation is moving is taken over from where it is now.
    /// </summary>
    public void SetupPropertyAnim<T>(SLayoutProperty<T> layoutProperty)
    {
        SAnimatedProperty<T> current = layoutProperty.animatedProperty;
        if (current != null)
        {
            if (current.animation == this)
                return;
            if (current.animation != null)
                current.animation.RemoveProperty(current);
            else
                layoutProperty.animatedProperty = null;
        }
        T start = layoutProperty.getter();
        SAnimatedProperty<T> animatedProperty = SAnimatedProperty<T>.Create(_duration, 0f, layoutProperty, this);
        animatedProperty.start = start;
        _properties.Add(animatedProperty);
    }

    /// <summary>
    /// Stops one property where it is. The animation itself keeps running to its completion.
    /// </summary>
    internal void RemoveProperty(SAnimatedProperty animatedProperty)
    {
        // Remove pools the instance, so it must happen once and only for a property still held here.
        if (_properties.Remove(animatedProperty))
            animatedProperty.Remove();
    }

    internal static bool IsAnimating(SLayout owner)
    {
        if (_runner == null)
            return false;
        List<SLayoutAnimation> animations = _runner.animations;
        for (int i = 0; i < animations.Count; i++)
        {
            if ((object)animations[i]._owner == owner)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Stops every animation this layout started, leaving its properties where they are. The
    /// completions do not run.
    /// </summary>
    internal static void CancelAnimations(SLayout owner)
    {
        if (_runner == null)
            return;
        List<SLayoutAnimation> animations = _runner.animations;
        for (int i = animations.Count - 1; i >= 0; i--)
        {
            if (i < animations.Count && (object)animations[i]._owner == owner)
                animations[i].Cancel();
        }
    }

    void Cancel()
    {
        RemoveProperties();
        if (_runner != null)
            _runner.animations.Remove(this);
    }

    void RemoveProperties()
    {
        for (int i = 0; i < _properties.Count; i++)
            _properties[i].Remove();
        _properties.Clear();
    }

    void Advance(float deltaTime)
    {
        // An animation started during this frame waits for the next one.
        if (_startFrame == Time.frameCount)
            return;

        // The layout that started it is gone: dropped, without the completion.
        if (_owner == null)
        {
            Cancel();
            return;
        }

        _time += deltaTime;
        bool finished = _time + TimeEpsilon >= _duration;
        for (int i = 0; i < _properties.Count; i++)
        {
            SAnimatedProperty animatedProperty = _properties[i];
            float lerpValue = 1f;
            if (!finished && animatedProperty.duration > 0f)
                lerpValue = Mathf.Clamp01((_time - animatedProperty.delay) / animatedProperty.duration);
            animatedProperty.Animate(lerpValue);
        }
        if (!finished)
            return;

        Cancel();
        if (_completionAction != null)
            _completionAction();
    }

    static List<SLayoutAnimation> runningAnimations
    {
        get
        {
            // Made on first use and kept across scene loads; a new one starts empty after the old
            // one was destroyed.
            if (_runner == null)
            {
                GameObject go = new GameObject("SLayoutAnimations");
                go.hideFlags = HideFlags.HideAndDontSave;
                UnityEngine.Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<Runner>();
            }
            return _runner.animations;
        }
    }

    /// <summary>
    /// Advances the running animations once a frame by the unscaled frame time.
    /// </summary>
    class Runner : MonoBehaviour
    {
        internal List<SLayoutAnimation> animations = new List<SLayoutAnimation>();

        void Update()
        {
            float deltaTime = Time.unscaledDeltaTime;
            // A completion may start or cancel animations, so this walks a copy.
            SLayoutAnimation[] current = animations.ToArray();
            for (int i = 0; i < current.Length; i++)
            {
                if (!animations.Contains(current[i]))
                    continue;
                try
                {
                    current[i].Advance(deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
