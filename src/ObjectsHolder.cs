using System;
using UnityEngine;

/// <summary>
/// The variants of one UI element for each screen format; ScreenFormatUI shows the one that fits.
/// </summary>
[Serializable]
public class ObjectsHolder
{
    public GameObject tablet;
    public GameObject wide;
    public GameObject ultraWide;
}
