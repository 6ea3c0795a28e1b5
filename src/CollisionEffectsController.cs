/*
 * Handles hits from a projectile, turret shot or trap: each collision spawns a pooled impact
 * effect and a sound chosen by what was struck, then damages the IDamageable above the hit object.
 * Damage is applied locally when offline or when the target is already dead, and otherwise only by
 * the master client through Photon RPCs sent to all clients. The canDamage flag gates hits: it is
 * cleared after each hit and restored by the cooldown or start-delay coroutines, and OnEnable
 * resets it with the other per-use state. Subclasses hook in through EnableVirtual,
 * CollisionVirtual and PlayWithDelayMethod.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ragdoll.HealthSystem;
using Ragdoll.Offers;
using Ragdoll.Targets;
using Managers;
using Photon.Pun;

public class CollisionEffectsController : MonoBehaviour
{
    public ImpactEffectsList effectsList;
    /// <summary>
    /// Seconds canDamage stays false after a hit; at 0 or below it stays false until the next
    /// enable.
    /// </summary>
    public float damageCooldown;
    /// <summary>
    /// Seconds after enabling before any hit can apply damage.
    /// </summary>
    public float startDamageDelay;
    /// <summary>
    /// Hits on the IDamageable whose health user is this unit are skipped unless noTarget is set.
    /// </summary>
    internal Target shootedUnit;
    internal bool noTarget; //сработает только при неизвестной пуле
    internal HealthDamageManager hdm;
    internal PhotonView photonView;
    internal GunAudioFiles audioData;
    internal TurretAudioFiles turretAudioData;
    internal TrapAudioFiles trapAudioData;
    internal bool canDamage = true;
    //===Internal Info===
    internal float extraDamage;
    internal Rigidbody2D rb;
    internal LineDrawer ld;
    internal Collider2D col;
    internal Transform targetTransform;
    internal float lifeTimeMod; //манипулирование временем жизни объекта до уничтожения
    /// <summary>
    /// Reset on enable; CrabController adds it to its horizontal speed.
    /// </summary>
    internal float crabSpeedMod;
    internal ExplosionCon explosionCon;
    /// <summary>
    /// True while a thorn sound's PlayWithDelay coroutine runs.
    /// </summary>
    protected bool isPlaying;
    #region Enable Disable
    void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        ld = GetComponent<LineDrawer>();
        hdm = FindObjectOfType<HealthDamageManager>();
        photonView = PhotonView.Get(this);
        col = GetComponent<Collider2D>();

        // Only the audio set matching damagebleType is loaded, and only when playAudio is set; the
        // others stay null, which the endpoint methods check before playing.
        if (effectsList.damagebleType == DamagebleType.Gun)
        {
            if (effectsList.playAudio)
            {
                audioData = AudioManager.instance.audioFiles.GetAudioByEnum(effectsList.type);
            }
        }
        else if (effectsList.damagebleType == DamagebleType.Turret)
        {
            if (effectsList.playAudio)
            {
                turretAudioData = AudioManager.instance.audioFiles.GetTurretAudioByEnum(effectsList.type);
            }
        }
        else if (effectsList.damagebleType == DamagebleType.Traps)
        {
            if (effectsList.playAudio)
            {
                trapAudioData = AudioManager.instance?.audioFiles?.GetTrapAudioByEnum(effectsList.trapsType);
            }
        }
    }
    void OnEnable()
    {

        // Every per-use value is reset so a re-enabled object starts without its last target,
        // bonus damage or cooldown.
        shootedUnit = null;
        noTarget = false;
        col.enabled = true;
        extraDamage = 0;
        crabSpeedMod = 0;
        canDamage = true;
        // Called after the reset so overrides see clean state, and before the start delay, which
        // clears canDamage again.
        EnableVirtual();
        if (startDamageDelay > 0f)
        {
            StartCoroutine(StartDamageDelay());
        }
    }
    public virtual void EnableVirtual()
    {
    }
    void OnDisable()
    {
        targetTransform = null;
        // The lifetime bonus is set before the next enable, so it is cleared here rather than there.
        lifeTimeMod = 0;
        col.enabled = false;
        StopAllCoroutines();
        // A thorn sound stopped midway clears its flags here, or no thorn sound plays again.
        if (isPlaying) AudioManager.instance.isThornsPlaying = false;
        isPlaying = false;
    }
    #endregion
    #region Endpoints
    internal void BodyEffectAudio(Collision2D other)
    {
        // Body hits are the only ones that pass the flip option to the effect.
        GetEffect(effectsList.bodyImpact, other, effectsList.bodyImpactRotate, effectsList.flipBodyImpactEffect, effectsList.makeBodyChild, false);
        if (effectsList.damagebleType == DamagebleType.Gun)
        {
            if (audioData != null)
            {
                AudioManager.instance.PlayOneShotEffectsMixer(audioData.bodyImpactAudio);
            }
        }
        else if (effectsList.damagebleType == DamagebleType.Turret)
        {
            if (turretAudioData != null)
            {
                AudioManager.instance?.PlayOneShotEffectsMixer(turretAudioData.bodyImpactAudio);
            }
        }
        else if ((effectsList.damagebleType == DamagebleType.Traps)
            && (effectsList.trapsType == TrapsType.Thorns))
        {
            // Thorn traps play through the delayed path; other trap types make no body sound.
            PlayWithDelayMethod();
        }


    }

	public virtual void PlayWithDelayMethod()
    {
		// A call while the previous thorn sound's coroutine is still running is dropped.
		if(!isPlaying)
        {
			StartCoroutine(PlayWithDelay());
        }
    }

	private IEnumerator PlayWithDelay()
    {
		isPlaying = true;
		AudioManager.instance.isThornsPlaying = true;
		if (trapAudioData != null)
		{
			AudioManager.instance?.PlayOneShotTrapEffectsMixer(trapAudioData.damageClip);
		}
		// Both flags clear after the next physics step, so this object plays at most one thorn
		// sound per step.
		yield return new WaitForFixedUpdate();
		AudioManager.instance.isThornsPlaying = false;
		isPlaying = false;
	}

    void ObstacleEffectAudio(Collision2D other)
    {
        // An obstacle with no effect of its own, or no audio clip below, falls back to the wall
        // one.
        if (effectsList.obstacleImpact != null)
        {
            GetEffect(effectsList.obstacleImpact, other, effectsList.obstacleImpactRotate, false, effectsList.makeObstacleChild, false);
        }
        else
        {
            GetEffect(effectsList.wallImpact, other, effectsList.wallImpactRotate, false, effectsList.makeWallChild, false);
        }
        if (effectsList.damagebleType == DamagebleType.Gun)
        {
            if (audioData != null)
            {
                if (audioData.obstacleImpactAudio != null)
                {
                    AudioManager.instance.PlayOneShotEffectsMixer(audioData.obstacleImpactAudio);
                }
                else
                {
                    AudioManager.instance.PlayOneShotEffectsMixer(audioData.wallImpactAudio);
                }
            }
        }
        else if (effectsList.damagebleType == DamagebleType.Turret)
        {
            if (turretAudioData != null)
            {
                if (turretAudioData.obstacleImpactAudio != null)
                {
                    AudioManager.instance?.PlayOneShotEffectsMixer(turretAudioData.obstacleImpactAudio);
                }
                else
                {
                    AudioManager.instance.PlayOneShotEffectsMixer(turretAudioData.wallImpactAudio);
                }
            }
        }

    }
    void WallEffectAudio(Collision2D other)
    {
        GetEffect(effectsList.wallImpact, other, effectsList.wallImpactRotate, false, effectsList.makeWallChild, false);
        if (effectsList.damagebleType == DamagebleType.Gun)
        {
            if (audioData != null)
            {
                AudioManager.instance.PlayOneShotEffectsMixer(audioData.wallImpactAudio);
            }
        }
        else if (effectsList.damagebleType == DamagebleType.Turret)
        {
            if (turretAudioData != null)
            {
                AudioManager.instance?.PlayOneShotEffectsMixer(turretAudioData.wallImpactAudio);
            }
        }
    }
    #endregion
    #region Support methods
    internal void SelectAudioEffect(Collision2D other)
    {
        // Body layers win over tags; objects tagged obstacle or trampoline get obstacle effects,
        // everything else counts as a wall.
        if (CheckBody(other.gameObject))
        {
            BodyEffectAudio(other);
        }
        else if ((other.gameObject.CompareTag("obstacle")) || (other.gameObject.CompareTag("trampoline")))
        {
            ObstacleEffectAudio(other);
        }
        else
        {
            WallEffectAudio(other);
        }
    }
    #endregion

    void OnCollisionEnter2D(Collision2D other)
    {
        bool ifReturn = false;
        // A mirror shield hit bounces the object and never reaches the damage path.
        MirrorShieldImpact(other, out ifReturn);
        if (!ifReturn)
        {
            CollisionVirtual(other);
        }
    }


    public virtual void CollisionVirtual(Collision2D other)
    {
        if (canDamage)
        {
            ApplyDamage(other);
        }
    }
    private void MirrorShieldImpact(Collision2D other, out bool ifReturn)
    {
        ifReturn = false;
        if ((other.gameObject.layer == GlobalController.instance.gameSettings.layerMask.shieldLayer)
            && (other.gameObject.CompareTag("mirrorShield")))
        {

            // otherRigidbody is this object's body. Its velocity keeps the relative speed but
            // points along the contact normal, e.g. speed 10 against normal (0,1) gives (0,10),
            // with spin removed; kinematic bodies are left as they are.
            if (!other.otherRigidbody.isKinematic)
            {
                other.otherRigidbody.velocity = other.relativeVelocity.magnitude * other.GetContact(0).normal;
                other.otherRigidbody.angularVelocity = 0;
            }
            ifReturn = true;
        }
    }

    internal void ApplyDamage(Collision2D other)
    {
        // Effects and sounds play for every damaging collision, before checking whether the object
        // hit can take damage.
        SelectAudioEffect(other);

        IDamageable idmg = other.gameObject.GetComponentInParent<IDamageable>();
        
        // Returning here leaves canDamage set, so no cooldown starts after hitting something that
        // cannot be damaged.
        if (idmg == null) { return; }
        if(shootedUnit != idmg.CurrentHealthUser() || noTarget)
        {
            idmg.SetDamageFrom(shootedUnit);
            // The local path runs when offline, and also online when the target is already dead.
            if ((!PhotonNetwork.IsConnected) || !idmg.Alive())
			{
                // If OneMoreChance absorbs the hit and the shooter is missing or still alive, the
                // method returns with no damage and no cooldown.
                if (new OneMoreChance().GetOneMoreChanse(shootedUnit, idmg.CurrentHealthUser(), effectsList.damage + extraDamage, other, effectsList.deathForce, hdm, idmg))
                {
                    if (shootedUnit == null || (shootedUnit != null && shootedUnit.TargetHealth() > 0))
                    {
                        return;
                    }
                }
                #region damage
                // The damage manager is told only about hits on a body layer.
                if (CheckBody(other.gameObject) && hdm != null)
                {
                    //шаг 1 -- урон по которому мы проверяем конец объекта
                    //шаг 2 -- урон с которым будет применено попадание
                    hdm.UpdateDamageAmount(shootedUnit, idmg.CurrentHealthUser(), effectsList.damage + extraDamage);
                }
                idmg.TakeDamage(effectsList.damage + extraDamage, other, effectsList.deathForce);
                #endregion
            }
            else if (PhotonNetwork.IsMasterClient)
            {
                #region photonNetworkDamage
                //делаем это только на сервере
                PhotonView targetIDMG = idmg.ThisPhotonView();

                // Other connected clients never reach this branch; they apply no damage but still
                // clear canDamage below.
                if (hdm != null)
                {
                    PhotonView shootedView = shootedUnit == null ? null : PhotonView.Get(shootedUnit.gameObject);
                    // -2 is sent when there is no shooter.
                    int shootedViewID = shootedView == null ? -2 : shootedView.ViewID;
                    hdm.photonView.RPC("UpdateDamageAmountNetwork", RpcTarget.All, shootedViewID, targetIDMG.ViewID, effectsList.damage + extraDamage);
                }

                // Index of the struck rigidbody in the target's body list; -1 when the list is
                // empty or the body is not in it.
                int contactRb = idmg.BodyRB().Length == 0 ? -1 : System.Array.IndexOf(idmg.BodyRB(), other.rigidbody);

                targetIDMG.RPC("TakeDamageNetwork", RpcTarget.All, effectsList.damage + extraDamage, other.GetContact(0).point,
                    other.GetContact(0).normal, effectsList.deathForce, contactRb);
                #endregion
            }
        }

        // canDamage is cleared even when the shooter check skipped damage, so the cooldown still
        // applies.
        canDamage = false;
        if (damageCooldown > 0f)
            StartCoroutine(DamageCooldown());
    }


    /// <summary>
    /// Same damage rules as ApplyDamage, for a rigidbody with no collision: no effect or sound
    /// plays, OneMoreChance and TakeDamage get a null collision, and the RPC sends null contact
    /// point and normal.
    /// </summary>
    internal void ApplyDamageMirror(Rigidbody2D other)
    {
        IDamageable idmg = other.gameObject.GetComponentInParent<IDamageable>();

        if (idmg == null) { return; }
        if (shootedUnit != idmg.CurrentHealthUser() || noTarget)
        {
            idmg.SetDamageFrom(shootedUnit);
            if ((!PhotonNetwork.IsConnected) || !idmg.Alive())
            {
                if (new OneMoreChance().GetOneMoreChanse(shootedUnit, idmg.CurrentHealthUser(), effectsList.damage + extraDamage, null, effectsList.deathForce, hdm, idmg))
                {
                    if (shootedUnit == null || (shootedUnit != null && shootedUnit.TargetHealth() > 0))
                    {
                        return;
                    }
                }
                #region damage
                if (CheckBody(other.gameObject) && hdm != null)
                {
                    //шаг 1 -- урон по которому мы проверяем конец объекта
                    //шаг 2 -- урон с которым будет применено попадание
                    hdm.UpdateDamageAmount(shootedUnit, idmg.CurrentHealthUser(), effectsList.damage + extraDamage);
                }
                idmg.TakeDamage(effectsList.damage + extraDamage, null, effectsList.deathForce);
                #endregion
            }
            else if (PhotonNetwork.IsMasterClient)
            {
                #region photonNetworkDamage
                //делаем это только на сервере
                PhotonView targetIDMG = idmg.ThisPhotonView();

                if (hdm != null)
                {
                    PhotonView shootedView = shootedUnit == null ? null : PhotonView.Get(shootedUnit.gameObject);
                    int shootedViewID = shootedView == null ? -2 : shootedView.ViewID;
                    hdm.photonView.RPC("UpdateDamageAmountNetwork", RpcTarget.All, shootedViewID, targetIDMG.ViewID, effectsList.damage + extraDamage);
                }

                int contactRb = idmg.BodyRB().Length == 0 ? -1 : System.Array.IndexOf(idmg.BodyRB(), other);

                targetIDMG.RPC("TakeDamageNetwork", RpcTarget.All, effectsList.damage + extraDamage, null,
                    null, effectsList.deathForce, contactRb);
                #endregion
            }
        }

        canDamage = false;
        if (damageCooldown > 0f)
            StartCoroutine(DamageCooldown());
    }


    internal void GetEffect(GameObject go, Collision2D other, bool rotate, bool flip, bool makeChild, bool atPosition)
    {
        // A null prefab means no effect is spawned.
        if (go == null) { return; }

        GameObject effect = ObjectPooler.instance.GetPooledObject(go);

        // The effect sits at the first contact point, or at this object's position when atPosition
        // is set.
        if (atPosition == false)
        {
            effect.transform.position = other.GetContact(0).point;
        }
        else
        {
            effect.transform.position = transform.position;
        }

        // Facing the contact normal applies only at the contact point; flip turns it the other
        // way, and any RotateTextureSheet gets the same vector.
        if (rotate && !atPosition)
        {
            RotateTextureSheet rotTex = effect.GetComponent<RotateTextureSheet>();
            if (!flip)
            {
                effect.transform.forward = other.GetContact(0).normal;
                if (rotTex != null)
                {
                    rotTex.normal = other.GetContact(0).normal;
                }
            }
            else
            {
                effect.transform.forward = -other.GetContact(0).normal;
                if (rotTex != null)
                {
                    rotTex.normal = -other.GetContact(0).normal;
                }
            }
        }

        if (makeChild && other != null)
        {
            effect.transform.parent = other.transform;
        }

        // Activated last so its position, facing and parent are set before it starts.
        effect.SetActive(true);
    }

    internal bool CheckBody(GameObject go)
    {
        // The layer is in the mask when OR-ing its bit leaves the mask unchanged, e.g. layer 8
        // adds bit 256.
        return (GlobalController.instance.gameSettings.layerMask.bodyLayerMask == (GlobalController.instance.gameSettings.layerMask.bodyLayerMask | (1 << go.layer)));
    }
    IEnumerator DamageCooldown()
    {
        canDamage = false;
        yield return new WaitForSeconds(damageCooldown);
        canDamage = true;
    }
    IEnumerator StartDamageDelay()
    {
        canDamage = false;
        yield return new WaitForSeconds(startDamageDelay);
        canDamage = true;
    }
}
