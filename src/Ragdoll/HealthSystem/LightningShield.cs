/*
 * Shocks bodies that touch a lightning boost shield. A trigger contact from a non-trigger,
 * parented collider with a rigidbody, belonging to another character's Health, starts an attack.
 * The attack turns the attack effect toward the target, pushes its rigidbody away from the shield
 * and deals damage: directly when offline, or as a TakeDamageNetwork RPC to all clients when
 * online. ActivateShield sets force and damage from boost and upgrade data, and masks out the
 * layer of the shield's parent so the host's own body is skipped.
 */
using UnityEngine;
using SOLID.Effects;
using Ragdoll.Boosts;
using Ragdoll.Upgrades;
using Photon.Pun;
using Ragdoll.HealthSystem;
using System.Collections;

namespace Ragdoll.HealthSystem
{
    public class LightningShield : Shield
    {
        [SerializeField] private GameObject attackOffsetHolder;

        private float force;
        private float damage;
        private LayerMask mask;

        private Coroutine attacker;

        private void OnEnable()
        {
            // A routine left over from a previous use is stopped, so a pooled shield starts with
            // no attack pending.
            if (attacker != null)
            {
                StopCoroutine(attacker);
                attacker = null;
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // The first test is true when the collider's layer bit is not in mask.
            if (mask.value != (mask | (1 << other.gameObject.layer)) && !other.isTrigger && other.transform.parent != null && other.attachedRigidbody != null)
            {
                var target = other.gameObject.GetComponentInParent<Health>();
                if (target != hostHealth)
                    Attack(target, other);
            }
        }

        private void Attack(Health target, Collider2D other)
        {
            // attacker holds the running routine; a new one starts only when it is null.
            if (attacker == null)
                attacker = StartCoroutine(AttackRoutine(target, other));
        }

        IEnumerator AttackRoutine(Health target, Collider2D other)
        {
            AttackMethod(target, other);
            yield return new WaitForSeconds(0.1f);
            attacker = null;
        }

        private void AttackMethod(Health target, Collider2D other)
        {
            if (target != null)
            {
                // Example: a target straight above gives a heading of (0, 1) and an Atan2 of 90
                // degrees, so the holder turns 90 degrees about z.
                attackOffsetHolder.transform.localRotation = RotationToTarget(other);
                PlayAttack();

                other.attachedRigidbody.AddForce(Direction(other) * force);
                if (!PhotonNetwork.IsConnected)
                {
                    target.TakeDamage(damage, null, force);
                }
                else
                {
                    var photonView = target.ThisPhotonView();
                    // The index of the touched rigidbody in the target's body array, or -1 when
                    // the array is empty or the body is not in it.
                    var id = (target.BodyRB().Length == 0) ? -1 : System.Array.IndexOf(target.BodyRB(), other.GetComponent<Rigidbody2D>());
                    photonView.RPC("TakeDamageNetwork", RpcTarget.All, damage, null, null, force, id);
                }
            }
            // Clearing attacker lets the next contact start a new routine.
            attacker = null;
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
            return Quaternion.AngleAxis(Mathf.Atan2(Heading(other).y, Heading(other).x) * Mathf.Rad2Deg, Vector3.forward);
        }

        internal override void ActivateShield(BoostData data, ShieldUpgradeData upgradeData, Health health, float workTime)
        {
            force = data.LightningShield.force;
            damage = data.LightningShield.damage + upgradeData.Damage;
            base.ActivateShield(data, upgradeData, health, workTime);

            // The mask is reset so that reactivating on a new parent does not keep the old layer.
            mask = default(LayerMask);

            if (transform.parent != null)
                mask.value |= 1 << transform.parent.gameObject.layer;
        }
    }
}
