/*
 * Turns a physics projectile or trap into an explosive. On enable it unfreezes the body and, for
 * timed grenades, starts a countdown. A qualifying collision or the finished countdown runs
 * Explosion, which gathers every IDamageable within the explosion collider's radius, damages each
 * once, freezes the body and schedules DisableCollider after explosionTime. The exploded flag
 * stops a second collision or the timer from detonating again until EnableVirtual clears it.
 * Damage is applied locally when offline or when the target is already dead, and is otherwise sent
 * as RPCs from the master client.
 */
using Ragdoll;
using Ragdoll.Offers;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using Ragdoll.HealthSystem;

public class ExplosionCon : CollisionEffectsController
{
    [Header("Explosion")]
    public bool grenadeBodyTime;
    public bool explodeAllBodies;
    public float timeToExplosion;
    public CircleCollider2D explosionCol;
    public float explosionTime;
    bool exploded;

    /// <summary>
    /// Resets the per-activation state so a reactivated object can explode again; the collider
    /// stays off until Explosion, so it registers nothing before detonation.
    /// </summary>
    public override void EnableVirtual()
    {
        rb.constraints = RigidbodyConstraints2D.None;
        explosionCon = this;
        exploded = false;
        if (explosionCol != null)
            explosionCol.enabled = false;
        if (grenadeBodyTime)
            StartCoroutine(ExplosionAfterTime());
    }
    /// <summary>
    /// Timed grenades detonate early only on contact with a body (CheckBody), while other
    /// explosives detonate on any contact; nothing happens while canDamage is false.
    /// </summary>
    public override void CollisionVirtual(Collision2D other)
    {
        if (!canDamage) return;
        if (grenadeBodyTime)
        {
            if (CheckBody(other.gameObject) && !exploded)
            {
                // Cancels this object's pending ExplosionAfterTime countdown, so the timer does
                // not run a second detonation path.
                StopAllCoroutines();//stop other grenades
                BodyEffectAudio(other);
                Explosion();
            }
        }
        else
        {
            if (!exploded)
            {
                SelectAudioEffect(other);
                Explosion();
            }
        }
    }

    public override void PlayWithDelayMethod()
    {
        base.PlayWithDelayMethod();
    }

    void Explosion()
    {
        exploded = true;
        explosionCol.enabled = true;
        // A character can have several colliders in range, so this list deduplicates targets and
        // each IDamageable is damaged once per explosion.
        List<IDamageable> damagers = new List<IDamageable>();
        Collider2D[] colliders = Physics2D.OverlapCircleAll(explosionCol.transform.position, explosionCol.radius);
       
        if (effectsList.damagebleType == DamagebleType.Traps && effectsList.trapsType == TrapsType.Bomb) PlayWithDelayMethod();
        foreach (Collider2D coll in colliders)
        {
            IDamageable idm = coll.GetComponent<IDamageable>();
            // A body-part collider without its own IDamageable falls back to its parent's, so
            // limbs count toward the character that owns them.
            if (idm == null && CheckBody(coll.gameObject) && coll.transform.parent != null)
                idm = coll.transform.parent.GetComponent<IDamageable>();
            if (idm != null)
            {
                if (!damagers.Contains(idm))
                    damagers.Add(idm);
            }
        }

        for (int i = 0; i < damagers.Count; i++)
        {
            ApplyDamageByExplosion(damagers[i]);
        }
        // Freezes the body in place, then keeps the collider enabled for explosionTime seconds
        // before DisableCollider runs; Invoke finds the method by its name string, so renaming
        // DisableCollider breaks this.
        StopRB();
        Invoke("DisableCollider", explosionTime);
    }

    void ApplyDamageByExplosion(IDamageable damageScript)
    {       
        // Skips the unit that caused the explosion, unless explodeAllBodies or noTarget is set.
        if (shootedUnit == damageScript.CurrentHealthUser() && !explodeAllBodies && !noTarget)
            return;
        damageScript.SetDamageFrom(shootedUnit);
        GameObject hitObj = ((MonoBehaviour)damageScript).gameObject;

        // The local path runs when offline, or when online and the target reports it is not alive;
        // otherwise only the master client sends damage, and other clients do nothing.
        if (!PhotonNetwork.IsConnected || (PhotonNetwork.IsConnected && !damageScript.Alive()))
        {
            bool body = CheckBody(hitObj.gameObject);
            OneMoreChance oneMore = new OneMoreChance();
            // If OneMoreChance grants a reprieve, damage is cancelled when there is no attacker or
            // the attacker still has health above zero; with a dead attacker it falls through and
            // damage is applied.
            if (oneMore.GetOneMoreChanse(shootedUnit, damageScript.CurrentHealthUser(), effectsList.damage + extraDamage, null, effectsList.deathForce, hdm, damageScript))
            {
                if (shootedUnit == null || (shootedUnit != null && shootedUnit.TargetHealth() > 0))
                    return;
            }
            if (body && hdm != null)
                hdm.UpdateDamageAmount(shootedUnit, damageScript.CurrentHealthUser(), effectsList.damage + extraDamage);
            damageScript.TakeDamage(effectsList.damage + extraDamage, null, effectsList.deathForce);
        }
        else if (PhotonNetwork.IsMasterClient)
        {
            PhotonView targetView = damageScript.ThisPhotonView();
            if (CheckBody(hitObj.gameObject) && hdm != null)
            {
                PhotonView attacker = shootedUnit == null ? null : PhotonView.Get(shootedUnit.gameObject);
                int _attacker = attacker == null ? -2 : attacker.ViewID;
                hdm.photonView.RPC("UpdateDamageAmountNetwork", RpcTarget.All, new object[] { _attacker, targetView.ViewID, effectsList.damage + extraDamage });
            }
            targetView.RPC("TakeDamageNetwork", RpcTarget.All, new object[] { effectsList.damage + extraDamage, null, null, effectsList.deathForce, -1 });
        }
    }

    IEnumerator ExplosionAfterTime()
    {
        // lifeTimeMod lengthens or shortens the fuse: timeToExplosion 3 and lifeTimeMod 0.5
        // detonate after 3.5 seconds.
        yield return new WaitForSeconds(timeToExplosion + lifeTimeMod);
        ExplosionWithEffect();
    }

    internal void ExplosionWithEffect()
    {
        if (!exploded)
        {
            GetEffect(effectsList.bodyImpact, null, effectsList.bodyImpactRotate, effectsList.flipBodyImpactEffect, effectsList.makeBodyChild, true);
            if (audioData != null)
                AudioManager.instance.PlayOneShotEffectsMixer(audioData.bodyImpactAudio);
            Explosion();
        }
    }

    void DisableCollider()
    {
        explosionCol.enabled = false;
        // Only timed grenades deactivate their GameObject after the blast; other explosives stay
        // active with a frozen body.
        if (grenadeBodyTime)
        {
            this.gameObject.SetActive(false);
        }
    }

    void StopRB()
    {
        rb.constraints = RigidbodyConstraints2D.FreezeAll;
    }
}
