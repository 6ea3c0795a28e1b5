/*
 * Keeps a marker sprite above a target after each frame's movement, with its up axis pointing away
 * from the target, and lets the sprite be swapped.
 */
using UnityEngine;

public class Mark : MonoBehaviour
{
    private float newMarkDelta = 0.7f;
    public float yOffset;
    public Transform target;

    private void LateUpdate()
    {
        transform.position = new Vector2(target.position.x, target.position.y + yOffset + newMarkDelta);
        transform.up = transform.position - target.position;
    }

    /// <summary>
    /// Replaces the sprite itself, not a tint, and looks up the SpriteRenderer on every call.
    /// </summary>
    public void SetColor(Sprite spr)
    {
        GetComponent<SpriteRenderer>().sprite = spr;
    }
}
