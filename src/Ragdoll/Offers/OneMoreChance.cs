using Managers;
using Photon.Pun;
using Ragdoll.HealthSystem;
using Ragdoll.Targets;
using UnityEngine;

namespace Ragdoll.Offers
{
    // Asked before a hit is dealt offline: a hit that would kill the player may be held back while
    // CustomOffer offers one more chance. A refused offer deals the held hit then.
    internal class OneMoreChance
    {
        // True means: do not deal this hit now.
        internal bool GetOneMoreChanse(Target shooter, Target victim, float damage, Collision2D col, float deathForce, HealthDamageManager hdm, IDamageable dmg)
        {
            CustomOffer offer = CustomOffer.instance;
            if (offer == null || PhotonNetwork.IsConnected || victim == null || victim.type != TargetType.Player)
            {
                return false;
            }
            // Further hits wait with the first one while the player decides.
            if (offer.IsOneMoreChance())
            {
                return true;
            }
            // A shooter killed in the same exchange ends the round anyway.
            if (victim.TargetHealth() - damage > 0 || (shooter != null && shooter.TargetHealth() <= 0) || !offer.CanOfferMoreChance())
            {
                return false;
            }
            offer.ShowMoreChance(() =>
            {
                if (hdm != null)
                {
                    hdm.UpdateDamageAmount(shooter, victim, damage);
                }
                dmg.TakeDamage(damage, col, deathForce);
            });
            return true;
        }
    }
}
