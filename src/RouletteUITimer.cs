using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The roulette countdown holder in the menu; img is the plate that is shown while the wheel waits.
/// </summary>
public class RouletteUITimer : MonoBehaviour
{
    public Image img;
}
