/*
 * Calls tutorCon.AfterJump once, the first time a collider whose GunPosition holds a gun rigidbody
 * enters this trigger.
 */
using UnityEngine;

public class TutorJoystEnable : MonoBehaviour
{
    public TutorialJoystick tutorCon;
    private bool used;
    void OnTriggerEnter2D(Collider2D other)
    {
        GunPosition gp = other.GetComponent<GunPosition>();
        if (used == false && gp != null && gp.gunRB != null)
        {
            tutorCon.AfterJump();
            used = true;
        }
    }
}
