/*
 * Mirrors the pickups lying in a bot level from the static EventManager events: spawn events add
 * an item once, raise events remove it. Only events fired while this component is enabled are
 * seen, since it subscribes in OnEnable and unsubscribes in OnDisable. The GetClosest queries scan
 * the matching list and return the nearest active item, or null when none qualifies.
 */
using System.Collections.Generic;
using ArtificialIntelligence.Events;
using Ragdoll.Boosts;
using Ragdoll.HealthSystem;
using Ragdoll.Targets;
using UnityEngine;

namespace ArtificialIntelligence.BotDatabase
{
    // The pickups lying in a bot level, kept from the EventManager's spawn and raise events, so a bot can head
    // for the closest gun, boost, first-aid kit or shield.
    internal class Database : MonoBehaviour
    {
        private readonly List<GunController> guns = new List<GunController>();
        private readonly List<Boost> boosts = new List<Boost>();
        private readonly List<FirstAid> firstAids = new List<FirstAid>();
        private readonly List<Shield> shields = new List<Shield>();

        private void OnEnable()
        {
            EventManager.onSpawnGunEvent += SpawnGun;
            EventManager.onRaisedGunEvent += RaisedGun;
            EventManager.onSpawnBoostEvent += SpawnBoost;
            EventManager.onRaisedBoostEvent += RaisedBoost;
            EventManager.onSpawnFirstAidEvent += SpawnFirstAid;
            EventManager.onRaisedFirstAidEvent += RaisedFirstAid;
            EventManager.onSpawnShieldEvent += SpawnShield;
            EventManager.onRaisedShieldEvent += RaisedShield;
        }

        /// <summary>
        /// Static events would otherwise keep calling this component after it is disabled or
        /// destroyed.
        /// </summary>
        private void OnDisable()
        {
            EventManager.onSpawnGunEvent -= SpawnGun;
            EventManager.onRaisedGunEvent -= RaisedGun;
            EventManager.onSpawnBoostEvent -= SpawnBoost;
            EventManager.onRaisedBoostEvent -= RaisedBoost;
            EventManager.onSpawnFirstAidEvent -= SpawnFirstAid;
            EventManager.onRaisedFirstAidEvent -= RaisedFirstAid;
            EventManager.onSpawnShieldEvent -= SpawnShield;
            EventManager.onRaisedShieldEvent -= RaisedShield;
        }

        private void SpawnGun(GunController gun) => Add(guns, gun);
        private void RaisedGun(GunController gun) => guns.Remove(gun);
        private void SpawnBoost(Boost boost) => Add(boosts, boost);
        /// <summary>
        /// The taker is ignored; only the pickup leaves the list.
        /// </summary>
        private void RaisedBoost(Boost boost, Target target) => boosts.Remove(boost);
        private void SpawnFirstAid(FirstAid firstAid) => Add(firstAids, firstAid);
        private void RaisedFirstAid(FirstAid firstAid, Target target) => firstAids.Remove(firstAid);
        private void SpawnShield(Shield shield) => Add(shields, shield);
        private void RaisedShield(Shield shield, Target target) => shields.Remove(shield);

        /// <summary>
        /// Null when no gun is listed or every listed gun is inactive or destroyed.
        /// </summary>
        internal GunController GetClosestGun(Transform from) => Closest(guns, from);

        internal Boost GetClosestBoost(Transform from) => Closest(boosts, from);

        internal FirstAid GetClosestFirstAid(Transform from) => Closest(firstAids, from);

        internal Shield GetClosestShield(Transform from) => Closest(shields, from);

        // A pickup lands with every touch of the ground, so it is listed once.
        private static void Add<T>(List<T> items, T item)
        {
            if (!items.Contains(item))
                items.Add(item);
        }

        // Pooled pickups that were put away without a raise event (despawned, fallen off) are skipped.
        private static T Closest<T>(List<T> items, Transform from) where T : Component
        {
            T closest = null;
            float best = float.MaxValue;
            foreach (T item in items)
            {
                // Unity's == on a destroyed component yields true, so destroyed items are skipped
                // as well.
                if (item == null || !item.gameObject.activeInHierarchy)
                    continue;
                // Squared distance keeps the same order without a square root: distances 3 and 4
                // compare as 9 and 16.
                float distance = (item.transform.position - from.position).sqrMagnitude;
                // Strict less-than keeps the earlier listed item on a tie.
                if (distance < best)
                {
                    best = distance;
                    closest = item;
                }
            }
            return closest;
        }
    }
}
