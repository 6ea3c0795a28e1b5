/*
 * Keeps a list of every other Target in the scene and chooses which one the bot should shoot,
 * while routing item lookups to the scene's Database. The list and database are rebuilt once at
 * Start and again each time MultiplayerManager.instantiating fires.
 */
using Ragdoll.Targets;
using System.Collections.Generic;
using UnityEngine;
using ArtificialIntelligence.BotDatabase;
using Ragdoll.Boosts;
namespace ArtificialIntelligence.Targeting
{
    internal class TargetingSystem : MonoBehaviour
    {
        List<Target> targets = new List<Target>();
        internal Database db;
        internal Target currentBot;
        bool isStart;

        void Start()
        {
            // Because this subscribes to a static event, OnDestroy must unsubscribe, or the event
            // keeps calling this destroyed component.
            MultiplayerManager.instantiating += OnInstantiating;
            OnInstantiating();
        }

        private void OnInstantiating()
        {
            currentBot = GetComponent<Target>();
            // The list is rebuilt from scratch each time, so targets that appeared or went away
            // are picked up on the next event.
            targets.Clear();
            targets = new List<Target>();
            //get all targets
            targets.AddRange(FindObjectsOfType<Target>());
            //remove current bot from the list of targets
            targets.Remove(currentBot);
            db = FindObjectOfType<Database>();
            isStart = true;
        }

        private void OnDestroy()
        {
            MultiplayerManager.instantiating -= OnInstantiating;
        }

        internal bool IsStart()
        {
            return isStart;
        }

        /// <summary>
        /// Needs at least one other target, since it starts from targets[0]. For example, A at
        /// distance 3 with 50 health and B at distance 8 with 20 health returns B; if A also had 20
        /// health, A would be returned.
        /// </summary>
        internal Target GetTargetForShoot()
        {
            //set distance variable
            float distance = Vector3.Distance(targets[0].transform.position, currentBot.transform.position);
            //set target health variable
            float health = targets[0].TargetHealth();
            //set target variable
            Target target = targets[0];
            //set healthtarget variable
            Target healthTarget = target;
            foreach (var item in targets)
            {
                //get distance from target
                float _distance = Vector3.Distance(item.transform.position, currentBot.transform.position);
                //get target health
                float _health = item.TargetHealth();
                // Strict comparisons keep the earliest target in the list when distances or health
                // values tie.
                if (distance > _distance)
                {
                    //swap distance
                    distance = _distance;
                    //swap target
                    target = item;
                }
                if (health > _health) 
                {
                    //swap health
                    health = _health;
                    //swap health target
                    healthTarget = item;
                }
            }
            //closest target if it is also the weakest, otherwise the weakest
            return target.TargetHealth() == health ? target : healthTarget;
        }

        /// <summary>
        /// Each getter passes this bot's transform to the matching Database lookup.
        /// </summary>
        internal GunController GetGun() => db.GetClosestGun(currentBot.transform);

        internal Boost GetBoost() => db.GetClosestBoost(currentBot.transform);

        internal FirstAid GetFirstAidKit() => db.GetClosestFirstAid(currentBot.transform);

        internal Ragdoll.HealthSystem.Shield GetShield() => db.GetClosestShield(currentBot.transform);
    }
}
