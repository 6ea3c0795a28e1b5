using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Layout handle of a UI object. scale is the uniform localScale, position the anchoredPosition,
/// width and height the rect size, color the colour of the Graphic (Image, Text) on the same object.
/// Inside an Animate action these properties tween instead of jumping.
/// </summary>
public class SLayout : MonoBehaviour
{
    SLayoutFloatProperty _scaleProperty;
    SLayoutFloatProperty _xProperty;
    SLayoutFloatProperty _yProperty;
    SLayoutFloatProperty _heightProperty;
    SLayoutColorProperty _colorProperty;

    Graphic _graphic;

    public float scale
    {
        get { InitProperties(); return _scaleProperty.value; }
        set { InitProperties(); _scaleProperty.value = value; }
    }

    public Vector2 position
    {
        get { InitProperties(); return new Vector2(_xProperty.value, _yProperty.value); }
        set
        {
            InitProperties();
            _xProperty.value = value.x;
            _yProperty.value = value.y;
        }
    }

    public float width
    {
        get { return rectTransform.rect.width; }
    }

    public float height
    {
        get { InitProperties(); return _heightProperty.value; }
        set { InitProperties(); _heightProperty.value = value; }
    }

    /// <summary>
    /// Without a Graphic on the object this reads white and writes nothing.
    /// </summary>
    public Color color
    {
        get { InitProperties(); return _colorProperty.value; }
        set { InitProperties(); _colorProperty.value = value; }
    }

    /// <summary>
    /// True while an animation this layout started runs, or while any of its properties is being
    /// tweened by another layout's animation.
    /// </summary>
    public bool isAnimating
    {
        get
        {
            InitProperties();
            return SLayoutAnimation.IsAnimating(this)
                || _scaleProperty.animatedProperty != null
                || _xProperty.animatedProperty != null
                || _yProperty.animatedProperty != null
                || _heightProperty.animatedProperty != null
                || _colorProperty.animatedProperty != null;
        }
    }

    public SLayoutAnimation Animate(float duration, Action animAction)
    {
        return Animate(duration, animAction, null);
    }

    /// <summary>
    /// Runs animAction at once and tweens every layout property it set from the old value to the
    /// new one over duration seconds of unscaled time; completeAction (may be null) runs at the end.
    /// </summary>
    public SLayoutAnimation Animate(float duration, Action animAction, Action completeAction)
    {
        return new SLayoutAnimation(duration, animAction, completeAction, this);
    }

    /// <summary>
    /// Stops the animations of this layout where they are. Their completions never run.
    /// </summary>
    public void CancelAnimations()
    {
        SLayoutAnimation.CancelAnimations(this);
        InitProperties();
        CancelProperty(_scaleProperty);
        CancelProperty(_xProperty);
        CancelProperty(_yProperty);
        CancelProperty(_heightProperty);
        CancelProperty(_colorProperty);
    }

    static void CancelProperty<T>(SLayoutProperty<T> property)
    {
        SAnimatedProperty<T> animatedProperty = property.animatedProperty;
        if (animatedProperty == null)
            return;
        if (animatedProperty.animation != null)
            animatedProperty.animation.RemoveProperty(animatedProperty);
        else
            property.animatedProperty = null;
    }

    RectTransform rectTransform
    {
        get { return (RectTransform)transform; }
    }

    Graphic graphic
    {
        get
        {
            if (_graphic == null)
                _graphic = GetComponent<Graphic>();
            return _graphic;
        }
    }

    void InitProperties()
    {
        // Built on first use, so a layout works before its Awake (on an inactive object). A copy made
        // by Instantiate starts with the original's property objects, which still point at the
        // original, so it builds its own.
        if (_scaleProperty != null && _scaleProperty.getter.Target == (object)this)
            return;
        _scaleProperty = new SLayoutFloatProperty { getter = GetScale, setter = SetScale };
        _xProperty = new SLayoutFloatProperty { getter = GetX, setter = SetX };
        _yProperty = new SLayoutFloatProperty { getter = GetY, setter = SetY };
        _heightProperty = new SLayoutFloatProperty { getter = GetHeight, setter = SetHeight };
        _colorProperty = new SLayoutColorProperty { getter = GetColor, setter = SetColor };
    }

    float GetScale()
    {
        return transform.localScale.x;
    }

    void SetScale(float value)
    {
        transform.localScale = new Vector3(value, value, value);
    }

    float GetX()
    {
        return rectTransform.anchoredPosition.x;
    }

    void SetX(float value)
    {
        Vector2 anchoredPosition = rectTransform.anchoredPosition;
        anchoredPosition.x = value;
        rectTransform.anchoredPosition = anchoredPosition;
    }

    float GetY()
    {
        return rectTransform.anchoredPosition.y;
    }

    void SetY(float value)
    {
        Vector2 anchoredPosition = rectTransform.anchoredPosition;
        anchoredPosition.y = value;
        rectTransform.anchoredPosition = anchoredPosition;
    }

    float GetHeight()
    {
        return rectTransform.rect.height;
    }

    void SetHeight(float value)
    {
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, value);
    }

    Color GetColor()
    {
        Graphic g = graphic;
        return g != null ? g.color : Color.white;
    }

    void SetColor(Color value)
    {
        Graphic g = graphic;
        if (g != null)
            g.color = value;
    }
}
