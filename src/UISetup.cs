using System;
using UnityEngine;

/// <summary>
/// The look of the results screen for a win or a loss: backgrounds, platform, header and the aura
/// created behind the hero.
/// </summary>
[Serializable]
public class UISetup
{
    public Sprite BG;
    public Sprite platform;
    public Sprite header;
    public GameObject aura;
}
