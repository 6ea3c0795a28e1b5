/*
 * Handles a pickup that, on touch by a player or bot body, grants a jet pack for a timed period or
 * releases a pooled amoeba that hunts on the picker's behalf, then deactivates itself. Awake
 * replaces the Inspector BoostData with the saved copy from BoostDataHolder before any effect
 * reads it. Jet timing is delegated to a BoostCounter on the character, added the first time it is
 * needed. That counter runs one boost at a time: starting a new one ends the old one early,
 * destroying its sprite and calling its end callback.
 */
using System.Collections;
using UnityEngine;
using ArtificialIntelligence;
using Ragdoll.Upgrades;
using ArtificialIntelligence.Events;
using Person;
using Ragdoll;
using Photon.Pun;
using Ragdoll.HealthSystem;

namespace Ragdoll.Boosts
{
    internal class Boost : MonoBehaviour
    {
        [SerializeField] private BoostType type;

        [SerializeField] private BoostData upgradableData;

        [SerializeField] private BoostsPropertyes propertyes;

        [SerializeField] private CircleCollider2D trigger;


        /// <summary>
        /// Jet sprite created by the most recent SetSprite; the BoostCounter destroys it, and this
        /// field only passes it along.
        /// </summary>
        private RectTransform hashedRectTransform;

        private SuperAmeba hashedAmeba;

        private void OnValidate()
        {
            trigger = GetComponent<CircleCollider2D>();
        }

        private void Awake()
        {
            // The pickup works from the copy returned here rather than the serialized asset.
            upgradableData = BoostDataHolder.InitializeData(upgradableData);
        }

        private void OnEnable()
        {
            trigger.enabled = true;
        }

        private void OnDisable()
        {
            // Drops the reference only; the sprite instance itself belongs to the character's
            // BoostCounter.
            hashedRectTransform = null;
            trigger.enabled = false;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {

            // Both the walkable-layer test and the same-layer test raise the spawn event; a
            // body-layer contact can raise that event and then also be picked up.
            bool onWalkable = GlobalController.instance.gameSettings.layerMask.walkableLayer.value == (GlobalController.instance.gameSettings.layerMask.walkableLayer | (1 << other.gameObject.layer));
            bool sameLayer = gameObject.layer == other.gameObject.layer;

            if (onWalkable || sameLayer)
            {
                EventManager.OnSpawnBoost(this);
            }

            if (GlobalController.instance.gameSettings.layerMask.bodyLayerMask.value == (GlobalController.instance.gameSettings.layerMask.bodyLayerMask | (1 << other.gameObject.layer)))
            {
                EnterToTrigger(other);
            }
        }

        private void EnterToTrigger(Collider2D other)
        {
            // Disabled first so that other colliders of the same ragdoll can't collect the pickup
            // a second time in the same physics step.
            trigger.enabled = false;

            Player player;

            // The search goes up the parents when there is a parent and looks at the object alone
            // otherwise; a player is searched for before a bot, and the first match returns.
            if (other.gameObject.transform.parent != null)
            {
                player = other.gameObject.GetComponentInParent<Player>();
            }
            else
            {
                player = other.gameObject.GetComponent<Player>();
            }

            if (player != null)
            {
                // Both activation calls run every time; each checks the boost type itself, so only
                // the matching one has an effect.
                EventManager.OnRisedBoost(this, player.current);

                PlayerJetActivation(player);

                PlayerAmeobaActivation(player);

                // Online, only the owning client counts the pickup in its local stats, so a single
                // pickup is not counted once on every client.
                if (PhotonNetwork.IsConnected)
                {
                    if (player.photonView.IsMine)
                    {
                        PlayFabStats.instance?.IncrementLocalStat(StatName.takeBonus, 1);
                    }
                }
                else
                {
                    PlayFabStats.instance?.IncrementLocalStat(StatName.takeBonus, 1);
                }

                gameObject.SetActive(false);

                return;
            }

            Bot bot;

            if (other.gameObject.transform.parent != null)
            {
                bot = other.gameObject.GetComponentInParent<Bot>();
            }
            else
            {
                bot = other.gameObject.GetComponent<Bot>();
            }

            if (bot != null)
            {
                EventManager.OnRisedBoost(this, bot.current);

                BotJetActivation(bot);

                BotAmeobaActivation(bot);

                gameObject.SetActive(false);

                return;
            }
        }

        /// <summary>
        /// Places a new jet sprite on the chest rigidbody using the offset and scale from the
        /// properties asset. A null chest returns early and leaves hashedRectTransform as it was.
        /// </summary>
        private void SetSprite(Rigidbody2D chest)
        {
            if (chest == null)
                return;

            hashedRectTransform = Instantiate<RectTransform>(propertyes.JetSpritePrefab);
            hashedRectTransform.SetParent(chest.transform);
            hashedRectTransform.localPosition = propertyes.JetSpritePrefabLocalPosition;
            hashedRectTransform.localScale = propertyes.JetSpritePrefabScale;
            hashedRectTransform.localRotation = Quaternion.identity;
        }

        private void PlayerJetActivation(Player p)
        {
            if (type == BoostType.JetPack)
            {
                if (p.boostCounter == null)
                {
                    p.boostCounter = p.gameObject.AddComponent<BoostCounter>();
                }

                SetSprite(p.ChestRB());

                // Called once every fixed step by the BoostCounter for the whole duration.
                System.Action action = () =>
                {
                    p.DjetPack();
                };

                float hardworker = new WitcherBonusMultiplicator().HeraltBonus(p);

                BonusUpgradeData upgradData = UpgradesData.Instance.GetUpgradeData(BonusType.jetPack, true);

                // Duration example: jetWorkTime 15 with multiplier 1 and upgrade Time 3 gives 18
                // s; DjetPackEnd and the sprite are handed over so that the counter can end the
                // boost.
                p.boostCounter.CountBoost(action, upgradableData.jetWorkTime * hardworker + upgradData.Time, p.DjetPackEnd, hashedRectTransform.gameObject);
            }
        }

        private void BotJetActivation(Bot b)
        {
            if (type == BoostType.JetPack)
            {
                if (b.boostCounter == null)
                {
                    b.boostCounter = b.gameObject.AddComponent<BoostCounter>();
                }

                SetSprite(b.ChestRB());

                System.Action action = () =>
                {
                    b.DjetPack();
                };

                float hardworker = new WitcherBonusMultiplicator().HeraltBonus(b);

                BonusUpgradeData upgradData = UpgradesData.Instance.GetUpgradeData(BonusType.jetPack, true);

                b.boostCounter.CountBoost(action, upgradableData.jetWorkTime * hardworker + upgradData.Time, b.DjetPackEnd, hashedRectTransform.gameObject);
            }
        }

        private void PlayerAmeobaActivation(Player p)
        {
            if (type == BoostType.Ameba)
            {
                // The pooled amoeba gets this pickup's data, appears where the pickup was, and is
                // told whom it serves; its duration is scaled by the multiplier, and unlike the
                // jet no upgrade time is added.
                GameObject go = ObjectPooler.instance.GetPooledObject(this.propertyes.amoeba.gameObject);
                this.hashedAmeba = go.GetComponent<SuperAmeba>();
                this.hashedAmeba.data = this.upgradableData;
                this.hashedAmeba.transform.position = this.transform.position;

                float hardworker = new WitcherBonusMultiplicator().HeraltBonus(p);
                hashedAmeba.StartHunting(p.current, upgradableData.amebaSpeed, upgradableData.amebaWorkTime * hardworker, upgradableData.amebaHp);

                // Cleared straight away so that the pickup keeps no hold on the pooled amoeba once
                // it is running.
                this.hashedAmeba = null;
            }
        }

        private void BotAmeobaActivation(Bot b)
        {
            if (type == BoostType.Ameba)
            {
                GameObject go = ObjectPooler.instance.GetPooledObject(this.propertyes.amoeba.gameObject);
                this.hashedAmeba = go.GetComponent<SuperAmeba>();
                this.hashedAmeba.data = this.upgradableData;
                this.hashedAmeba.transform.position = this.transform.position;

                float hardworker = new WitcherBonusMultiplicator().HeraltBonus(b);

                hashedAmeba.StartHunting(b.current, upgradableData.amebaSpeed, upgradableData.amebaWorkTime * hardworker, upgradableData.amebaHp);

                this.hashedAmeba = null;
            }
        }
    }

