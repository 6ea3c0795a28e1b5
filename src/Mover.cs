/*
 * Moves its object along local X or Y every frame once a start delay has passed. It either moves
 * endlessly at Speed or goes back and forth between its starting position and a fixed world
 * coordinate. In back-and-forth mode, isMovingBack picks which leg runs: the forward leg moves at
 * Speed until the world position passes stopPoint, and the return leg moves at backSpeed until it
 * passes startPos. The flag changes only after that frame's move.
 */
using UnityEngine;

public class Mover : MonoBehaviour
{
    public enum MoveAxis
    {
        hor,
        vert
    }

    public float delay;
    public MoveAxis axis;

    public float Speed;
    public bool stopAtPos;
    public bool moveBack;

    /// <summary>
    /// Captured once in Start from the world position; only the coordinate on the chosen axis is
    /// ever compared.
    /// </summary>
    private Vector2 startPos;
    private bool isMovingBack;

    public float backSpeed;
    /// <summary>
    /// An absolute world coordinate on the chosen axis, not an offset from startPos.
    /// </summary>
    public float stopPoint;
    private float time;

    private void Start()
    {

        startPos = transform.position;
    }

    private void Update()
    {
        // The timer keeps counting after the delay, so once the gate opens it stays open.
        time += Time.deltaTime;
        if (time < delay) return;
        if (axis == MoveAxis.vert)
        {
            if (!stopAtPos)
            {
                // Translate works in local space, so a rotated object moves along its own up axis,
                // while the stop checks read world Y.
                transform.Translate(Vector2.up * Speed * Time.deltaTime);
            }
            else
            {
                if (!isMovingBack)
                {
                    // The sign of Speed decides which side of stopPoint counts as not yet reached.
                    if (Speed > 0 && transform.position.y < stopPoint || Speed < 0 && transform.position.y > stopPoint)
                    {
                        transform.Translate(Vector2.up * Speed * Time.deltaTime);
                    }
                }

                if (isMovingBack)
                {
                    if (Speed > 0 && transform.position.y > startPos.y || Speed < 0 && transform.position.y < startPos.y)
                    {
                        // backSpeed is applied as given, so its sign alone sets the return
                        // direction; with Speed 2 starting at y 0, the return leg only heads back
                        // toward 0 if backSpeed is negative.
                        transform.Translate(Vector2.up * backSpeed * Time.deltaTime);
                    }
                }

                if (!isMovingBack)
                {
                    // Worked case: Speed 2, start y 0, stopPoint 5; the first frame that ends
                    // above 5 sets the flag, and the return leg runs from the next frame until y
                    // drops below 0.
                    if (Speed > 0 && transform.position.y > stopPoint || Speed < 0 && transform.position.y < stopPoint)
                    {
                        isMovingBack = true;
                    }
                }

                else if (isMovingBack)
                {
                    if (Speed > 0 && transform.position.y < startPos.y || Speed < 0 && transform.position.y > startPos.y)
                    {
                        isMovingBack = false;
                    }
                }
            }
        }
        else
        {
            if (!stopAtPos)
            {
                transform.Translate(Vector2.right * Speed * Time.deltaTime);
            }
            else
            {
                if (!isMovingBack)
                {
                    // The horizontal branch mirrors the vertical one, using world X for the checks
                    // and Vector2.right for the moves.
                    if (Speed > 0 && transform.position.x < stopPoint || Speed < 0 && transform.position.x > stopPoint)
                    {
                        transform.Translate(Vector2.right * Speed * Time.deltaTime);
                    }
                }

                if (isMovingBack)
                {
                    if (Speed > 0 && transform.position.x > startPos.x || Speed < 0 && transform.position.x < startPos.x)
                    {
                        transform.Translate(Vector2.right * backSpeed * Time.deltaTime);
                    }
                }

                if (!isMovingBack)
                {
                    if (Speed > 0 && transform.position.x > stopPoint || Speed < 0 && transform.position.x < stopPoint)
                    {
                        isMovingBack = true;
                    }
                }

                else if (isMovingBack)
                {
                    if (Speed > 0 && transform.position.x < startPos.x || Speed < 0 && transform.position.x > startPos.x)
                    {
                        isMovingBack = false;
                    }
                }
            }
        }
    }
}
