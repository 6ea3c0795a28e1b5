using UnityEngine;

// On each body part: whether it touches the walkable layer, and whether that touch is a wall at its side. The
// wall's collision is kept for the wall jump. Player and Bot read these every physics step.
public class ChildCollision : MonoBehaviour
{
    internal bool touchWalkable;
    internal bool touchSide;
    internal Collision2D collision;

    private void OnCollisionEnter2D(Collision2D other)
    {
        Touch(other);
    }

    private void OnCollisionStay2D(Collision2D other)
    {
        Touch(other);
    }

    private void OnCollisionExit2D(Collision2D other)
    {
        touchWalkable = false;
        touchSide = false;
        collision = null;
    }

    private void Touch(Collision2D other)
    {
        LayerMask walkable = GlobalController.instance.gameSettings.layerMask.walkableLayer;
        if (walkable.value != (walkable | (1 << other.gameObject.layer)))
            return;

        touchWalkable = true;
        // A contact normal that is mostly horizontal means a wall beside this part rather than ground below it.
        touchSide = other.contactCount > 0 && Mathf.Abs(other.GetContact(0).normal.x) > 0.7f;
        collision = other;
    }
}