    /// <summary>
    /// Keeps one timed boost per character; because of DisallowMultipleComponent, the lazily added
    /// component is the only one.
    /// </summary>
    [DisallowMultipleComponent]
    internal class BoostCounter : MonoBehaviour
    {
        private Coroutine current;
        private bool isBoostExist;
        private System.Action boostEndCallbackHashed;
        private GameObject objectToDeleteHashed;

        internal void CountBoost(System.Action action, float timeInSeconds, System.Action boostEndCallback, GameObject objectToDelete = null)
        {
            // Any boost still running is ended first, with its end callback, before the new one
            // starts.
            BoostAborted();
            current = StartCoroutine(Waiter(action, timeInSeconds, boostEndCallback, objectToDelete));
        }

        private void BoostAborted()
        {
            if (current != null)
            {
                StopCoroutine(current);
                // The sprite and the callback stored by the last Waiter are used here, so ending a
                // boost both removes its visual and undoes its effect.
                if (this.objectToDeleteHashed != null)
                {
                    Destroy(this.objectToDeleteHashed);
                }
                if (boostEndCallbackHashed != null)
                {
                    boostEndCallbackHashed.Invoke();
                }
                isBoostExist = false;
                // A finished boost is not ended a second time by the next one.
                current = null;
            }
        }

        /// <summary>
        /// The end callback and sprite are stored when the coroutine starts so that BoostAborted
        /// can reach them, whether the boost runs out or is replaced.
        /// </summary>
        private IEnumerator Waiter(System.Action action, float timeInseconds, System.Action boostEndCallback, GameObject objectToDelete = null)
        {
            isBoostExist = true;
            boostEndCallbackHashed = boostEndCallback;
            objectToDeleteHashed = objectToDelete;
            // The loop bound is inclusive, so 18 s at a step of 0.02 runs the action about 901
            // times, followed by one more fixed step before the boost ends.
            for (float delta = 0f; delta <= timeInseconds; delta += Time.fixedDeltaTime)
            {
                if (action != null)
                {
                    action.Invoke();
                }

                yield return new WaitForFixedUpdate();
            }

            yield return new WaitForFixedUpdate();
            BoostAborted();
        }

        /// <summary>
        /// True from the start of Waiter until BoostAborted, for callers that need to know whether
        /// a boost is active.
        /// </summary>
        internal bool IsBoosted()
        {
            return isBoostExist;
        }
    }
}
