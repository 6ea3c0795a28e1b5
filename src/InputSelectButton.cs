using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One control-scheme button of the settings panel: the scheme it selects, its button, the
/// animation shown while choosing and the image that gets the selected background.
/// </summary>
[Serializable]
public class InputSelectButton
{
    public InputType type;
    public Button button;
    public Animator anim;
    public Image image;
}
