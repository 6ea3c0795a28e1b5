/*
 * Keeps per-aspect layouts for RectTransforms. Each UIElement pairs a RectTransform with three
 * saved profiles (tablet, wide, ultra-wide), and its Set methods copy the transform's current
 * anchors, pivot and offsets into one profile; the reseter's Get methods do that for every
 * element. On Awake the reseter picks a profile by screen aspect and writes it back to each
 * transform, while the Position methods force one profile whatever the screen. A profile is
 * applied only when its useCurrentSetup flag is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UIElement
{
    public string Description;
    public RectTransform UI;
    public WideElement wide;
    public UltraWideElement ultraWide;
    public TabElement tab;

    /// <summary>
    /// Right and Top are stored negated so insets read as positive: offsetMax (-20, -10) saves
    /// Right 20 and Top 10, and SetElementRT negates them back.
    /// </summary>
    public void SetUltraWide()
    {
        ultraWide.Min = UI.anchorMin;
        ultraWide.Max = UI.anchorMax;
        ultraWide.Pivot = UI.pivot;
        ultraWide.Left = UI.offsetMin.x;
        ultraWide.Bottom = UI.offsetMin.y;
        ultraWide.Right = -UI.offsetMax.x;
        ultraWide.Top = -UI.offsetMax.y;
    }
    public void SetWide()
    {
        wide.Min = UI.anchorMin;
        wide.Max = UI.anchorMax;
        wide.Pivot = UI.pivot;
        wide.Left = UI.offsetMin.x;
        wide.Bottom = UI.offsetMin.y;
        wide.Right = -UI.offsetMax.x;
        wide.Top = -UI.offsetMax.y;
    }
    public void SetTablet()
    {
        tab.Min = UI.anchorMin;
        tab.Max = UI.anchorMax;
        tab.Pivot = UI.pivot;
        tab.Left = UI.offsetMin.x;
        tab.Bottom = UI.offsetMin.y;
        tab.Right = -UI.offsetMax.x;
        tab.Top = -UI.offsetMax.y;
    }
}

public class UIElementsReseter : MonoBehaviour
{
    [SerializeField]
    private List<UIElement> elements = new List<UIElement>();

    void Awake()
    {
        if (elements != null && elements.Count > 0)
        {
            foreach (var element in elements)
            {
                if (element != null)
                {
                    SetElementRT(element.UI, GetElementForCurrent(element));
                }
            }
        }
    }

    /// <summary>
    /// Leaves the transform untouched when the profile's useCurrentSetup is false, so an unset
    /// profile keeps the current layout.
    /// </summary>
    void SetElementRT(RectTransform rt, Element el)
    {
        if (el.useCurrentSetup)
        {
            rt.anchorMin = new Vector2(el.Min.x, el.Min.y);
            rt.anchorMax = new Vector2(el.Max.x, el.Max.y);
            rt.pivot = el.Pivot;
            rt.offsetMin = new Vector2(el.Left, el.Bottom);
            rt.offsetMax = new Vector2(-el.Right, -el.Top);
        }
    }

    /// <summary>
    /// Uses the same aspect buckets as UIScaler: tab for 4:3 up to 16:9, wide up to 7:3, and
    /// ultraWide otherwise.
    /// </summary>
    Element GetElementForCurrent(UIElement element)
    {
        // For example 2048x1536 gives 1.33 and the tablet profile, 2400x1080 gives 2.22 and wide,
        // and 2560x1080 gives 2.37 and ultraWide; portrait screens such as 1080x1920 (0.56) fall
        // below 4/3 and also get ultraWide.
        if (GetAspect() >= 4 / 3f && GetAspect() < 16 / 9f)
        {
            return element.tab;
        }
        else if (GetAspect() >= 16 / 9f && GetAspect() < 7 / 3f)
        {
            return element.wide;
        }
        else
        {
            return element.ultraWide;
        }
    }

    float GetAspect()
    {
        float w = Screen.width;
        float h = Screen.height;

        return w / h;
    }

    /// <summary>
    /// Overwrites the wide profile of every element with its transform's current layout.
    /// </summary>
    public void GetElementWide()
    {
        foreach (var el in elements) el.SetWide();
    }
    public void GetElementUltrawide()
    {
        foreach (var el in elements) el.SetUltraWide();
    }
    public void GetElementTablet()
    {
        foreach (var el in elements) el.SetTablet();
    }
    public void PositionWide()
    {
        if (elements != null && elements.Count > 0)
        {
            foreach (var element in elements)
            {
                if (element != null)
                {
                    SetElementRT(element.UI, element.wide);
                }
            }
        }
    }

    public void PositionUltraWide()
    {
        if (elements != null && elements.Count > 0)
        {
            foreach (var element in elements)
            {
                if (element != null)
                {
                    SetElementRT(element.UI, element.ultraWide);
                }
            }
        }
    }

    public void PositionTablet()
    {
        if (elements != null && elements.Count > 0)
        {
            foreach (var element in elements)
            {
                if (element != null)
                {
                    SetElementRT(element.UI, element.tab);
                }
            }
        }
    }
}
