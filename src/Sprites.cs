/*
 * A serializable group of six sprites for the wide, ultra-wide and tab layouts, in a plain and a
 * premium version.
 */
using System;

[Serializable]
public class Sprites
{
    public UnityEngine.Sprite wide;
    public UnityEngine.Sprite ultraWide;
    public UnityEngine.Sprite tab;

    public UnityEngine.Sprite premiumWide;
    public UnityEngine.Sprite premiumUltraWide;
    public UnityEngine.Sprite premiumTab;
}
