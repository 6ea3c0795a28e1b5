using UnityEngine;
using UnityEngine.EventSystems;

// An on-screen button read like a key: held while a finger is on it, down in the frame it was pressed.
public class TouchButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    bool pressed;
    int downFrame = -1;

    public void OnPointerDown(PointerEventData ped)
    {
        pressed = true;
        downFrame = Time.frameCount;
    }

    public void OnPointerUp(PointerEventData ped)
    {
        pressed = false;
    }

    // A hidden button lets go, so it is not held when it shows again.
    void OnDisable()
    {
        pressed = false;
    }

    public bool GetButton()
    {
        return pressed;
    }

    public bool GetButtonDown()
    {
        return pressed && downFrame == Time.frameCount;
    }
}
