/*
 * Turns a pickup into a temporary low-gravity zone. When a body-layer collider hits it, the pickup
 * hides its sprite, turns kinematic, swaps its solid collider for a circular trigger and starts
 * the Antigravity coroutine. While that coroutine runs, each rigidbody entering the trigger has
 * its gravity scale and mass saved in gravityHash, gets the boost's values and an upward impulse,
 * and its owning Target is told to start GravityPack. Leaving the zone, or the timer running out,
 * puts the saved values back and calls GravityPackEnd. At the end the object deactivates itself.
 */
using Ragdoll.HealthSystem;
using Ragdoll.Upgrades;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

namespace Ragdoll.Boosts
{
    /// <summary>
    /// Holds an immutable gravity/mass pair with value equality, so two pairs with equal members
    /// compare equal and hash alike.
    /// </summary>
    internal sealed class Pair<TFirst, TSecond> : System.IEquatable<Pair<TFirst, TSecond>>
    {
        private readonly TFirst _gravity;

        private readonly TSecond _mass;

        internal TFirst Gravity => _gravity;

        internal TSecond Mass => _mass;

        internal Pair(TFirst gravity, TSecond mass)
        {
            _gravity = gravity;
            _mass = mass;
        }

        public bool Equals(Pair<TFirst, TSecond> other)
        {
            if (other == null)
            {
                return false;
            }

            return EqualityComparer<TFirst>.Default.Equals(Gravity, other.Gravity) &&
                   EqualityComparer<TSecond>.Default.Equals(Mass, other.Mass);
        }

        public override bool Equals(object o) => Equals(o as Pair<TFirst, TSecond>);

        /// <summary>
        /// Combines the member hashes as first * 37 + second; for example, member hashes 2 and 5
        /// give 79.
        /// </summary>
        public override int GetHashCode() =>
            (EqualityComparer<TFirst>.Default.GetHashCode(_gravity) * 37) +
            EqualityComparer<TSecond>.Default.GetHashCode(_mass);
    }

    internal class AntiGrav : MonoBehaviour
    {
        [SerializeField] private BoostData data;

        [SerializeField] private CircleCollider2D trigger;

        [SerializeField] private Collider2D col;

        [SerializeField] private Rigidbody2D rb;

        [SerializeField] private SpriteRenderer sRenderer;

        [SerializeField] private ParticleSystem effect;

        /// <summary>
        /// Set only while Antigravity is counting down; OnTriggerEnter2D ignores bodies while it is
        /// false.
        /// </summary>
        private bool isWorking;

        [SerializeField] private float radius = 15f;

        [SerializeField] private float mass = 50f;

        [SerializeField] private float impulseForce = 50f;

        /// <summary>
        /// Maps each affected rigidbody to the gravity scale and mass it had before entering, and
        /// doubles as the set of bodies currently changed by the zone.
        /// </summary>
        Dictionary<Rigidbody2D, Pair<float, float>> gravityHash = new Dictionary<Rigidbody2D, Pair<float, float>>();

        /// <summary>
        /// Runs when the component is edited in the Inspector, fetching sibling components and
        /// keeping the trigger radius equal to the radius field; col is taken from a BoxCollider2D
        /// specifically.
        /// </summary>
        void OnValidate()
        {
            trigger = gameObject.GetComponent<CircleCollider2D>();
            col = gameObject.GetComponent<BoxCollider2D>();
            rb = gameObject.GetComponent<Rigidbody2D>();
            sRenderer = gameObject.GetComponent<SpriteRenderer>();
            effect = gameObject.GetComponentInChildren<ParticleSystem>();

            if (trigger != null)
            {
                trigger.radius = radius;
            }

            // With no CircleCollider2D present, one is added as a plain trigger centred on the
            // object.
            if (trigger == null)
            {
                trigger = gameObject.AddComponent<CircleCollider2D>();
                trigger.isTrigger = true;
                trigger.usedByEffector = false;
                trigger.usedByComposite = false;
                trigger.radius = radius;
                trigger.offset = Vector2.zero;
            }
        }

