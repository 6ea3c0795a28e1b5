/*
 * A damaging shield parented to a character. On enable it records the parent's layer so that layer
 * is never hit, or disables itself when it has no parent. ActivateShield stores the damage and
 * starts a countdown; when the countdown runs out, End plays the end effect, unparents and
 * disables the object, and endCallback runs. Colliders entering the trigger take damage directly
 * when offline, or through a TakeDamageNetwork RPC to all clients under Photon.
 */
using Ragdoll.HealthSystem;
using Photon.Pun;
using System.Collections;
using UnityEngine;

namespace Ragdoll.Shields
{
    internal class SpinesShield : MonoBehaviour
    {
        [SerializeField] ParticleSystem mainShield;
        [SerializeField] ParticleSystem hitEffect;
        [SerializeField] ParticleSystem hitCharEffect;
        [SerializeField] ParticleSystem endEffect;

        private float damage = 0;

        private LayerMask mask;
        private GameObject parent;
        private Coroutine end;

        private void OnEnable()
        {
            // The mask is rebuilt on each enable from the current parent, so the parent at
            // activation decides which layer is spared.
            mask = new LayerMask();
            if (gameObject.transform.parent != null)
            {
                parent = gameObject.transform.parent.gameObject;
                mask.value |= 1 << parent.layer;
                gameObject.transform.localRotation = Quaternion.identity;
                endEffect.gameObject.SetActive(false);
                end = null;
            }
            else
            {
                parent = null;
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Clearing end lets PlayEnd start a new End after the object is enabled again.
        /// </summary>
        private void OnDisable()
        {
            StopAllCoroutines();
            end = null;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // Hits only non-trigger root colliders that have a rigidbody and sit on a layer not in
            // mask. With the parent on layer 8 (mask 256), a layer 8 collider gives 256 | 256 =
            // 256 and is skipped; a layer 9 one gives 768 and passes.
            if (mask.value != (mask.value | 1 << other.gameObject.layer)
                && !other.isTrigger
                && other.transform.parent == null
                && other.attachedRigidbody != null)
            {
                Health health = other.gameObject.GetComponentInParent<Health>();
                Attack(health, other);
            }
        }

        private void Attack(Health target, Collider2D other)
        {
            if (target != null)
            {
                PlayCharHit(other);
                if (!PhotonNetwork.IsConnected)
                {
                    target.TakeDamage(damage, null, 0);
                    return;
                }

                var target_photonView = target.ThisPhotonView();

                // Index of the hit rigidbody in the target's BodyRB array, sent as the last RPC
                // argument; it is -1 when the array is empty or does not hold that body.
                var number = target.BodyRB().Length == 0 ? -1 : System.Array.IndexOf(target.BodyRB(), other.GetComponent<Rigidbody2D>());

                target_photonView.RPC("TakeDamageNetwork", RpcTarget.All, new object[] { damage, null, null, 0.0F, number });

            }
        }

        private Vector3 Heading(Collider2D other)
        {
            return other.transform.position - transform.position;
        }

        private float Distance(Vector3 heading)
        {
            return heading.magnitude;
        }

        private Vector3 Direction(Collider2D other)
        {
            return Heading(other) / Distance(Heading(other));
        }
        private Quaternion RotationToTarget(Collider2D other)
        {
            // Rad2Deg converts radians to degrees, e.g. atan2(1, 1) = 0.785 rad gives 45 degrees.
            return Quaternion.AngleAxis(Mathf.Atan2(Heading(other).y, Heading(other).x) * Mathf.Rad2Deg, Vector3.forward);
        }
        /// <summary>
        /// AngleAxis about -forward turns the other way, so a target at 45 degrees gives a -45
        /// degree turn about z.
        /// </summary>
        private Quaternion InverseRotationToTarget(Collider2D other)
        {
            return Quaternion.AngleAxis(Mathf.Atan2(Heading(other).y, Heading(other).x) * Mathf.Rad2Deg, -Vector3.forward);
        }
        internal void PlayHit()
        {
            hitEffect.Play();
        }

        private void PlayCharHit(Collider2D other)
        {
            hitCharEffect.gameObject.SetActive(true);
            hitCharEffect.transform.rotation = InverseRotationToTarget(other);
            hitCharEffect.Play();
        }

        /// <summary>
        /// The end guard lets only one End run at a time; OnEnable, OnDisable and ShieldAbort clear
        /// it.
        /// </summary>
        internal void PlayEnd()
        {
            if (end == null)
                end = StartCoroutine(End());
        }

        internal void ShieldAbort(System.Action callback)
        {
            StopAllCoroutines();
            end = null;
            callback();
        }

        internal void ActivateShield(float workTime, System.Action endCallback, float _damage)
        {
            damage = _damage;
            StartCoroutine(Work(workTime, endCallback));
        }

        /// <summary>
        /// Counts workTime down by fixedDeltaTime after each physics step. PlayEnd and endCallback
        /// run once i falls below zero; the check at the top exits with neither call whenever i is
        /// at most zero, as with a workTime of 0.
        /// </summary>
        private IEnumerator Work(float workTime, System.Action endCallback)
        {
            float i = workTime;
            do
            {
                if (i <= 0)
                {
                    yield break;
                }
                yield return new WaitForFixedUpdate();
                i -= Time.fixedDeltaTime;

            } while (i >= 0);
            PlayEnd();
            endCallback();
        }
        /// <summary>
        /// Shows the end effect in place of the main shield for the effect's duration, then turns
        /// the main shield back on and the end effect off for the next use. With no parent, the
        /// next OnEnable disables the object, so it must be reparented before reuse.
        /// </summary>
        private IEnumerator End()
        {
            mainShield.gameObject.SetActive(false);
            endEffect.gameObject.SetActive(true);
            endEffect.Play();

            yield return new WaitForSeconds(endEffect.main.duration);

            mainShield.gameObject.SetActive(true);
            endEffect.gameObject.SetActive(false);

            gameObject.transform.parent = null;

            gameObject.SetActive(false);
        }
    }
}
