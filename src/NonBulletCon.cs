/*
 * Pushes bodies hit by a non-bullet source and applies damage through the base controller's
 * cooldown flags. Offline, the impulse is applied at once; online, the master computes it and
 * replays it on every client through an RPC keyed by the hit PhotonView.
 */
using UnityEngine;
using Photon.Pun;
using UnityEngine.SceneManagement;

public class NonBulletCon : CollisionEffectsController
{
    public float nonBulletImpactForce;
    public override void EnableVirtual()
    {
        noTarget = true;
    }
    public override void CollisionVirtual(Collision2D other)
    {
        ApplyNonBulletForce(other);
        if(canDamage) ApplyDamage(other);
        // Damage is checked before the flag is re-enabled, so a finished cooldown takes effect
        // from the next collision.
        if (damageCooldown <= 0) canDamage = true;
    }

    void ApplyNonBulletForce(Collision2D other)
    {
        if (effectsList.damagebleType == DamagebleType.Traps && effectsList.trapsType == TrapsType.Saw && trapAudioData != null)
            AudioManager.instance?.PlayOneShotShootMixer(trapAudioData.damageClip);

        if (!PhotonNetwork.IsConnected || photonView == null)
        {
            // The impulse lands at the first contact point, along the negated normal plus up to
            // 0.5 of random jitter.
            if (other.rigidbody != null)
                other.rigidbody.AddForceAtPosition(-(other.GetContact(0).normal + Random.insideUnitCircle / 2) * nonBulletImpactForce, other.GetContact(0).point, ForceMode2D.Impulse);
            return;
        }
        PhotonView hitView = PhotonView.Get(other.gameObject);
        // Only the master sends the push, with the jittered normal computed once so every client
        // applies the same vector; hit objects without a PhotonView get no push online.
        if (PhotonNetwork.IsMasterClient && hitView != null && photonView != null)
        {
            photonView.RPC("NonBulletForceNetwork", RpcTarget.All, hitView.ViewID, other.GetContact(0).normal + Random.insideUnitCircle / 2, other.GetContact(0).point);
        }
    }
    [PunRPC]
    void NonBulletForceNetwork(int id, Vector2 normal, Vector2 point)
    {
        if (PhotonView.Find(id) != null)
        {
            var photonViewRb = PhotonView.Find(id).GetComponent<Rigidbody2D>();
            if (photonViewRb != null)
            {
                photonViewRb.AddForceAtPosition(-normal * nonBulletImpactForce, point, ForceMode2D.Impulse);
            }
        }
    }
}
