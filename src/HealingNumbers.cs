using UnityEngine;
using UnityEngine.UI;

// The pooled number that pops up over a fighter: a heal (LevelSettings.healEffect) or a hit (damageEffect).
public class HealingNumbers : MonoBehaviour
{
    [SerializeField] private Text number;
    [SerializeField] private string prefix;

    public void SetNumbers(int points)
    {
        number.text = prefix + points;
    }
}
