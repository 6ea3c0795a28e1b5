using System.Linq;
using UnityEngine;
namespace ArtificialIntelligence.Sight
{
    /// <summary>
    /// Line-of-sight checks from EyePoint to a target, blocked only by colliders in obstacleMask.
    /// </summary>
    public class FieldOfView : MonoBehaviour
    {
        Vector3 LastKnowSighting = Vector3.zero;
        const float fieldOfView = 360f;
        [SerializeField]
        internal Transform EyePoint;
        [SerializeField]
        internal LayerMask obstacleMask;
        bool CanSeeTarget;
        [SerializeField]
        internal Transform _target;
        [SerializeField]
        bool isDebugLine = true;

        /// <summary>
        /// The sight line counts as clear when no obstacle collider lies between the eye and the
        /// target, within exactly that distance.
        /// </summary>
        bool ClearLineOfSight(Transform target)
        {
            //set target
            _target = target;
            //get direction from target
            var targetDir = target.transform.position - EyePoint.position;
            //get length
            float distance = targetDir.magnitude;
            //get normalized direction from target
            Vector2 dirNormolized = targetDir / distance;
            //check lineofsight
            return !Physics2D.Raycast(EyePoint.position, dirNormolized, distance, obstacleMask);
        }

        /// <summary>
        /// Editor-only debug line: red when the last check saw the target, white when it did not.
        /// </summary>
        void OnDrawGizmos()
        {
            if (_target != null && isDebugLine)
            {
                if(!CanSeeTarget)
                {
                    Gizmos.color = Color.white;
                }
                else
                {
                    Gizmos.color = Color.red;
                }
                //draw debug line from bot position to target position
                Gizmos.DrawLine(transform.position, _target.position);
            }
        }
        //--------------------------------
        void CheckSight(Transform target)
        {
            // A null target leaves CanSeeTarget unchanged, so IsOnSight(null) returns the previous
            // result.
            if(target != null)
            {
                //if line of sight is clear
                if (ClearLineOfSight(target))
                {
                    //we can see target
                    CanSeeTarget = true;
                }
                else
                {
                    //we cannot see target
                    CanSeeTarget = false;
                }
            }
        }

        //--------------------------------

        internal bool IsOnSight(Transform target)
        {
            // Also stores the target in _target, which the gizmo line uses.
            CheckSight(target);
            return CanSeeTarget;
        }
        //--------------------------------
        internal Vector2 NormalizedDirection(Transform target)
        {
            //get direction from target
            var targetDir = target.position - transform.position;
            //get distance from target
            float distance = targetDir.magnitude;
            //get normalized direction from target
            return (targetDir / distance).normalized;
        }
        //--------------------------------
    }
}
