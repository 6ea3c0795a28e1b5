/*
 * Tracks health and damage for every Target in a match, drives the health bar widgets and decides
 * when the match is won or lost. Start fills healthDict and damageAmount when offline, and
 * FillDamageDict adds damage entries for any target. Update then animates each bar towards its
 * Health value every frame. Damage reports arrive through UpdateDamageAmount, either directly or
 * through the UpdateDamageAmountNetwork RPC, and credit the dealer or spread unowned damage. Death
 * checks run when the "updateHealthManager" message calls UpdateHealth, and the finished flag
 * stops all further scoring and panels once a result is broadcast.
 */
using Photon.Pun;
using Ragdoll.HealthSystem;
using Ragdoll.Offers;
using Ragdoll.Targets;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Person;

namespace Managers
{
    public class HealthDamageManager : MonoBehaviour
    {
        /// <summary>
        /// Keyed by Target; each entry links a target's Health component to the HealthUI widget
        /// that shows it.
        /// </summary>
        internal Dictionary<Target, HealthStruct> healthDict = new Dictionary<Target, HealthStruct>();
        /// <summary>
        /// Per-target damage record: total damage dealt, the last dealer that hit this target and
        /// the coroutine that clears that dealer.
        /// </summary>
        internal Dictionary<Target, DamageStruct> damageAmount = new Dictionary<Target, DamageStruct>();
        /// <summary>
        /// Living offline bots; CheckBots declares a win when this list is empty.
        /// </summary>
        List<Target> bots = new List<Target>();

        public Sprite premiumNoWinImage;
        public Sprite premiumWinImage;
        public Image VipFrameLeft;
        public Image VipFrameRight;
        public Sprite vipFill;
        public Sprite vipFillBG;

        public Sprite fillImg;
        public Sprite fillBGImg;
        public Sprite notWinImage;
        public Sprite winImage;
        public Sprite thisMark;
        public float shakeValue;
        public float shakeTime;
        public HealthUI leftHealth;
        public List<HealthUI> rightHealths;
        public float healthUpdateSpeed;
        public bool tutorial;

        /// <summary>
        /// Local player's target, set lazily by Update or by the getters that need it.
        /// </summary>
        internal Target currentPlayerTarg;
        /// <summary>
        /// Once set, UpdateHealth, UpdateDamageAmount and CheckBots stop acting, so only one win or
        /// lose panel is broadcast.
        /// </summary>
        bool finished;
        internal PhotonView photonView;
        /// <summary>
        /// Targets that can receive a share of unowned damage; a dead player is removed so it earns
        /// no further share.
        /// </summary>
        List<Target> damageAmountKeys = new List<Target>();
        bool firstBlood;
        /// <summary>
        /// Makes sure the "allTargets" setup in Update runs only once.
        /// </summary>
        bool allTargets;

        

        /// <summary>
        /// Registers a target for damage tracking. Dictionary.Add throws if the target is already
        /// registered, so each target must be passed only once. When connected, the owner's own
        /// target gets the thisMark colour and every other marker is hidden; offline the marker is
        /// left as it is.
        /// </summary>
        internal void FillDamageDict(Target targ)
        {
            DamageStruct struc = new DamageStruct()
            {
                damageDealt = 0,
                lastPlayerHit = null,
                lastHitRoutine = null
            };
            damageAmount.Add(targ, struc);
            damageAmountKeys.Add(targ);

            if (PhotonNetwork.IsConnected)
            {
                if (PhotonView.Get(targ).IsMine)
                {
                    targ.GetComponentInChildren<Mark>().SetColor(thisMark);
                    return;
                }

                targ.GetComponentInChildren<Mark>().gameObject.SetActive(false);
            }
        }

