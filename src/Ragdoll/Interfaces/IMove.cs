using System.Collections;
using UnityEngine;

namespace Ragdoll.Interfaces
{
    // Walking and jumping of a ragdoll fighter.
    interface IMove
    {
        void SideMovement();
        void Jump(Vector2 direction);
        IEnumerator JumpTimer(Vector2 direction);
    }
}
