using UnityEngine;

namespace Ragdoll.Interfaces
{
    // What a trampoline needs of a fighter: whether it may bounce again, the bounce start and the chest to push.
    interface Itrampoline
    {
        bool CanTramp();
        void SetTrampoline();
        Rigidbody2D ChestRB();
    }
}
