using UnityEngine;

namespace Ragdoll.Interfaces
{
    // Facing and limb limits of a ragdoll fighter.
    interface IAnimation
    {
        void ChangeJointLimit(HingeJoint2D[] array, float min, float max);
        void FlipLegs();
        void InitializeAnimation();
        void LimitsSwitcher();
        void MoveLegs();
        void MoveToTheLeft();
        void MoveToTheRight();
    }
}
