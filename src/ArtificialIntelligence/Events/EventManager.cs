/*
 * Static events that pickups raise for the bots, each fired through its On method. ?.Invoke makes
 * a call with no subscribers do nothing. Because the events are static they outlive scenes, so
 * each subscriber has to remove its handlers itself, as Database does in OnDisable.
 */
using System;
using Ragdoll.Boosts;
using Ragdoll.HealthSystem;
using Ragdoll.Targets;

namespace ArtificialIntelligence.Events
{
    // What happens to the pickups, for the bots: a gun, boost, first-aid kit or shield lands on the ground (spawn)
    // or is taken or lost (raise), and who got a gun.
    internal static class EventManager
    {
        internal static event Action<GunController> onSpawnGunEvent;
        internal static event Action<GunController> onRaisedGunEvent;
        /// <summary>
        /// Carries the gun and the target that got it.
        /// </summary>
        internal static event Action<GunController, Target> onTargetGetGunEvent;
        internal static event Action<Boost> onSpawnBoostEvent;
        internal static event Action<Boost, Target> onRaisedBoostEvent;
        internal static event Action<FirstAid> onSpawnFirstAidEvent;
        internal static event Action<FirstAid, Target> onRaisedFirstAidEvent;
        internal static event Action<Shield> onSpawnShieldEvent;
        internal static event Action<Shield, Target> onRaisedShieldEvent;

        internal static void OnSpawnGun(GunController gun) => onSpawnGunEvent?.Invoke(gun);

        /// <summary>
        /// Unlike the other raise events, this one passes no target.
        /// </summary>
        internal static void OnRaisedGun(GunController gun) => onRaisedGunEvent?.Invoke(gun);

        internal static void OnTargetGetGun(GunController gun, Target target) => onTargetGetGunEvent?.Invoke(gun, target);

        internal static void OnSpawnBoost(Boost boost) => onSpawnBoostEvent?.Invoke(boost);

        internal static void OnRisedBoost(Boost boost, Target target) => onRaisedBoostEvent?.Invoke(boost, target);

        internal static void OnSpawnFirstAid(FirstAid firstAid) => onSpawnFirstAidEvent?.Invoke(firstAid);

        internal static void OnRaisedFirstAid(FirstAid firstAid, Target target) => onRaisedFirstAidEvent?.Invoke(firstAid, target);

        internal static void OnSpawnShield(Shield shield) => onSpawnShieldEvent?.Invoke(shield);

        internal static void OnRaisedShield(Shield shield, Target target) => onRaisedShieldEvent?.Invoke(shield, target);
    }
}
