/*
 * Tells a moving bot whether an obstacle ahead is close enough to jump over, by casting a ray
 * along obstacleMask from the side point it is moving towards.
 */
using UnityEngine;
namespace ArtificialIntelligence.Raycasting
{
    internal class RaycastObjects : MonoBehaviour
    {
        [SerializeField]
        bool showRaycastingRays, showFractions, debug;
        [SerializeField, Range(0.5f, 1f), Tooltip(@"The ray percent.")]
        float fraction = 0.5f;
        [SerializeField]
        internal float rayLenght = 5f;
        [SerializeField]
        internal Transform leftPoint;
        [SerializeField]
        internal Transform rightPoint;
        [SerializeField]
        internal LayerMask obstacleMask;
        Bot bot;
        float fractionLength;

        void Awake()
        {
            fractionLength = (rayLenght * (fraction * 100)) / 100;
            bot = GetComponent<Bot>();
            // Awake always turns the debug options off, whatever the inspector holds.
            showRaycastingRays = false;
            showFractions = false;
            debug = false;
        }

        /// <summary>
        /// A direction of zero or less checks the left side. needJump is set when the hit lies
        /// within the first fraction of the ray: with rayLenght 5 and fraction 0.5, an obstacle 2
        /// units away (0.4) sets it, but one 3 units away (0.6) does not.
        /// </summary>
        internal void Check(out bool needJump, float direction)
        {
            //default value needJump variable
            needJump = false;
            //move to the right
            if (direction > 0f)
            {
                //raycast to the right
                Physics2D.queriesHitTriggers = false;
                // Triggers are excluded from the cast, and the shared setting is restored right
                // after.
                RaycastHit2D hit = Physics2D.Raycast(rightPoint.position, Vector2.right, rayLenght, obstacleMask);
                Physics2D.queriesHitTriggers = true;
                if (!hit)
                {
                    return;
                }
                // A fraction of 0 means the ray started inside a collider, which does not count.
                if (hit.fraction > 0f && hit.fraction <= fraction)
                {
                    needJump = true;
                    if(debug)
                    {
                        MonoDebug.Log("Jump to the right!", true);
                    }
                }
            }
            else
            {
                //raycast to the left
                Physics2D.queriesHitTriggers = false;
                RaycastHit2D hit = Physics2D.Raycast(leftPoint.position, Vector2.left, rayLenght, obstacleMask);
                Physics2D.queriesHitTriggers = true;
                if (!hit)
                {
                    return;
                }
                if (hit.fraction > 0f && hit.fraction <= fraction)
                {
                    needJump = true;
                    if (debug)
                    {
                        MonoDebug.Log("Jump to the left!", true);
                    }
                }
            }
        }
    }
}
