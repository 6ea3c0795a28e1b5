using System;
using UnityEngine;

namespace Person.Helpers
{
    // Walk cycle of a ragdoll's legs. Each physics step of walking on the ground MoveLegs pushes the stepping foot
    // forward and up and the other one back, and the feet swap every stepTime seconds. FlipLegs turns the steps
    // to the facing.
    [Serializable]
    internal class LegsAnimation
    {
        [SerializeField] internal Rigidbody2D leftLeg, rightLeg;
        [SerializeField] internal float stepForce = 10f;
        [SerializeField] internal float stepLift = 5f;
        [SerializeField] internal float stepTime = 0.25f;

        private float timer;
        private float direction = 1;
        private bool leftStep;

        internal void InitializeLegs()
        {
            timer = 0;
            leftStep = true;
        }

        internal void FlipLegs(bool flip)
        {
            direction = flip ? -1 : 1;
        }

        internal void MoveLegs()
        {
            Rigidbody2D front = leftStep ? leftLeg : rightLeg;
            Rigidbody2D back = leftStep ? rightLeg : leftLeg;
            front.AddForce(new Vector2(direction * stepForce, stepLift));
            back.AddForce(new Vector2(-direction * stepForce, 0));

            timer += Time.fixedDeltaTime;
            if (timer >= stepTime)
            {
                timer = 0;
                leftStep = !leftStep;
            }
        }
    }
}
