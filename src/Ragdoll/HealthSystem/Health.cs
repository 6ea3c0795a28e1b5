/*
 * Tracks a character's health and sends every hit through one pipeline. TakeDamage and the PunRPC
 * TakeDamageNetwork both call TakeDamageBase. That method lets the character's specials cancel or
 * reduce the hit, lets an active boost shield soak a percentage, subtracts the rest, fires
 * health-based specials and broadcasts an update. SetShield and SetupShield load a shield's hp and
 * absorb percent from boost and upgrade data, and the Shield component zeroes shieldHealth when
 * its time runs out. AddHealth heals up to startHealth, and SetPoison runs timed damage ticks
 * through the player or bot.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Photon.Pun;
using Ragdoll;
using Ragdoll.HealthSystem;
using Ragdoll.Boosts;
using Person;
using ArtificialIntelligence;
using Ragdoll.Targets;

namespace Ragdoll.HealthSystem
{
    class Health : MonoBehaviour, IDamageable
    {
        public float health = 100;
        public GameObject deathEffect;
        public Sprite UIImage;
        public Rigidbody2D[] bodyRB;
        public Target current;

        internal float lastDamage;

        internal float shieldHealth;
        private float shieldAbsorbPercent;

        internal float startHealth;
        internal PhotonView photonView;

        internal bool alive = true;

        internal Player pl;
        internal Bot bot;
        internal SpecialsCon specials;

        internal GameObject poisonEffect;

        public virtual void OnValidate()
        {
            current = GetComponent<Target>();

            // Keeps the rigidbodies on this object and on its direct children only: IsChildOf is
            // also true for the object itself, and parent == transform limits the rest to one
            // level down. Shields send an index into this array over the network.
            bodyRB = gameObject.transform.GetComponentsInChildren<Rigidbody2D>().Where(a => a.transform.IsChildOf(transform) && a.transform.parent == transform || a.transform == transform).ToArray();
        }

        Target damageFrom;

        void TakeDamageBase(float damageTaken)
        {
            if (specials != null)
            {
                // AquaMan may rewrite damageTaken through its out parameter before any shield sees
                // the hit.
                specials.AquaMan(damageTaken, out damageTaken);

                // An active Witcher shield or a teleport in progress cancels the whole hit, with
                // no damage number, no shield loss and no broadcast.
                if (specials.witcherShield != null && specials.witcherShield.col.enabled || specials.isRickTeleporting)
                {                   
                    return;
                }

                if (specials.wwShield != null && specials.wwShield.col.enabled)
                {
                    // An active Wonder Woman shield takes the whole hit and is used up; otherwise
                    // WonderWomanShield is called for this hit.
                    specials.wwShield.DisableShield();
                    specials.wwShield = null;
                    return;
                }
                else
                    specials.WonderWomanShield();                
            }

            if (shieldHealth > 0)
            {
                // The shield takes the absorb percent of the hit and the character takes the rest,
                // however much shieldHealth remains. Example: 40 damage with 25 absorb takes 10
                // from shieldHealth and leaves 30; shieldHealth can go below zero.
                shieldHealth -= damageTaken * shieldAbsorbPercent / 100;
                damageTaken -= damageTaken * shieldAbsorbPercent / 100;


                if (shieldHealth > 0)
                    PlayShieldHit();
                else
                    PlayShieldEnd();
            }

            lastDamage = damageTaken;

            // In this tutorial scene, a player hit that would take health below 1 is dropped
            // entirely, so the player cannot die there.
            if (SceneManager.GetActiveScene().name == "Tutorial_3.1" && health - damageTaken < 1 && current != null && current.type == TargetType.Player)
            {
                //skip
            }
            else
            {
                // The damage number is shown before the subtraction, so ShowDamageEffect sees
                // health as it was before the hit.
                ShowDamageEffect(damageTaken);
                health -= damageTaken;
            }

            if (specials != null)
            {
                // rickTeleported makes this fire once per drop to 20 or less; AddHealth clears it
                // once health rises above 20.
                if (health <= 20 && specials.rickTeleported == false)
                    specials.RickTeleport();

                if (specials.specialType == SpecialType.Aquaman && specials.aquaShield == null && health <= GlobalController.instance.gameSettings.specials.healthToEnable)
                    specials.SetAquaManShield();

                // A hit puts the Witcher's shield up, unless one is still up.
                specials.WitcherShield();
            }

            // A dead Deadpool stops its repeating heal.
            if (health <= 0 && specials != null && specials.specialType == SpecialType.Deadpool)
                specials.CancelInvoke("DeadpoolHeal");

            if (current != null)
                Messenger<Target>.Broadcast("updateHealthManager", current);
        }

        public virtual void TakeDamage(float damageTaken, Collision2D col, float deathForce)
        {
            // Only damageTaken is used here; the other parameters are there for overrides.
            TakeDamageBase(damageTaken);
        }

        [PunRPC]
        public virtual void TakeDamageNetwork(float damageTaken, Vector2 hitPoint, Vector2 normal, float deathForce, int bodyRBid)
        {
            TakeDamageBase(damageTaken);
        }

        protected void SetHealth(float amount)
        {
            health = amount;
        }

        internal void AddHealth(float amount)
        {
            AudioManager.instance.PlayOneShotEffectsMixer(AudioManager.instance.audioFiles.firstAidPickUp);
            health += amount;
            // The number shown is the full amount, before the clamp below. Example: at 90 health
            // with a startHealth of 100, healing 30 shows 30 and ends at 100.
            HealEffect(Mathf.RoundToInt(amount));

            // Healing above 20 re-arms the low-health teleport.
            if (specials != null && health > 20 && specials.rickTeleported)
                specials.rickTeleported = false;

            if (health >= startHealth)
                health = startHealth;
        }

        private void HealEffect(int points)
        {
            var g = ObjectPooler.instance.GetPooledObject(GlobalController.instance.gameSettings.healEffect);
            g.transform.position = transform.position;
            g.transform.SetParent(transform);
            g.transform.rotation = transform.rotation;
            g.GetComponent<HealingNumbers>().SetNumbers(points);
            g.SetActive(true);
        }

        private void ShowDamageEffect(float damageTaken)
        {
            if (pl != null||bot!=null)
            {
                // Shows the whole hit when health covers it, otherwise only the health that was
                // left; example: 15 health and 40 damage shows 15. Nothing shows when health is
                // already 0 or less, or when the hit is 0.
                if (health >= damageTaken && damageTaken != 0)
                    DamageEffect(Mathf.RoundToInt(damageTaken));
                else if (health < damageTaken && health>0)
                    DamageEffect(Mathf.RoundToInt(health));
            }
        }

        private void DamageEffect(int points)
        {
            var g = ObjectPooler.instance.GetPooledObject(GlobalController.instance.gameSettings.damageEffect);
            g.transform.position = transform.position + (Vector3)Random.insideUnitCircle * 1.5f;
            g.transform.rotation = Quaternion.identity;
            g.GetComponent<HealingNumbers>().SetNumbers(points);
            g.SetActive(true);
        }

        internal void SetShield(BoostData data, Upgrades.ShieldUpgradeData upgradeData, GameObject shield, Upgrades.ShieldType type)
        {
            // Any water shield from specials is removed, and a previous boost shield is detached
            // and hidden before the new one takes its place.
            DisableShields();

            if (hashedShield != null)
            {
                hashedShield.transform.parent = null;
                hashedShield.gameObject.SetActive(false);
            }

            hashedShield = shield.GetComponent<Shield>();

            AudioManager.instance.PlayOneShotEffectsMixer(AudioManager.instance.audioFiles.shieldPickUp);

            SetupShield(data, upgradeData, type);
        }

        private void SetupShield(BoostData data, Upgrades.ShieldUpgradeData upgradeData, Upgrades.ShieldType type)
        {
            // Each case sets hp and absorb percent to the boost value plus the upgrade; a type not
            // listed keeps the previous values and activates no shield.
            switch (type)
            {
                case Upgrades.ShieldType.basic:
                    shieldHealth = data.BasicShield.hp + upgradeData.Hp;
                    shieldAbsorbPercent = data.BasicShield.absorb + upgradeData.Resistance;
                    hashedShield?.ActivateShield(data,upgradeData,this,data.BasicShield.workTime);
                    break;
                case Upgrades.ShieldType.mirror:
                    shieldHealth = data.MirrorShield.hp + upgradeData.Hp;
                    shieldAbsorbPercent = data.MirrorShield.absorb + upgradeData.Resistance;
                    hashedShield?.ActivateShield(data, upgradeData, this, data.MirrorShield.workTime);
                    break;
                case Upgrades.ShieldType.shock:
                    shieldHealth = data.LightningShield.hp + upgradeData.Hp;
                    shieldAbsorbPercent = data.LightningShield.absorb + upgradeData.Resistance;
                    hashedShield?.ActivateShield(data, upgradeData, this, data.LightningShield.workTime);
                    break;
                case Upgrades.ShieldType.thorns:
                    shieldHealth = data.SpinesShield.hp + upgradeData.Hp;
                    shieldAbsorbPercent = data.SpinesShield.absorb + upgradeData.Resistance;
                    hashedShield?.ActivateShield(data, upgradeData, this, data.SpinesShield.workTime);
                    break;
            }
        }
        private Shield hashedShield;


        private void PlayShieldHit()
        {
            // The effect is not restarted while it is still playing, so rapid hits do not cut it
            // short.
            if (hashedShield!=null&&!hashedShield.hitEffect.IsPlaying())
                hashedShield.PlayHit();
        }
        private void PlayShieldEnd()
        {
            if (hashedShield!=null&&!hashedShield.endEffect.IsPlaying())
                hashedShield.PlayEnd();
        }

        internal void DisableShields()
        {
            if (specials != null)
                specials.DisableWaterShield();
        }

        internal void SetPoison(GameObject effect)
        {
            // poisonEffect doubles as the flag for a running poison, so a second call while one
            // runs does nothing.
            if (poisonEffect == null && current != null)
            {
                poisonEffect = ObjectPooler.instance.GetPooledObject(effect);
                poisonEffect.transform.position = deathEffect.transform.position;
                poisonEffect.transform.SetParent(transform);
                poisonEffect.SetActive(true);

                StartCoroutine(_Poison());
            }
        }

        IEnumerator _Poison()
        {
            float time = 0;

            // Time advances before each tick, so timeEnabled 3 and rate 1 give ticks at 1, 2 and
            // 3: three ticks in all, one rate apart.
            while (time < GlobalController.instance.gameSettings.specials.timeEnabled)
            {
                time += GlobalController.instance.gameSettings.specials.rate;
                // Ticks go through the bot or player TakeDamage, so any overrides on those classes
                // apply.
                if (current.type == TargetType.Bot)
                    bot.TakeDamage(GlobalController.instance.gameSettings.specials.damage, null, 0);
                else
                    pl.TakeDamage(GlobalController.instance.gameSettings.specials.damage, null, 0);
                yield return new WaitForSeconds(GlobalController.instance.gameSettings.specials.rate);
            }

            // Clearing the reference lets a later SetPoison start again.
            poisonEffect = null;
        }

        protected float GetHealth()
        {
            return health;
        }

        protected float GetLastDamage()
        {
            return lastDamage;
        }


        public virtual Target CurrentHealthUser()
        {
            if (current != null)
                return current;
            return null;
        }

        public Rigidbody2D[] BodyRB()
        {
            return bodyRB;
        }

        public Rigidbody2D ChestRb()
        {
            // Picks the player or bot balance component by target type, and returns null when no
            // Target is set.
            if (current != null)
            {
                if (current.type == TargetType.Player)
                {
                    return pl.iBalance.chestRb;
                }
                else
                {
                    return bot.iBalance.chestRb;
                }
            }
            return null;
        }

        public bool Alive()
        {
            return alive;
        }

        public PhotonView ThisPhotonView()
        {
            return photonView;
        }

        public Target DamageFrom()
        {
            return damageFrom;
        }

        public void SetDamageFrom(Target tg)
        {
            damageFrom = tg;
        }
    }
}
