/*
 * Reads an on-screen joystick from UI pointer events. OnDrag maps the pointer's position inside
 * the background image to a direction of length at most 1, moves the knob to match, and may drag
 * the background along when the pointer goes past the rim. OnPointerDown highlights the joystick
 * and applies the first drag, and OnPointerUp zeroes the input and returns the knob and background
 * to where they started. GetInputDirection gives the current direction; GetInputDirNotReset gives
 * the last direction before release.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class LeftJoystick : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler {

    [Tooltip("When checked, this joystick will stay in a fixed position.")]
    public bool joystickStaysInFixedPosition;
    public bool joystickStaysUnderPointer;

    Vector3[] fourCornersArray = new Vector3[4];
    Image bgImage;
    [SerializeField] Image joystickKnobImage;     

    Vector3 inputVector;
    /// <summary>
    /// Keeps the last dragged direction after release, while inputVector is zeroed.
    /// </summary>
    Vector3 inputVectorNotReset;

    [Tooltip("Sets the maximum distance the handle (knob) stays away from the center of this joystick. If the joystick handle doesn't look or feel right you can change this value. Must be a whole number. Default value is 4.")]
    public float joystickHandleDistance = 4f;

    /// <summary>
    /// Direction before clamping to length 1, used to tell whether the pointer is past the rim.
    /// </summary>
    Vector3 unNormalizedInput;
    Vector2 bgImageStartPosition;
    Camera cam;
    Vector3 screenMin;
    Vector3 screenMax;
    Color startColor;
    public Color highlightColor;

    void Start()
    {
        cam = Camera.main;

        //Checking for possible errors with joystick settup.
        if (GetComponent<Image>() == null) //Hooked onto joystick bg object
            Debug.LogError("There is no joystick image attached to this script.");
        if (transform.GetChild(0).GetComponent<Image>() == null) //Image attached to child handle object
            Debug.LogError("There is no joystick handle image attached to this script.");

        if (GetComponent<Image>() != null)
        {
            bgImage = GetComponent<Image>();
            bgImageStartPosition = bgImage.rectTransform.anchoredPosition;
            startColor = bgImage.color;
        }
    }

    public virtual void OnDrag(PointerEventData ped)
    {
        Vector2 pos = Vector2.zero;

        // Ignores pointers that cannot be mapped onto the background's plane.
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(bgImage.rectTransform, ped.position, ped.pressEventCamera, out pos))
        {
            return;
        }

        // Dividing by the size and doubling gives -1 to 1 across a background with a centered
        // pivot: on a 200-wide background, a pointer 150 to the right gives 0.75, then 1.5, which
        // the clamp below cuts to 1.
        pos.x = (pos.x / bgImage.rectTransform.sizeDelta.x);
        pos.y = (pos.y / bgImage.rectTransform.sizeDelta.y);

        inputVector = new Vector3(pos.x * 2f, pos.y * 2, 0);

        unNormalizedInput = inputVector;

        inputVector = (inputVector.magnitude > 1.0f) ? inputVector.normalized : inputVector;

        inputVectorNotReset = inputVector;

        // The knob moves at most size divided by joystickHandleDistance from the center, which is
        // 50 units for a 200 background with the default of 4.
        joystickKnobImage.rectTransform.anchoredPosition = new Vector3(inputVector.x * (bgImage.rectTransform.sizeDelta.x / joystickHandleDistance), inputVector.y * (bgImage.rectTransform.sizeDelta.y / joystickHandleDistance));


        if (!joystickStaysInFixedPosition)
        {
            // Only when the pointer is past the rim does the background follow it, by this frame's
            // pointer movement converted through screen space.
            if (unNormalizedInput.magnitude > inputVector.magnitude)
            {
                Vector3 pos2 = bgImage.rectTransform.position;
                Vector2 screenPoint = cam.WorldToScreenPoint(pos2);
                screenPoint += ped.delta;

                pos2 = (Vector2)cam.ScreenToWorldPoint(screenPoint);
                screenMin = cam.ViewportToWorldPoint(new Vector3(0, 0, 0));
                screenMax = cam.ViewportToWorldPoint(new Vector3(1, 1, 0));

                // Clamped so that half the background, scaled by its parent, stays inside the
                // camera's view.
                pos2.x = Mathf.Clamp(pos2.x, screenMin.x + ((bgImage.rectTransform.sizeDelta.x / 2) * bgImage.transform.parent.localScale.x), screenMax.x - ((bgImage.rectTransform.sizeDelta.x / 2) * bgImage.transform.parent.localScale.x));
                pos2.y = Mathf.Clamp(pos2.y, screenMin.y + ((bgImage.rectTransform.sizeDelta.y / 2) * bgImage.transform.parent.localScale.y), screenMax.y - ((bgImage.rectTransform.sizeDelta.y / 2) * bgImage.transform.parent.localScale.y));

                if (!joystickStaysUnderPointer)
                    bgImage.rectTransform.position = pos2;
            }
        }
    }

    public virtual void OnPointerDown(PointerEventData ped)
    {
        // Floating joysticks keep their colors; other control types are highlighted while pressed.
        if (PlayerGlobalSettings.Instance.ControlsType != (int)InputType.floatJoysticks)
        {
            bgImage.color = highlightColor;
            joystickKnobImage.color = highlightColor;
        }
        // Runs a drag at once so a tap gives input without the pointer moving.
        OnDrag(ped);
    }

    public virtual void OnPointerUp(PointerEventData ped)
    {
        inputVector = Vector3.zero;
        joystickKnobImage.rectTransform.anchoredPosition = Vector3.zero;
        // Restoring the start position undoes any following the background did during the drag.
        bgImage.rectTransform.anchoredPosition = bgImageStartPosition;

        if (PlayerGlobalSettings.Instance.ControlsType != (int)InputType.floatJoysticks)
        {
            bgImage.color = startColor;
            joystickKnobImage.color = startColor;
        }
    }

    /// <summary>
    /// Drops z when converting to Vector2; returns zero after release.
    /// </summary>
    public Vector2 GetInputDirection()
    {
        //x left and right y upDown
        return new Vector3(inputVector.x, inputVector.y);
    }

    public Vector3 GetInputDirNotReset()
    {
        return new Vector3(inputVectorNotReset.x, inputVectorNotReset.y, 0);
    }
}
