/*
 * Steers a pooled creature at other fighters and spends it on the first hit. StartHunting arms it:
 * it stores the owner, speed and hp, activates the object and schedules Disappear after workTime.
 * Each FixedUpdate picks a new prey through ClosestPrey when the current one is missing or dead,
 * then aims the Rigidbody2D straight at it. On touching a living Health that is not the owner's,
 * it applies damage and calls Disappear, which also cancels the pending timer.
 */
using Photon.Pun;
using Ragdoll.HealthSystem;
using Ragdoll.Targets;
using UnityEngine;

namespace Ragdoll.Boosts
{
    // The Ameba boost's creature, from the pool. It chases the nearest living fighter other than the one who
    // picked it up, deals data.amebaDamage to the first one it touches and is spent.
    // Shots and blasts wear its hp down; after its work time it is gone too.
    internal class SuperAmeba : MonoBehaviour, IDamageable
    {
        internal BoostData data;

        private Target owner, prey;
        private float speed, hp;
        private Rigidbody2D rb;

        private void Awake()
        {
            rb = GetComponent<Rigidbody2D>();
        }

        internal void StartHunting(Target owner, float speed, float workTime, float hp)
        {
            this.owner = owner;
            this.speed = speed;
            this.hp = hp;
            // Cleared so a reused pool instance does not keep chasing the target from its last
            // run.
            prey = null;
            gameObject.SetActive(true);
            Invoke(nameof(Disappear), workTime);
        }

        private void FixedUpdate()
        {
            if (prey == null || prey.TargetHealth() <= 0)
                prey = ClosestPrey();

            if (prey == null)
                rb.velocity = Vector2.zero;
            else
                rb.velocity = ((Vector2)prey.transform.position - rb.position).normalized * speed * Time.fixedDeltaTime;
        }

        private Target ClosestPrey()
        {
            Target closest = null;
            foreach (Target target in FindObjectsOfType<Target>())
            {
                // The owner is always skipped, and so is any target at zero health or below; with
                // none left, prey stays null and the creature stops.
                if (target == owner || target.TargetHealth() <= 0)
                    continue;
                if (closest == null || Vector2.Distance(target.transform.position, rb.position) < Vector2.Distance(closest.transform.position, rb.position))
                    closest = target;
            }
            return closest;
        }

        private void OnCollisionEnter2D(Collision2D other)
        {
            Health health = other.gameObject.GetComponentInParent<Health>();
            if (health == null || health.current == owner || !health.Alive())
                return;

            health.SetDamageFrom(owner);
            // Offline the hit is applied here. Online only the master client sends the RPC, so the
            // damage is dealt once for all clients, while every client still removes its own
            // creature.
            if (!PhotonNetwork.IsConnected)
            {
                health.TakeDamage(data.amebaDamage, other, 0);
            }
            else if (PhotonNetwork.IsMasterClient)
            {
                int rbIndex = System.Array.IndexOf(health.BodyRB(), other.rigidbody);
                health.ThisPhotonView().RPC("TakeDamageNetwork", RpcTarget.All, data.amebaDamage, other.GetContact(0).point, other.GetContact(0).normal, 0f, rbIndex);
            }
            Disappear();
        }

        private void Disappear()
        {
            // Without this, a creature that ended early could be switched off by the old timer
            // during a later reuse.
            CancelInvoke(nameof(Disappear));
            gameObject.SetActive(false);
        }

        public void TakeDamage(float damageTaken, Collision2D col, float deathForce)
        {
            hp -= damageTaken;
            if (hp <= 0)
                Disappear();
        }

        [PunRPC]
        public void TakeDamageNetwork(float damageTaken, Vector2 hitPoint, Vector2 normal, float deathForce, int bodyRBid)
        {
            TakeDamage(damageTaken, null, deathForce);
        }

        // Its owner's shots pass through it, as a fighter's own shots pass through the fighter.
        public Target CurrentHealthUser()
        {
            return owner;
        }

        // Nothing is credited for hitting it.
        public void SetDamageFrom(Target tg)
        {
        }

        public bool Alive()
        {
            return hp > 0;
        }

        public PhotonView ThisPhotonView()
        {
            return GetComponent<PhotonView>();
        }

        public Rigidbody2D[] BodyRB()
        {
            return new[] { rb };
        }
    }
}
