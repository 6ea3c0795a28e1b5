/*
 * Tutorial trigger that fires only once, the first time a collider on layer 31 enters it. It
 * enables a Cinemachine camera, hides this arrow hint, shows the next one, and sets the wall
 * animation moving.
 */
using UnityEngine;
using Cinemachine;

public class GunPickUpTutor2 : MonoBehaviour
{
    public CinemachineVirtualCamera cam;
    public GameObject thisArrow;
    public GameObject nextArrow;
    public TutorialWallAnim wallAnim;

    private bool triggered;
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.layer == 31 && !triggered)
        {
            cam.enabled = true;
            if (thisArrow != null)
            {
                thisArrow.SetActive(false);
            }
            if (nextArrow != null)
            {
                nextArrow.SetActive(true);
            }
            if (wallAnim != null)
            {
                wallAnim.move = true;
            }
            triggered = true;
        }
    }
}
