/*
 * Restarts every listed Animator by setting its "start" trigger.
 */
using UnityEngine;

public class BoxAnimReset : MonoBehaviour
{
    public Animator[] animators;

    public void ResetAnims()
    {
        for (int i = 0; i < animators.Length; i++)
        {
            animators[i].SetTrigger("start");
        }
    }
}
