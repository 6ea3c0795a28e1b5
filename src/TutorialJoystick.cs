using UnityEngine;

// Tutorial controls taught step by step: what is shown after the first jump with a gun (the
// aiming joystick and its hint) stays hidden until then, and the jump hints go away.
public class TutorialJoystick : MonoBehaviour
{
    public GameObject[] showAfterJump;
    public GameObject[] hideAfterJump;

    void Start()
    {
        foreach (GameObject go in showAfterJump)
            go.SetActive(false);
    }

    public void AfterJump()
    {
        foreach (GameObject go in hideAfterJump)
            go.SetActive(false);
        foreach (GameObject go in showAfterJump)
            go.SetActive(true);
    }
}
