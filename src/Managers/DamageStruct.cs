using Ragdoll.Targets;
using UnityEngine;

namespace Managers
{
    // A fighter's match record in HealthDamageManager.damageAmount: the damage it dealt, and who hit it last
    // (cleared by lastHitRoutine 5 s after that hit), so a kill by a trap is credited to that fighter.
    internal struct DamageStruct
    {
        internal float damageDealt;
        internal Target lastPlayerHit;
        internal Coroutine lastHitRoutine;
    }
}
