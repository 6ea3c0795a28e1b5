using UnityEngine;

// Shows the on-screen controls of the chosen scheme (PlayerGlobalSettings.ControlsType) and
// holds the controls InputManager reads in the joystick-and-buttons schemes.
public class InputSelector : MonoBehaviour
{
    // One panel per InputType, in the enum's order.
    public GameObject[] panels;
    public LeftJoystick leftJoystick;
    // Jump in moveAndShoot.
    public TouchButton rightSideButton;
    // Jump and fire in joyAndButs and moveAndShoot.
    public TouchButton sideJump, sideFire;
    public LeftJoystickTouchContoller leftJoystickTouch;
    // The floating left joystick appears only for touches below this part of the screen height.
    [Range(0f, 1f)] public float joystickMaxHeight = 0.6f;

    // The local player, set when it spawns.
    internal Person.Player pl;

    void Start()
    {
        SetInput();
    }

    // Controls are of no use once the local player is dead.
    void Update()
    {
        if (pl != null && !pl.Alive())
        {
            foreach (GameObject panel in panels)
                panel.SetActive(false);
        }
    }

    internal void SetInput()
    {
        int type = PlayerGlobalSettings.Instance.ControlsType;
        // All off first, so an object shared by two panels stays on for the chosen one.
        foreach (GameObject panel in panels)
            panel.SetActive(false);
        if (type < panels.Length)
            panels[type].SetActive(true);
        if (leftJoystickTouch != null)
            leftJoystickTouch.maxHeight = joystickMaxHeight;
    }
}
