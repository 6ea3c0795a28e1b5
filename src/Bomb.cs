/*
 * Runs a pooled timed bomb. Each activation starts a countdown; when it ends, the bomb spawns its
 * impact effect at its own position and then explodes. The explosion enables the explosion
 * collider and collects every distinct IDamageable in its radius. Each one is damaged once, either
 * locally or through Photon RPCs sent by the master client. After explosionTime the collider is
 * switched off and the bomb deactivates so the pool can reuse it.
 */
using Managers;
using Ragdoll.HealthSystem;
using Ragdoll.Offers;
using Ragdoll.Targets;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Bomb : MonoBehaviour
{
    [SerializeField] internal float timeBeforeTheExplosion, explosionTime;
    [SerializeField] internal ImpactEffectsList effectsList;
    [SerializeField] internal CircleCollider2D explosionCol;
    [SerializeField] internal LayerMask layerToExplode;
    private HealthDamageManager hdm;
    private GameObject effect;
    private RotateTextureSheet rotTex;
    private Photon.Pun.PhotonView photonView;

    private void Awake()
    {
        hdm = FindObjectOfType<HealthDamageManager>();
        photonView = Photon.Pun.PhotonView.Get(this);
    }

    /// <summary>
    /// Each activation from the pool restarts the countdown and clears the collider and the last
    /// effect, so a reused bomb neither starts with an active collider nor keeps its previous
    /// effect.
    /// </summary>
    private void OnEnable()
    {
        StartCoroutine(ExplosionAfterTime());
        if (explosionCol != null)
        {
            explosionCol.enabled = false;
        }
        effect = null;
    }

    private void OnDisable()
    {
        // Stopping coroutines on deactivation cancels a pending countdown, so a bomb returned to
        // the pool early never explodes afterwards.
        StopAllCoroutines();
    }

    IEnumerator ExplosionAfterTime()
    {
        yield return new WaitForSeconds(timeBeforeTheExplosion);
        // Passes a null collision with atPosition set to true, so the effect is placed at the bomb
        // and the contact-based rotation and parenting branches are skipped.
        GetEffect(effectsList.bodyImpact, null, effectsList.bodyImpactRotate, effectsList.flipBodyImpactEffect, effectsList.makeBodyChild, true);
        Explosion();
    }

    void GetEffect(GameObject go, Collision2D other, bool rotate, bool flip, bool makeChild, bool atPosition)
    {
        if (go == null)
        {
            return;
        }

        // The pooled effect is positioned, rotated and parented while still inactive and only
        // enabled at the end, so it starts at its final placement.
        effect = ObjectPooler.instance.GetPooledObject(go, Vector3.zero, default(Quaternion));

        if (!atPosition)
        {
            effect.transform.position = other.contacts[0].point;
        }
        else
        {
            effect.transform.position = transform.position;
        }

        // Rotation needs contact data, so it only applies to effects placed at a collision; flip
        // points the effect against the contact normal instead of along it.
        if (rotate && !atPosition)
        {
            if (!flip)
            {
                effect.transform.forward = other.contacts[0].normal;
                rotTex = effect.GetComponent<RotateTextureSheet>();

                if (rotTex != null)
                {
                    rotTex.normal = other.contacts[0].normal;
                }
            }
            else
            {
                effect.transform.forward = -other.contacts[0].normal;
                rotTex = effect.GetComponent<RotateTextureSheet>();

                if (rotTex != null)
                {
                    rotTex.normal = -other.contacts[0].normal;
                }
            }
        }

        if (makeChild && other != null)
        {
            effect.transform.parent = other.transform;
        }
        effect.SetActive(true);
    }

    void Explosion()
    {
        explosionCol.enabled = true;

        List<IDamageable> damageObjects = new List<IDamageable>();

        // A body made of several colliders whose parent holds the IDamageable resolves to one
        // entry; three limb colliders under one parent add that parent once, so it is damaged
        // once.
        foreach (Collider2D col in Physics2D.OverlapCircleAll(explosionCol.transform.position, explosionCol.radius,
            layerToExplode))
        {
            IDamageable iDamage = col.GetComponent<IDamageable>();

            if (iDamage == null && col.transform.parent != null)
            {
                iDamage = col.transform.parent.GetComponent<IDamageable>();
            }

            if (iDamage != null && !damageObjects.Contains(iDamage))
            {
                damageObjects.Add(iDamage);
            }
        }

        for (int i = 0; i < damageObjects.Count; i++)
        {
            ApplyDamageByExplosion(damageObjects[i]);
        }

        // The collider stays enabled for explosionTime seconds before DisableCollider hides it and
        // deactivates the bomb.
        Invoke(nameof(DisableCollider), explosionTime);
    }

    void ApplyDamageByExplosion(IDamageable damageScript)
    {
        // The explosion has no shooter, so lastShootTarget stays null, and the check below returns
        // early only when the target has no current health user.
        Target lastShootTarget = null;

        if (!(lastShootTarget != damageScript.CurrentHealthUser()))
        {
            return;
        }

        GameObject currentObject = (damageScript as MonoBehaviour).gameObject;

        // Offline, or online when the target is already dead, damage is applied locally; a living
        // target online is handled only by the master client, so the hit is sent once.
        if (!Photon.Pun.PhotonNetwork.IsConnected || (Photon.Pun.PhotonNetwork.IsConnected && !damageScript.Alive()))
        {
            OneMoreChance oneMoreChance = new OneMoreChance();

            // Damage is applied when OneMoreChance grants no extra chance; the second condition
            // needs a non-null shooter, so it never holds here.
            if (!oneMoreChance.GetOneMoreChanse(lastShootTarget, damageScript.CurrentHealthUser(), effectsList.damage, null, effectsList.deathForce, hdm, damageScript) ||
                (lastShootTarget != null && !(lastShootTarget.TargetHealth() > 0)))
            {
                if (hdm != null)
                {
                    hdm.UpdateDamageAmount(lastShootTarget, damageScript.CurrentHealthUser(), effectsList.damage);
                }
                damageScript.TakeDamage(effectsList.damage, null, effectsList.deathForce);
            }
        }
        else if (Photon.Pun.PhotonNetwork.IsMasterClient)
        {
            Photon.Pun.PhotonView targetView = damageScript.ThisPhotonView();

            if (hdm != null)
            {
                Photon.Pun.PhotonView lastShootView = (lastShootTarget == null) ? null : Photon.Pun.PhotonView.Get(lastShootTarget.gameObject);
                // -2 is sent as the shooter's view ID when there is no shooter, which is always
                // the case for this bomb.
                int lastShootViewID = (lastShootView == null) ? -2 : lastShootView.ViewID;
                hdm.photonView.RPC("UpdateDamageAmountNetwork", Photon.Pun.RpcTarget.All, lastShootViewID, targetView.ViewID,
                                        effectsList.damage);
            }
            targetView.RPC("TakeDamageNetwork", Photon.Pun.RpcTarget.All, effectsList.damage, null, null, effectsList.deathForce, -1);
        }
    }

    private void DisableCollider()
    {
        explosionCol.enabled = false;
        gameObject.SetActive(false);
    }
}
