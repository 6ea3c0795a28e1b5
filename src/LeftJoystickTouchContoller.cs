/*
 * Shows and hides an on-screen joystick in response to touches, and can move it under the finger.
 * Start caches the camera, the input blocker from MultiplayerManager, the LeftJoystick and the
 * child images. Update then scans the touches every frame unless the blocker is active. A touch
 * that begins on the left half of the screen and below maxHeight claims the joystick by finger ID,
 * and only that finger's release hides it again. With no touches at all, visibility returns to
 * leftJoyStickAlwaysVisible.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeftJoystickTouchContoller : MonoBehaviour
{
    public Image leftJoystickBackgroundImage;
    public bool leftJoyStickAlwaysVisible = false;

    private Image leftJoystickHandleImage;

    internal LeftJoystick leftJoystick;

    private int leftSideFingerID = -1;

    private Image bgImage;
    private Camera cam;

    internal float maxHeight;

    private GameObject blocker;

    // Use this for initialization
    void Start()
    {
        cam = Camera.main;
        blocker = FindObjectOfType<MultiplayerManager>().inputBlocker;
        // bgImage is the first child's Image. LeftJoystick sits on the background's own
        // GameObject, so this is the same object later cached as leftJoystickHandleImage.
        bgImage = leftJoystickBackgroundImage.rectTransform.GetChild(0).GetComponent<Image>();

        if (leftJoystickBackgroundImage.GetComponent<LeftJoystick>() == null)
        {
            Debug.LogError("There is no LeftJoystick script attached to the Left Joystick game object.");
        }

        else
        {
            leftJoystick = leftJoystickBackgroundImage.GetComponent<LeftJoystick>();

            // The background starts hidden unless leftJoyStickAlwaysVisible is set, and touches
            // reveal it.
            leftJoystickBackgroundImage.enabled = leftJoyStickAlwaysVisible;
        }

        if (leftJoystick.transform.GetChild(0).GetComponent<Image>() == null)
        {
            Debug.LogError("There is no left joystick handle image attached to this script.");
        }

        else
        {
            leftJoystickHandleImage = leftJoystick.transform.GetChild(0).GetComponent<Image>();

            leftJoystickHandleImage.enabled = leftJoyStickAlwaysVisible;
        }

    }



    // Update is called once per frame; touches begin and end within one frame, which a fixed
    // step may skip
    void Update()
    {
        // While the blocker is active, no touches are read and the joystick keeps its current
        // visibility.
        if (blocker.activeInHierarchy)
        {
            return;
        }

        if (Input.touchCount > 0)
        {
            Touch[] myTouches = Input.touches;
            for (int i = 0; i < Input.touchCount; i++)
            {
                 //Check the touch is the left side of the screen and is in joystick area
                if (myTouches[i].phase == TouchPhase.Began && myTouches[i].position.x < Screen.width / 2 && cam.ScreenToViewportPoint(myTouches[i].position).y < maxHeight)
                {
                    // Screen.width / 2 is integer division, so 1081 px gives 540. maxHeight is
                    // compared in viewport units, so 0.5 limits the area to the lower half. A new
                    // qualifying touch replaces any finger already recorded.
                    leftSideFingerID = myTouches[i].fingerId;

                    // In floating mode the background is moved to the touch's world position with
                    // z forced to 0, then shown.
                    if (leftJoystick.joystickStaysInFixedPosition == false)
                    {
                        Vector3 touchPos = cam.ScreenToWorldPoint(myTouches[i].position);
                        Vector3 pos = new Vector3(touchPos.x, touchPos.y, 0f);

                        pos.x = touchPos.x;
                        pos.y = touchPos.y;

                        leftJoystickBackgroundImage.rectTransform.position = pos;

                        leftJoystickBackgroundImage.enabled = true;
                        bgImage.enabled = true;

                    }
                    else if
                    (
                        myTouches[i].position.x <= leftJoystickBackgroundImage.rectTransform.position.x &&
                        myTouches[i].position.x >= leftJoystickBackgroundImage.rectTransform.position.x - leftJoystickBackgroundImage.rectTransform.sizeDelta.x &&
                        myTouches[i].position.y >= leftJoystickBackgroundImage.rectTransform.position.y &&
                        myTouches[i].position.y <= leftJoystickBackgroundImage.rectTransform.position.y + leftJoystickBackgroundImage.rectTransform.sizeDelta.y
                    )
                    {
                        // Fixed mode shows the joystick only for touches inside a box reaching
                        // sizeDelta.x to the left of, and sizeDelta.y above, the background's
                        // position. Enabling bgImage also shows the handle, since they are the
                        // same image.
                        leftJoystickBackgroundImage.enabled = true;
                        bgImage.enabled = true;
                    }
                }

                //If a finger is lifted off...

                if (myTouches[i].phase == TouchPhase.Ended && (myTouches[i].fingerId == leftSideFingerID))

                {
                    // Only the tracked finger's release restores the configured visibility. Other
                    // fingers ending leave the joystick as it is.
                    leftJoystickBackgroundImage.enabled = leftJoyStickAlwaysVisible;
                    leftJoystickHandleImage.enabled = leftJoyStickAlwaysVisible;
                }

            }
        }
        else
        {
            // With no touches on screen, both images fall back to the configured visibility. The
            // comparison avoids reassigning them every frame.
            if (leftJoystickBackgroundImage.enabled != leftJoyStickAlwaysVisible)
            {
                leftJoystickBackgroundImage.enabled = leftJoyStickAlwaysVisible;
                leftJoystickHandleImage.enabled = leftJoyStickAlwaysVisible;
            }
        }
    }

    /// <summary>
    /// Reapplies leftJoyStickAlwaysVisible to both images. The null checks let it run before Start
    /// has cached the handle image.
    /// </summary>
    public void SetJoystickVisible()
    {
        if (leftJoystickBackgroundImage != null)
        {
            leftJoystickBackgroundImage.enabled = leftJoyStickAlwaysVisible;
        }

        if (leftJoystickHandleImage != null)
        {
            leftJoystickHandleImage.enabled = leftJoyStickAlwaysVisible;
        }
    }
}
