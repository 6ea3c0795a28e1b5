using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tutorial's skip button: marks the tutorials as done and goes to the menu.
/// </summary>
[RequireComponent(typeof(Button))]
public class SkipButton : MonoBehaviour
{
    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(Skip);
    }

    void Skip()
    {
        PlayerGlobalSettings.Instance.TutorialsFinished = 2;
        PlayerGlobalSettings.Instance.SaveToDefaultPath();
        Time.timeScale = 1f;
        FindObjectOfType<FaderToLevel>().FadeToLevel("Menu");
    }
}
