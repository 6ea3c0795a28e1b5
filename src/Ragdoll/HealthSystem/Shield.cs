/*
 * Base for boost shields. ActivateShield records the host Health, shows the shield and starts
 * Work. Work counts the shield's time down in fixed steps and, at zero, sets the host's
 * shieldHealth to 0 so TakeDamageBase stops absorbing, then plays the end effect. Subclasses set
 * their own values before calling the base, and use the effect players for hit, attack, end and
 * character-hit visuals.
 */
using Ragdoll.Boosts;
using Ragdoll.Upgrades;
using SOLID.Effects;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ragdoll.HealthSystem
{
    public class Shield : MonoBehaviour
    {
        [SerializeField] private GameObject mainEffect;
        [SerializeField] internal EffectPlayer hitEffect, attackEffect, endEffect, charHit;

        internal Health hostHealth;

        public virtual void OnDisable()
        {
            // Disabling the shield stops Work, so an old countdown cannot zero shieldHealth after
            // the shield is set up again.
            StopAllCoroutines();
        }

        public void PlayHit()
        {
            hitEffect.PlayEffect();
        }

        public void PlayCharHit()
        {
            charHit.PlayEffect();
        }

        public void PlayEnd()
        {
            endEffect.PlayEnd(gameObject);
        }

        public void PlayAttack()
        {
            attackEffect.PlayEffect();
        }

        internal virtual void ActivateShield(BoostData data, ShieldUpgradeData upgradeData, Health health, float workTime)
        {
            hostHealth = health;
            gameObject.SetActive(true);
            StartCoroutine(Work(workTime,health));
        }

        IEnumerator Work(float workTime, Health health)
        {
            float witcherBonus = new WitcherBonusMultiplicator().HeraltBonus(health);

            // Example: workTime 5 with a bonus of 1.5 gives 7.5 seconds, about 375 steps at a
            // fixedDeltaTime of 0.02.
            float i = workTime * witcherBonus;
            // Counts down by fixed steps; the shield ends when the count reaches 0. If workTime is
            // not positive, the loop exits without zeroing shieldHealth or playing the end effect.
            while (true)
            {
                if (i > 0)
                {
                    yield return new WaitForFixedUpdate();
                    i -= Time.fixedDeltaTime;
                }
                else
                    yield break;

                if (i <= 0)
                {
                    health.shieldHealth = 0;

                    if (endEffect.gameObject.activeInHierarchy)
                        PlayEnd();
                    else
                    {
                        // The end effect's object is activated first when it is inactive in the
                        // hierarchy, then the effect is played.
                        endEffect.gameObject.SetActive(true);
                        PlayEnd();
                    }

                    yield break;
                }
            }
        }
    }
}
