/*
 * Deals contact damage around the host. The trigger must be a non-trigger root collider with a
 * rigidbody, on a layer other than the shield parent's. It damages the Health above that collider
 * with no force: directly when offline, or as a TakeDamageNetwork RPC to all clients when online.
 * The character-hit effect plays, turned by the mirrored angle to the target. ActivateShield sets
 * damage and reach from boost and upgrade data, resizes the capsule, then starts the base timer
 * and builds the layer mask.
 */
using UnityEngine;
using SOLID.Effects;
using Ragdoll.Boosts;
using Ragdoll.Upgrades;
using Photon.Pun;

namespace Ragdoll.HealthSystem
{
    class SpinesShield : Shield
    {
        private float damage;
        private LayerMask mask;
        [SerializeField] private CapsuleCollider2D capsule;

        private float distance;
        private Vector2 baseSize;

        private void OnValidate()
        {
            capsule = GetComponent<CapsuleCollider2D>();
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // Only colliders whose transform has no parent pass, and their layer bit must be
            // absent from mask.
            if (mask.value != (mask | (1 << other.gameObject.layer)) && !other.isTrigger && other.transform.parent == null && other.attachedRigidbody != null)
            {
                var target = other.gameObject.GetComponentInParent<Health>();
                Attack(target, other);
            }
        }

        private void Attack(Health target, Collider2D other)
        {
            if (target != null)
            {
                // Rotating about -z flips the angle's sign; example: a target straight above, with
                // an Atan2 of 90 degrees, gives a rotation of -90 degrees about z.
                charHit.effect.transform.rotation = InverseRotationToTarget(other);
                PlayCharHit();

                if (!PhotonNetwork.IsConnected)
                {
                    target.TakeDamage(damage, null, 0);
                }
                else
                {
                    var photonView = target.ThisPhotonView();
                    // The index of the touched rigidbody in the target's body array, or -1 when
                    // the array is empty or the body is not in it.
                    var id = (target.BodyRB().Length == 0) ? -1 : System.Array.IndexOf(target.BodyRB(), other.GetComponent<Rigidbody2D>());
                    photonView.RPC("TakeDamageNetwork", RpcTarget.All, damage, null, null, 0f, id);
                }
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
            return Quaternion.AngleAxis(Mathf.Atan2(Heading(other).y, Heading(other).x) * Mathf.Rad2Deg, Vector3.forward);
        }

        private Quaternion InverseRotationToTarget(Collider2D other)
        {
            return Quaternion.AngleAxis(Mathf.Atan2(Heading(other).y, Heading(other).x) * Mathf.Rad2Deg, -Vector3.forward);
        }

        internal override void ActivateShield(BoostData data, ShieldUpgradeData upgradeData, Health health, float workTime)
        {
            damage = data.SpinesShield.damage + upgradeData.Damage;

            // Both capsule axes grow by distance from the capsule's own size, so upgrades extend
            // the reach and a second activation does not add to the first.
            distance = data.SpinesShield.distance + upgradeData.Distance;
            // A zero baseSize marks that the size has not been captured yet; example: a capsule of
            // (1, 2) with distance 0.5 becomes (1.5, 2.5).
            if (baseSize == Vector2.zero) baseSize = capsule.size;
            capsule.size = new Vector2(baseSize.x + distance, baseSize.y + distance);

            base.ActivateShield(data, upgradeData, health, workTime);

            mask = default(LayerMask);

            // The parent's layer is masked out so the host's own body does not trigger damage.
            if (transform.parent != null)
                mask.value |= 1 << transform.parent.gameObject.layer;
        }
    }
}
