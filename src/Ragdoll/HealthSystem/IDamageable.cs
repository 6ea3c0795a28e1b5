using Photon.Pun;
using Ragdoll.Targets;
using UnityEngine;

namespace Ragdoll.HealthSystem
{
    // What bullets, blasts, punches and traps find on a hit body (GetComponentInParent) and damage.
    interface IDamageable
    {
        void TakeDamage(float damageTaken, Collision2D col, float deathForce);
        Target CurrentHealthUser();
        void SetDamageFrom(Target tg);
        bool Alive();
        PhotonView ThisPhotonView();
        Rigidbody2D[] BodyRB();
    }
}
