/*
 * Reflects hostile bullets. A collision from a rigidbody on one of the opposing bullet layers that
 * carries a CollisionEffectsController triggers a reflection. The bullet gets ApplyDamageMirror
 * with the host's rigidbody, is credited to the host's Target and is moved onto the host side's
 * bullet layer, and the attack effect plays. ActivateShield picks the opposing bullet layers from
 * the host's body layer, and ChangeLayer maps the parent's body layer to that side's own bullet
 * layer.
 */
using Ragdoll.Boosts;
using Ragdoll.Upgrades;
using UnityEngine;
using SOLID.Effects;
using Photon.Pun;
using Ragdoll.HealthSystem;

namespace Ragdoll.HealthSystem
{
    public class MirrorShield : Shield
    {
        private LayerMask mask;

        private float force;
        private float reflection;
        private Rigidbody2D rb;

        /// <summary>
        /// The host Health, stored by ActivateShield so Attack can credit reflected bullets to it.
        /// </summary>
        private Health hashedHealth;

        private void OnCollisionEnter2D(Collision2D other)
        {
            // The first test is true when the collider's layer bit is set in mask.
            if (mask.value == (mask | (1 << other.gameObject.layer)) && other.rigidbody != null)
            {
                var bullet = other.gameObject.GetComponent<CollisionEffectsController>();
                if (bullet != null)
                    Attack(other, bullet);
            }
        }

        private void Attack(Collision2D target, CollisionEffectsController bullet)
        {
            if (target != null)
            {
                bullet.ApplyDamageMirror(rb);
                // The host becomes the shooter, so hits from the reflected bullet count as the
                // host's.
                bullet.shootedUnit = hashedHealth.CurrentHealthUser();
                
                // After the change the bullet sits on a layer outside mask, so this shield does
                // not reflect it again. Example: a host on bodyLayer turns an enemy bullet into a
                // player bullet, which its mask does not hold.
                ChangeLayer(bullet.gameObject);

                PlayAttack();
            }
        }

        void ChangeLayer(GameObject go)
        {
            // Needs a parent; when the parent's layer is none of the four body layers, the bullet
            // keeps its layer.
            if (transform.parent.gameObject.layer == GlobalController.instance.gameSettings.layerMask.bodyLayer)
            {
                go.layer = GlobalController.instance.gameSettings.layerMask.playerBulletLayer;
            }
            else if(transform.parent.gameObject.layer==GlobalController.instance.gameSettings.layerMask.enemyBodyLayer)
            {
                go.layer = GlobalController.instance.gameSettings.layerMask.enemyBulletLayer;
            }
            else if(transform.parent.gameObject.layer == GlobalController.instance.gameSettings.layerMask.secondBodyLayer)
            {
                go.layer = GlobalController.instance.gameSettings.layerMask.secondPlayerBulletLayer;
            }
            else if (transform.parent.gameObject.layer == GlobalController.instance.gameSettings.layerMask.secondEnemyBodyLayer)
            {
                go.layer = GlobalController.instance.gameSettings.layerMask.secondEnemyBulletLayer;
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

        internal override void ActivateShield(BoostData data, ShieldUpgradeData upgradeData, Health health, float workTime)
        {
            force = data.MirrorShield.force;
            reflection = data.MirrorShield.reflection + upgradeData.Reflect;
            base.ActivateShield(data, upgradeData, health, workTime);

            // The mask is reset so layers from an earlier activation do not carry over.
            mask = default(LayerMask);
            hashedHealth = health;
            // The first Rigidbody2D on this object or above it is the one handed to
            // ApplyDamageMirror.
            rb = gameObject.GetComponentInParent<Rigidbody2D>();

            // Each body layer gets the three bullet layers that are not its own; for example,
            // enemyBodyLayer leaves out enemyBulletLayer, so the enemy's own shots are not
            // reflected.
            if (health.gameObject.layer == GlobalController.instance.gameSettings.layerMask.enemyBodyLayer)
            {
                mask.value |= (1 << GlobalController.instance.gameSettings.layerMask.playerBulletLayer);
                mask.value |= (1 << GlobalController.instance.gameSettings.layerMask.secondPlayerBulletLayer);
                mask.value |= (1 << GlobalController.instance.gameSettings.layerMask.secondEnemyBulletLayer);
            }
            else if(health.gameObject.layer == GlobalController.instance.gameSettings.layerMask.bodyLayer)
            {
                mask.value |= (1 << GlobalController.instance.gameSettings.layerMask.enemyBulletLayer);
                mask.value |= (1 << GlobalController.instance.gameSettings.layerMask.secondPlayerBulletLayer);
                mask.value |= (1 << GlobalController.instance.gameSettings.layerMask.secondEnemyBulletLayer);
            }
            else if (health.gameObject.layer == GlobalController.instance.gameSettings.layerMask.secondBodyLayer)
            {
                mask.value |= (1 << GlobalController.instance.gameSettings.layerMask.enemyBulletLayer);
                mask.value |= (1 << GlobalController.instance.gameSettings.layerMask.playerBulletLayer);
                mask.value |= (1 << GlobalController.instance.gameSettings.layerMask.secondEnemyBulletLayer);
            }
            else if(health.gameObject.layer == GlobalController.instance.gameSettings.layerMask.secondEnemyBodyLayer)
            {
                mask.value |= (1 << GlobalController.instance.gameSettings.layerMask.enemyBulletLayer);
                mask.value |= (1 << GlobalController.instance.gameSettings.layerMask.secondPlayerBulletLayer);
                mask.value |= (1 << GlobalController.instance.gameSettings.layerMask.playerBulletLayer);
            }
        }
    }
}
