/*
 * At Start, swaps the sprite on each listed Image for the tablet, wide or ultra-wide variant that
 * matches the screen aspect, skipping entries whose useScaling is off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class UI
{
    public bool useScaling;
    public Image image;
    public Sprites sprites;
}

public class UIScaler : MonoBehaviour
{
    public List<UI> userInterfaces = new List<UI>();

    void Start()
    {
        if (userInterfaces != null && userInterfaces.Count > 0)
        {
            foreach (var ui in userInterfaces)
            {
                if (ui != null)
                {
                    if (ui.useScaling == true)
                        ui.image.sprite = GetSpriteForCurrent(ui);
                }
            }
        }
    }

    Sprite GetSpriteForCurrent(UI ui)
    {
        // An aspect below 4/3 or from 7/3 up, such as a portrait 0.56 or 2560x1080 at 2.37, falls
        // through to ultraWide; 2400x1080 at 2.22 gets wide.
        if(GetAspect() >= 4/3f && GetAspect() < 16/9f)
        {
            return ui.sprites.tab;
        }
        else if(GetAspect() >= 16/9f && GetAspect() < 7/3f)
        {
            return ui.sprites.wide;
        }
        else
        {
            return ui.sprites.ultraWide;
        }
    }

    float GetAspect()
    {
        float w = Screen.width;
        float h = Screen.height;

        return w / h;
    }

}
