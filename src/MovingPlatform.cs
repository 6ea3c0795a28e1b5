/*
 * Carries colliding objects by making them children of the platform while they touch it, and
 * detaches them to the scene root when contact ends.
 */
using UnityEngine;

public class MovingPlatform : MonoBehaviour
{
    private void OnCollisionEnter2D(Collision2D other)
    {
        if (other == null) return;
        // A Player-tagged collider is reparented directly.
        if (other.transform.CompareTag("Player"))
        {
            if (other.transform.parent != transform)
                other.transform.parent = transform;
        }
        else if (other.transform.parent != null && other.transform.parent.CompareTag("Player"))
        {
            // A collider whose parent is Player-tagged moves that parent, so the whole player is
            // carried rather than one part.
            if (other.transform.parent.parent != transform)
                other.transform.parent.parent = transform;
        }
        else if (other.transform.parent != null && other.transform.parent.parent != transform)
        {
            // Other objects are attached through their parent when they have one.
            other.transform.parent.parent = transform;
        }
        else if (other.transform.parent != transform)
        {
            other.transform.parent = transform;
        }
    }

    private void OnCollisionExit2D(Collision2D other)
    {
        if (other == null) return;
        if (other.transform.CompareTag("Player"))
        {
            // Exit sets the parent to null rather than restoring any earlier parent.
            if (other.transform.parent != null)
                other.transform.parent = null;
        }
        else if (other.transform.parent != null && other.transform.parent.CompareTag("Player"))
        {
            if (other.transform.parent.parent != null)
                other.transform.parent.parent = null;
        }
        else if (other.transform.parent != null && other.transform.parent != transform && other.transform.parent.parent != null)
        {
            // Skipped when the object is already a direct child of the platform; that case falls
            // to the last branch.
            other.transform.parent.parent = null;
        }
        else if (other.transform.parent != null)
        {
            other.transform.parent = null;
        }
    }
}
