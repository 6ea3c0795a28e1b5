/*
 * Serializable sprites for fist, aim and fire, plus the fire Image.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public struct InputImages
{
    public Sprite fist;
    public Sprite aim;
    public Sprite fire;
    public Sprite fistButton;
    public Image fireImage;
}