        void Start()
        {
            // Offline, the loop below builds both dictionaries from every Target in the scene;
            // when connected it adds no entries.
            photonView = PhotonView.Get(this);

            if (!PhotonNetwork.IsConnected)
            {
                // Counts bots seen so far, so the first bot takes rightHealths[0], the second
                // rightHealths[1] and so on; rightHealths needs at least one widget per bot.
                int index = 0;
                Target[] targs = FindObjectsOfType<Target>();
                for (int i = 0; i < targs.Length; i++)
                {
                    var struc = new HealthStruct();
                    if (targs[i].type == TargetType.Player)
                    {
                        struc.healthUI = leftHealth;
                        struc.heathClass = targs[i].GetComponent<Health>();
                        leftHealth.healthIcon.enabled = true;
                        leftHealth.fillImage.enabled = true;
                        // Premium players get the VIP frame and fill sprites; everyone else gets
                        // the plain ones.
                        VipFrameLeft.enabled = PlayerGlobalSettings.Instance.Premium;
                        leftHealth.fillGBImage.sprite = PlayerGlobalSettings.Instance.Premium ? vipFillBG : fillBGImg;
                        leftHealth.fillImage.sprite = PlayerGlobalSettings.Instance.Premium ? vipFill : fillImg;

                        if (!tutorial)
                        {
                            // matchData key 1 drives the player's win icon: a value above zero
                            // shows the win sprite, and a missing key or a value of zero shows the
                            // no-win sprite.
                            if (PlayerGlobalSettings.Instance.matchData.ContainsKey(1))
                            {
                                if (PlayerGlobalSettings.Instance.matchData[1] > 0)
                                    leftHealth.win1Icon.sprite = PlayerGlobalSettings.Instance.Premium ? premiumWinImage : winImage;
                                else
                                    leftHealth.win1Icon.sprite = PlayerGlobalSettings.Instance.Premium ? premiumNoWinImage : notWinImage;
                            }
                            else
                            {
                                leftHealth.win1Icon.sprite = PlayerGlobalSettings.Instance.Premium ? premiumNoWinImage : notWinImage;
                            }

                            leftHealth.EnableImages();
                        }
                        

                        targs[i].GetComponentInChildren<Mark>().SetColor(thisMark);

                    }
                    else if (targs[i].type == TargetType.Bot)
                    {
                        struc.healthUI = rightHealths[index];
                        rightHealths[index].fillImage.enabled = true;
                        rightHealths[index].healthIcon.enabled = true;

                        // Only the first bot's panel shows a win icon, read from matchData key 2
                        // by the same rule as the player's icon.
                        if (index == 0 && !tutorial)
                        {
                            if (PlayerGlobalSettings.Instance.matchData.ContainsKey(2))
                            {
                                if(PlayerGlobalSettings.Instance.matchData[2] > 0)
                                    rightHealths[index].win1Icon.sprite = winImage;
                                else
                                    rightHealths[index].win1Icon.sprite = notWinImage;
                            }
                            else
                                rightHealths[index].win1Icon.sprite = notWinImage;
                            

                            rightHealths[index].EnableImages();
                        }

                        index++;
                        struc.heathClass = targs[i].GetComponent<Health>();

                        bots.Add(targs[i]);
                    }
                    // Runs for both branches, so every target here must be a Player or a Bot; any
                    // other type leaves struc.healthUI null.
                    struc.healthUI.healthIcon.sprite = struc.heathClass.UIImage;
                    healthDict.Add(targs[i], struc);
                    FillDamageDict(targs[i]);
                }
            }

            // Records each widget's resting position so AnimateHP can snap the shaking text back
            // to it.
            leftHealth.SetStart();
            for (int i = 0; i < rightHealths.Count; i++)
            {
                rightHealths[i].SetStart();
            }

        }
        /// <summary>
        /// Listener for "updateHealthManager". It shakes the target's HP text and, if health has
        /// reached zero, retargets the death camera and settles the result: online through
        /// MPCheckWin, offline by removing a dead bot or showing the lose panel for the player.
        /// </summary>
        void UpdateHealth(Target targ)
        {
            if (!finished)
            {
                if (healthDict.ContainsKey(targ))
                {
                    AnimateHP(targ);

                    if (healthDict[targ].heathClass.health <= 0)
                    {
                        MonoDebug.Log(targ.type.ToString() + " dead");
                        
                        if (targ.type == TargetType.Player)
                        {                          
                            // Removing the dead player stops DamageAmountWithoutDealer from giving
                            // it a share of later unowned damage.
                            if (damageAmountKeys.Contains(targ))
                            {
                                damageAmountKeys.Remove(targ);
                            }
                        }

                        Messenger<Transform>.Broadcast("updateDeathCamTarget", targ.transform);

                        if (PhotonNetwork.IsConnected)
                        {
                            MPCheckWin(targ);
                        }
                        else
                        {
                            if (targ.type == TargetType.Bot)
                            {
                                bots.Remove(targ);
                            }
                            else
                            {
                                Messenger<bool>.Broadcast("losePanel", false);
                                finished = true;
                            }
                        }
                    }


                }
            }

            // Runs even after the match has finished, because CheckBots checks the finished flag
            // itself. When the player dies offline, finished is already set here, so no win panel
            // follows.
            CheckBots();
        }

