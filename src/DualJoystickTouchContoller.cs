using UnityEngine;
using UnityEngine.UI;

// The two-joystick controls: the left joystick moves, the right one aims and fires, plus a jump
// button. With floating joysticks (InputType.floatJoysticks) a joystick shows where a finger
// touches down on its half of the screen and hides when it is lifted; fixed ones always show.
public class DualJoystickTouchContoller : MonoBehaviour
{
    public static DualJoystickTouchContoller Instance;

    public LeftJoystick leftJoystick;
    public LeftJoystick rightJoystick;
    public TouchButton jumpButton;

    private int leftSideFingerID = -1;
    private int rightSideFingerID = -1;
    private Camera cam;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        cam = Camera.main;
    }

    void Update()
    {
        bool floating = PlayerGlobalSettings.Instance.ControlsType == (int)InputType.floatJoysticks;
        leftJoystick.joystickStaysInFixedPosition = !floating;
        rightJoystick.joystickStaysInFixedPosition = !floating;
        if (!floating)
        {
            SetVisible(leftJoystick, true);
            SetVisible(rightJoystick, true);
            return;
        }
        foreach (Touch touch in Input.touches)
        {
            bool left = touch.position.x < Screen.width / 2;
            if (touch.phase == TouchPhase.Began)
            {
                if (left)
                    leftSideFingerID = touch.fingerId;
                else
                    rightSideFingerID = touch.fingerId;
                LeftJoystick joystick = left ? leftJoystick : rightJoystick;
                Vector3 touchPos = cam.ScreenToWorldPoint(touch.position);
                joystick.GetComponent<Image>().rectTransform.position = new Vector3(touchPos.x, touchPos.y, 0f);
                SetVisible(joystick, true);
            }
            else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
            {
                if (touch.fingerId == leftSideFingerID)
                {
                    leftSideFingerID = -1;
                    SetVisible(leftJoystick, false);
                }
                else if (touch.fingerId == rightSideFingerID)
                {
                    rightSideFingerID = -1;
                    SetVisible(rightJoystick, false);
                }
            }
        }
    }

    // The joystick's background image and its handle, the first child.
    void SetVisible(LeftJoystick joystick, bool visible)
    {
        joystick.GetComponent<Image>().enabled = visible;
        joystick.transform.GetChild(0).GetComponent<Image>().enabled = visible;
    }
}