        /// <summary>
        /// OnEnable and OnDisable reset the same idle state: visible sprite, solid collider on,
        /// zone trigger off, effect stopped, dynamic body. This lets a reused object start over as
        /// an untouched pickup.
        /// </summary>
        void OnEnable()
        {
            sRenderer.enabled = true;
            trigger.enabled = false;
            col.enabled = true;
            effect.Stop();
            rb.isKinematic = false;
            rb.useFullKinematicContacts = false;
        }

        void OnDisable()
        {
            sRenderer.enabled = true;
            trigger.enabled = false;
            col.enabled = true;
            effect.Stop();
            rb.isKinematic = false;
            rb.useFullKinematicContacts = false;
        }

        private void OnCollisionEnter2D(Collision2D other)
        {
            if (other != null)
            {
                // The layer is in the mask when OR-ing its bit changes nothing; with mask 0b0110,
                // layer 2 gives 0b0110 (match) but layer 3 gives 0b1110 (no match).
                if (GlobalController.instance.gameSettings.layerMask.bodyLayerMask.value == (GlobalController.instance.gameSettings.layerMask.bodyLayerMask | (1 << other.gameObject.layer)))
                {
                    // Switches from pickup to zone: the trigger takes over from the solid collider
                    // and the kinematic body stops being pushed by the ragdoll that hit it.
                    trigger.enabled = true;
                    sRenderer.enabled = false;
                    rb.isKinematic = true;
                    rb.useFullKinematicContacts = true;
                    col.enabled = false;
                    StartCoroutine(Antigravity(other));
                    effect.Play();
                }
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // Bodies without an attached rigidbody are skipped because the saved state is keyed by
            // rigidbody.
            if (isWorking && other != null && other.attachedRigidbody != null)
            {
                SetupRigidbody2DInZone(other.attachedRigidbody, other);
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            // Not guarded by isWorking; SetupBack only acts on rigidbodies that are present in
            // gravityHash.
            SetupBack(other.attachedRigidbody);
        }

        private IEnumerator Antigravity(Collision2D other)
        {
            // Collisions with something that has no Target in its parents end the coroutine at
            // once, before isWorking is set.
            Ragdoll.Targets.Target other_target = other.gameObject.GetComponentInParent<Ragdoll.Targets.Target>();
            if (other_target == null)
            {
                yield break;
            }

            // The per-character multiplier scales the base duration before the upgrade bonus is
            // added.
            float hardworker = new WitcherBonusMultiplicator().HeraltBonus(other.gameObject.GetComponentInParent<Ragdoll.HealthSystem.Health>());

            BonusUpgradeData upgradData = other_target.type == Targets.TargetType.Player ?
                                          UpgradesData.Instance.GetUpgradeData(BonusType.antiGrav, true) :
                                          UpgradesData.Instance.GetUpgradeData(BonusType.antiGrav, false);

            // For example, base 15 s with multiplier 1.2 and an upgrade Time of 2 gives 15 * 1.2 +
            // 2 = 20 s.
            float workTime = data.antigravityWorkTime * hardworker + upgradData.Time;
            isWorking = true;

            // Counts down one fixed step per pass; at a fixedDeltaTime of 0.02, 20 s is about 1000
            // passes, each one pinning the zone in place.
            for (float delta = workTime; delta > 0f; delta -= Time.fixedDeltaTime)
            {
                rb.velocity = Vector2.zero;
                rb.bodyType = RigidbodyType2D.Kinematic;
                yield return new WaitForFixedUpdate();
            }

            rb.bodyType = RigidbodyType2D.Dynamic;
            // Yielding a plain value waits one frame before the zone is shut down.
            yield return Time.fixedDeltaTime;

            trigger.enabled = false;

            if (gravityHash != null)
            {
                if (gravityHash.Count > 0)
                {
                    // The keys are copied first because SetupBack removes entries, and removing
                    // from a dictionary while enumerating it throws.
                    foreach (Rigidbody2D key in gravityHash.Keys.ToList())
                    {
                        SetupBack(key);
                    }
                }
            }

            effect.Stop();
            isWorking = false;
            // Deactivation triggers OnDisable, which restores the idle pickup state.
            gameObject.SetActive(false);
        }

        private void HashGravityes(Rigidbody2D rb2D)
        {
            // Captures the body's current values, so it has to run before SetupRigidbody2DInZone
            // overwrites them.
            var pair = Pair(rb2D.gravityScale, rb2D.mass);

            gravityHash.Add(rb2D, pair);
        }

        Pair<float, float> Pair(float gravityScale, float mass)
        {
            Pair<float, float> pair = new Pair<float, float>(gravityScale, mass);

            return pair;
        }

        private void SetupRigidbody2DInZone(Rigidbody2D rb2D, Collider2D other)
        {
            if (rb2D == null || other == null)
            {
                return;
            }

            // A ragdoll can bring several colliders sharing one rigidbody into the trigger; this
            // check applies the change and the impulse once, and it also keeps Dictionary.Add from
            // throwing on a duplicate key.
            if (!gravityHash.ContainsKey(rb2D))
            {
                ActivateCharacterOnEnter(other);

                HashGravityes(rb2D);

                rb2D.gravityScale = data.gravity;
                rb2D.mass = mass;
                // An impulse of impulseForce straight up; with the default 50 it adds 50 / mass to
                // the vertical speed, which is 1 unit per second at the zone mass of 50.
                rb2D.AddForce(Vector2.up * impulseForce, ForceMode2D.Impulse);
            }
        }

        private void ActivateCharacterOnEnter(Collider2D other)
        {
            // Only body-layer objects are notified; rigidbodies on other layers still get the
            // gravity and mass change.
            if (GlobalController.instance.gameSettings.layerMask.bodyLayerMask.value != (GlobalController.instance.gameSettings.layerMask.bodyLayerMask | (1 << other.gameObject.layer)))
                return;

            Ragdoll.Targets.Target target = null;

            // Looks at the parents when there is a parent and at the object itself otherwise, then
            // calls GravityPack on the bot or the player to match the target type.
            if (other.gameObject.transform.parent != null)
            {
                target = other.gameObject.GetComponentInParent<Ragdoll.Targets.Target>();
            }
            else
            {
                target = other.gameObject.GetComponent<Ragdoll.Targets.Target>();
            }

            if (target != null)
            {
                if (target.type == Targets.TargetType.Bot)
                {
                    target.bot.GravityPack();
                }
                else
                {
                    target.player.GravityPack();
                }
            }
        }

        /// <summary>
        /// Mirrors ActivateCharacterOnEnter, with the same layer test and target lookup, calling
        /// GravityPackEnd instead.
        /// </summary>
        private void DeactivateCharacterOnExit(Rigidbody2D other)
        {
            if (GlobalController.instance.gameSettings.layerMask.bodyLayerMask.value != (GlobalController.instance.gameSettings.layerMask.bodyLayerMask | (1 << other.gameObject.layer)))
                return;

            Ragdoll.Targets.Target target = null;

            if (other.gameObject.transform.parent != null)
            {
                target = other.gameObject.GetComponentInParent<Ragdoll.Targets.Target>();
            }
            else
            {
                target = other.gameObject.GetComponent<Ragdoll.Targets.Target>();
            }

            if (target != null)
            {
                if (target.type == Targets.TargetType.Bot)
                {
                    target.bot.GravityPackEnd();
                }
                else
                {
                    target.player.GravityPackEnd();
                }
            }
        }

        private void SetupBack(Rigidbody2D rb2D)
        {
            if (rb2D != null)
            {
                if (gravityHash != null)
                {
                    if (gravityHash.Count > 0)
                    {
                        if (gravityHash.ContainsKey(rb2D))
                        {
                            // Restores both saved values and then drops the entry, so a later exit
                            // or the end-of-timer sweep leaves this body alone.
                            rb2D.gravityScale = gravityHash[rb2D].Gravity;
                            rb2D.mass = gravityHash[rb2D].Mass;
                            gravityHash.Remove(rb2D);
                            DeactivateCharacterOnExit(rb2D);
                        }
                    }
                }
            }
        }
    }
}
