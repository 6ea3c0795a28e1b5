/*
 * Each frame, clears its input flags. Once the "startSpawn" message has arrived, it sets
 * rightSidePressed when any touch is on the right half of the screen. Of the flags it clears, only
 * rightSidePressed is ever set again here.
 */
using UnityEngine;

public class SwipeDetector : MonoBehaviour
{
    int touchId;
    [SerializeField] private bool detectSwipeOnlyAfterRelease;
    [SerializeField] private float minDistYSwipeJump = 20;
    public float minMagnMoveJump = 0;
    public float buttonWidthPart = 0;

    internal bool swipedUp;
    internal bool leftPressed, rightPressed, rightSidePressed;
    internal Vector2 swipeDir;

    private Touch[] touches;
    private bool startDetection;
    private InputType type;

    // Update is called once per frame
    void Update()
    {
        // The control type is read again every frame, so a change in the settings takes effect on
        // the next frame.
        type = (InputType)PlayerGlobalSettings.Instance.ControlsType;
        swipedUp = false;
        rightPressed = false;
        leftPressed = false;
        swipeDir = Vector2.zero;
        rightSidePressed = false;

        // Until "startSpawn" is received, every flag stays false.
        if (!startDetection) return;

        this.touches = Input.touches;
        for (int i = 0; i < this.touches.Length; i++)
        {
            // Screen.width / 2 is integer division, and the test is strict. On a 1080-pixel-wide
            // screen, x from 541 up to 1079 counts as the right side, and x of exactly 540 does
            // not.
            if (this.touches[i].position.x > Screen.width / 2 && this.touches[i].position.x < Screen.width)
            {
                this.rightSidePressed = true;
                // The first touch on the right side ends the scan, so later touches do not clear
                // the flag.
                return;
            }
            else
            {
                this.rightSidePressed = false;
            }
        }
    }

    private void onStart()
    {
        this.startDetection = true;
    }

    private void OnEnable()
    {
        // The listener is added on enable and removed on disable, so a disabled detector gets no
        // message. Once startDetection is true, it stays true.
        Messenger.AddListener("startSpawn", onStart);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener("startSpawn", onStart);
    }

}
