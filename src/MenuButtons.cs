using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main menu's own buttons: the two play modes, the hero store and the daily bonus.
/// </summary>
public class MenuButtons : MonoBehaviour
{
    public Button playSingle;
    public Button playOnline;
    public Button openStore;
    public Button closeStore;
    public Button bonus;
}