        private void Update()
        {
            // Two tracked targets is the point at which the match counts as populated. The local
            // target is cached and "allTargets" is broadcast once.
            if(healthDict.Count >= 2 && !allTargets)
            {
                allTargets = true;
                currentPlayerTarg = Player.LocalPlayerInstance.GetComponent<Target>();
                Messenger.Broadcast("allTargets");

                if (SceneManager.GetActiveScene().name == "Tutorial_3.2")
                {
                    AnimateHP(currentPlayerTarg);
                    currentPlayerTarg.GetComponent<Health>().startHealth = 100;
                }
            }

            foreach (var item in healthDict)
            {
                // Health maps to fill as health/100, so 100 is a full bar. Each frame the fill
                // moves a fraction healthUpdateSpeed*deltaTime of the remaining gap. A bar that
                // has reached zero is no longer updated.
                if (item.Value.healthUI.fillImage.fillAmount != item.Value.heathClass.health / 100 && item.Value.healthUI.fillImage.fillAmount > 0)
                {
                    item.Value.healthUI.fillImage.fillAmount = Mathf.Lerp(item.Value.healthUI.fillImage.fillAmount, item.Value.heathClass.health / 100, healthUpdateSpeed * Time.deltaTime);
                }

                if (item.Value.healthUI.hp != null && item.Value.healthUI.hp.text != item.Value.heathClass.health.ToString())
                {
                    // Negative health is shown as 0; positive health is rounded, so 37.6 shows as
                    // 38.
                    if (item.Value.heathClass.health > 0)
                        item.Value.healthUI.hp.text = Mathf.RoundToInt(item.Value.heathClass.health).ToString();
                    else
                        item.Value.healthUI.hp.text = 0.ToString();
                }
                    
            }
        }

        /// <summary>
        /// Plays a hit reaction on the HP text layout: it cancels any running animation, tints the
        /// text and shakes it to a random offset, then returns it to startPos. Widgets without an
        /// SLayout are skipped.
        /// </summary>
        internal void AnimateHP(Target targ)
        {
            var sl = healthDict[targ].healthUI.hpS;

            if (sl == null)
                return;

            if (sl.isAnimating)
                sl.CancelAnimations();

            // Each axis is offset by up to shakeValue in either direction.
            float xPos = Random.Range(-shakeValue, shakeValue);
            float yPos = Random.Range(-shakeValue, shakeValue);

            Color oldClr = sl.color;
            Vector2 targetPos = sl.position + new Vector2(xPos, yPos);
            // Animate color

            sl.Animate(0.1f, () =>
            {
                // Red stays at 1 while green and blue follow health/100, so at 50 health the
                // colour is (1, 0.5, 0.5), and the text grows redder as health drops.
                sl.color = new Color(1, healthDict[targ].heathClass.health / 100, healthDict[targ].heathClass.health / 100);
            });

            sl.Animate(shakeTime, () =>
            {
                sl.position = targetPos;
            }, () =>
            {
                // The completion callback snaps the text back to the position recorded by
                // HealthUI.SetStart.
                sl.Animate(0.01f, () => 
                {
                    sl.position = healthDict[targ].healthUI.startPos;
                }, null);
            });
        }


        /// <summary>
        /// Online result: if the dead target belongs to the local player, this client shows the
        /// lose panel; otherwise it shows the win panel. Either way the match is marked finished.
        /// </summary>
        void MPCheckWin(Target targ)
        {
            if (PhotonNetwork.IsConnected)
            {

                if (PhotonView.Get(targ.gameObject).Owner == PhotonNetwork.LocalPlayer)
                {
                    Messenger<bool>.Broadcast("losePanel", false);
                }
                else
                {
                    Messenger<bool>.Broadcast("winPanel", false);
                }
      
                finished = true;
            }
        }

        /// <summary>
        /// Offline win condition: all bots have died outside a tutorial and no result has been
        /// given yet.
        /// </summary>
        void CheckBots()
        {
            if (!finished && !PhotonNetwork.IsConnected && bots.Count <= 0 && !tutorial)
            {
                Messenger<bool>.Broadcast("winPanel", false);
                finished = true;
            }
        }

        /// <summary>
        /// Network entry point. Photon view IDs are resolved to targets, and a dealer ID of -2
        /// becomes a null dealer, which counts as damage with no dealer.
        /// </summary>
        [PunRPC]
        void UpdateDamageAmountNetwork(int dealerID, int takerID, float damage)
        {
            Target damageDealer = dealerID == -2 ? null : PhotonView.Find(dealerID).GetComponent<Target>();
            Target damageTaker = PhotonView.Find(takerID).GetComponent<Target>();

            UpdateDamageAmount(damageDealer, damageTaker, damage);
        }

        /// <summary>
        /// Credits a hit to the damage table. Damage is capped at the taker's remaining health, so
        /// 35 damage to a target with 20 health credits only 20. On a killing blow, the quest and
        /// stat checks run before the credit is recorded. Hits with no dealer are passed to
        /// DamageAmountWithoutDealer.
        /// </summary>
        internal void UpdateDamageAmount(Target damageDealer, Target damageTaker, float damage)
        {            
            if (finished || tutorial)
                return;
            if (damageTaker == null)
                return;
            // A target that is already dead earns nobody further credit.
            if (healthDict[damageTaker].heathClass.health <= 0)
                return;



            float recalcDamage;

            if (healthDict[damageTaker].heathClass.health - damage > 0)
            {
                recalcDamage = damage;
            }
            else
            {
                // Killing-blow bookkeeping. A low-health kill is counted, and a weapon statistic
                // is recorded either for the local player's kill or for the weapon that killed the
                // local player.
                KillWithLowHp(damageDealer, damageTaker);
                if (damageDealer != null && damageDealer == currentPlayerTarg)
                    CheckLocalPlayerKillWeapon();
                else if (damageDealer != null && damageTaker == currentPlayerTarg)
                    CheckOtherPlayerKillWeapon();
                CheckIfDeathByTrap(damageDealer, damageTaker);

                recalcDamage = healthDict[damageTaker].heathClass.health;
            }
           
            if (damageDealer != null)
            {
                if (damageAmount.ContainsKey(damageDealer))
                {
                    var temp = damageAmount[damageDealer];
                    temp.damageDealt += recalcDamage;
                    damageAmount[damageDealer] = temp;
                    
                }

                if (damageAmount.ContainsKey(damageTaker))
                {
                    // The first hit with a dealer in the whole match plays the first-blood sound
                    // once.
                    if (!firstBlood)
                    {
                        AudioManager.instance.PlayOneShotEffectsMixer(AudioManager.instance.audioFiles.firstBlood);
                        firstBlood = true;
                    }

                    var temp = damageAmount[damageTaker];
                    temp.lastPlayerHit = damageDealer;

                    // Restarting the timer on every hit means the dealer stays on record for five
                    // seconds after its latest hit, not its first.
                    if (temp.lastHitRoutine != null)
                    {
                        StopCoroutine(temp.lastHitRoutine);
                    }

                    temp.lastHitRoutine = StartCoroutine(UpdateLastPlayerHit(damageTaker));
                    damageAmount[damageTaker] = temp;
                }
            }
            else
            {
                DamageAmountWithoutDealer(damageTaker, recalcDamage);
            }
        }

        /// <summary>
        /// Hands out damage that has no dealer. If someone hit the taker within the last five
        /// seconds, that dealer gets the credit, and a kill counts as a trap kill. Otherwise the
        /// damage is split evenly among the other tracked targets.
        /// </summary>
        void DamageAmountWithoutDealer(Target taker, float damage)
        {
            Target lastHit = !damageAmount.ContainsKey(taker) ? null : damageAmount[taker].lastPlayerHit;
            if (lastHit != null)
            {
                if (damageAmount.ContainsKey(lastHit))
                {
                    var temp = damageAmount[lastHit];
                    temp.damageDealt += damage;
                    damageAmount[lastHit] = temp;

                    if (healthDict[taker].heathClass.health - damage <= 0)
                    {
                        KillWithTrap(taker);
                    }
                }
            }
            else  // dividing damage to all others
            {
                // The damage is divided by the key count minus one to leave out the taker. For
                // example, 30 damage with four keys gives 10 to each of the other three.
                float dividedDamage = damage / (damageAmountKeys.Count - 1);

                foreach (var item in damageAmountKeys)
                {
                    if (item == taker)
                        continue;

                    var temp = damageAmount[item];
                    temp.damageDealt += dividedDamage;
                    damageAmount[item] = temp;

                }
            }
        }

            /// <summary>
            /// Clears the taker's last dealer five seconds after the latest hit, unless another hit
            /// restarts the timer first.
            /// </summary>
            IEnumerator UpdateLastPlayerHit(Target damageTaker)
        {
            yield return new WaitForSeconds(5);

            if (damageAmount.ContainsKey(damageTaker))
            {
                var temp = damageAmount[damageTaker];
                temp.lastPlayerHit = null;
                temp.lastHitRoutine = null;
                damageAmount[damageTaker] = temp;
            }
        }

        /// <summary>
        /// Counts the local player dying to damage with no dealer as the killedInAir stat. Like the
        /// other stat helpers, it does nothing when there is no CustomOffer or when IsOneMoreChance
        /// is true.
        /// </summary>
        void CheckIfDeathByTrap(Target shooter, Target prey)
        {
            if (CustomOffer.instance != null && !CustomOffer.instance.IsOneMoreChance())
            {
                if(currentPlayerTarg == null)
                {
                    currentPlayerTarg = Player.LocalPlayerInstance.GetComponent<Target>();
                }

                if (shooter == null && prey != null && prey == currentPlayerTarg)
                {
                    PlayFabStats.instance.IncrementLocalStat(StatName.killedInAir);
                }
            }
        }

        void CheckLocalPlayerKillWeapon()
        {
            if (CustomOffer.instance != null && !CustomOffer.instance.IsOneMoreChance())
            {
                var gun = currentPlayerTarg.GetComponent<GunPosition>();
                if (gun != null && gun.gunRB != null)
                {
                    DailyQuestData.Instance.AddStatistic(DailyStatName.killWithGun, gun.gunRB.name);
                }
            }
        }
        void CheckOtherPlayerKillWeapon()
        {
            if (CustomOffer.instance != null && !CustomOffer.instance.IsOneMoreChance())
            {
                var gun = FindOtherTarget().GetComponent<GunPosition>();
                if (gun != null && gun.gunRB != null)
                {
                    DailyQuestData.Instance.AddStatistic(DailyStatName.killedByGun, gun.gunRB.name);
                }
            }
        }

        void KillWithLowHp(Target shooter, Target prey)
        {
            if (CustomOffer.instance != null && !CustomOffer.instance.IsOneMoreChance())
            {
                // Counts only the local player's own kills made while its health is 10 or lower.
                if (shooter != null && prey != null && shooter == currentPlayerTarg && GetCurrentPlayerHealth() <= 10)
                {
                    DailyQuestData.Instance.AddStatistic(DailyStatName.killLowHp, 1);
                }
            }
        }

        void KillWithTrap(Target taker)
        {
            if (CustomOffer.instance != null && !CustomOffer.instance.IsOneMoreChance())
            {
                // Counts trap kills of any target except the local player.
                if(taker != currentPlayerTarg)
                    DailyQuestData.Instance.AddStatistic(DailyStatName.killWithTrap, 1);
            }
        }

        /// <summary>
        /// Returns the damage the local player has dealt, or -1 if the player has no entry in
        /// damageAmount.
        /// </summary>
        public float GetCurrentPlayerDamage()
        {
            if (currentPlayerTarg == null)
                currentPlayerTarg = Player.LocalPlayerInstance.GetComponent<Target>();
            if (damageAmount.ContainsKey(currentPlayerTarg))
            {
                return damageAmount[currentPlayerTarg].damageDealt;
            }
            return -1f;
        }

        public float GetCurrentPlayerHealth()
        {
            if(currentPlayerTarg == null)
                currentPlayerTarg = Player.LocalPlayerInstance.GetComponent<Target>();
            if(healthDict.ContainsKey(currentPlayerTarg))
            {
                return healthDict[currentPlayerTarg].heathClass.health;
            }
            return -1f;
        }

        /// <summary>
        /// Match score from damage dealt and health left: damage / (100 - health + 25) * 65, with a
        /// minimum of 30. For example, 150 damage with 40 health left gives 150/85*65 ≈ 114.7,
        /// rounded to 115. Tutorial scenes always return the fixed 520.
        /// </summary>
        internal int GetCurrentPoints()
        {
            if (SceneManager.GetActiveScene().name.StartsWith("Tutorial"))
                return 520;
            float damage = GetCurrentPlayerDamage() / (100 - GetCurrentPlayerHealth() + 25) * 65;

            if (damage < 30)
                return 30;

            return Mathf.RoundToInt(damage);
        }

        /// <summary>
        /// Returns the transform of the first target, in dictionary order, that is not the local
        /// player; this is meant for two-target matches.
        /// </summary>
        internal Transform FindOtherTarget()
        {
            return healthDict.FirstOrDefault(x => x.Key != currentPlayerTarg).Key.transform;
        }

        void OnEnable()
        {
            // OnDisable removes this subscription, so health updates only arrive while the manager
            // is enabled.
            Messenger<Target>.AddListener("updateHealthManager", UpdateHealth);
        }


        private void OnDisable()
        {
            Messenger<Target>.RemoveListener("updateHealthManager", UpdateHealth);
            
           // Stops any shake or tint animation still queued on the HP layouts once the manager is
           // disabled.
           if(leftHealth.hpS != null)
           {
                
                leftHealth.hpS.CancelAnimations();
           }
           for (int i = 0; i <rightHealths.Count; i++)
           {
                if (rightHealths[i].hpS != null)
                {
                    
                    rightHealths[i].hpS.CancelAnimations();
                }
           }
        }
    }

    /// <summary>
    /// Widgets for one target's health panel, assigned in the inspector; hpS is optional and turns
    /// off the HP text animation when it is empty.
    /// </summary>
    [System.Serializable]
    public class HealthUI
    {
        public Image fillImage;
        public Image fillGBImage;
        public Image healthIcon;
        public Image win1Icon;
        public Image win2Icon;
        public Text hp;
        public SLayout hpS;

        /// <summary>
        /// Resting position of hpS, recorded by SetStart and restored after every shake.
        /// </summary>
        internal Vector2 startPos;
        float startScale;

        internal void EnableImages()
        {
            win1Icon.enabled = true;
            win2Icon.enabled = true;
        }

        internal void SetStart()
        {
            if (hpS != null)
            {
                startPos = hpS.position;
                startScale = hpS.scale;
            }
        }
    }
}
