/*
 * Runs a prize wheel: Spine waits two seconds, copies the item that table.GetItem draws from the
 * player's energy, starts the spin animation, and eight seconds later plays the win effect and
 * opens the prize banner. Group and Item each own a RouletteReward asset of tries and goods
 * counters, and Chance derives a weight from them. Claiming adds a good to the won item and its
 * group and a try to every group and item, and resets any window that fills. It then pays at once
 * or, for double, after a rewarded video. Tutorial states 1 and 3 of CustomMenu change amounts and
 * drive the tutorial manager.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Ragdoll.Roulette
{

    /// <summary>
    /// Prize category with its own counters: length (5 by default) is the number of tries in one
    /// counting window, and max and k shape the weight from Chance.
    /// </summary>
    [Serializable]
    internal class Group
    {
        [SerializeField] internal GroupType groupType;
        [SerializeField] int length = 5;
        [SerializeField] internal float max;
        [SerializeField] internal float k;
        [SerializeField] internal System.Collections.Generic.List<Item> itemsInGroup = new System.Collections.Generic.List<Item>();
        /// <summary>
        /// Runtime-created asset holding this group's tries and goods; it is null until
        /// GroupAssetInitialization runs, so the counter methods and Chance need that call first.
        /// </summary>
        internal RouletteReward data;
        internal float totalChanceHelperI;
        internal float percent;
        internal float rangeFrom;
        internal float rangeTo;

        internal void GroupAssetInitialization()
        {
            // The new instance is named after the group type, and that name is also its file name
            // under RewardFolder(), so each group type maps to one saved file.
            data = ScriptableObject.CreateInstance<RouletteReward>();
            data.name = groupType.ToString();
            // HideAndDontSave keeps the runtime instance out of the hierarchy and out of scene
            // saving.
            data.hideFlags = HideFlags.HideAndDontSave;
            // On the first run there is no file, so the zeroed instance is written; later runs
            // load the saved counters. Either way the returned asset replaces data.
            if (!System.IO.File.Exists(PathsAndNames.RewardFolder() + data.name))
            {
                data = SaveAndLoad.SaveRewardAsset(data);
            }
            else
            {
                data = SaveAndLoad.LoadRewardAsset(data);
            }

            // Each item gets the group's type before its own DataInitialization, because the
            // item's file lives in a folder built from that type.
            foreach (Item item in itemsInGroup)
            {
                item.groupType = groupType;
                item.DataInitialization();
            }
        }


        /// <summary>
        /// Every counter change is written back at once, and the asset that SaveAndLoad returns
        /// replaces data.
        /// </summary>
        internal void IncrementTries()
        {
            data.tries++;
            data = SaveAndLoad.SaveRewardAsset(data);
        }
        internal void IncrementGoods()
        {
            data.goods++;
            data = SaveAndLoad.SaveRewardAsset(data);
        }
        /// <summary>
        /// Closes a counting window: once tries equals length, both counters drop to zero, so with
        /// length 5 the fifth claim starts a fresh window. Claim calls this right after
        /// IncrementTries, which keeps tries below length.
        /// </summary>
        internal void CheckAndSet()
        {
            if (data.tries == length)
            {
                data.tries = 0;
                data.goods = 0;
                data = SaveAndLoad.SaveRewardAsset(data);
            }
        }

        /// <summary>
        /// Weight = (max - goods) / (length - tries) * (max - goods)^k. With max 2, length 5 and k
        /// 1, a fresh window gives 2/5*2 = 0.8; after one try and one good it gives 1/4*1 = 0.25;
        /// once goods reaches max it gives 0.
        /// </summary>
        internal float Chance()
        {
            return ((max - data.goods) / (length - data.tries) * (float)Math.Pow(max - data.goods, k));
        }
    }


    /// <summary>
    /// One prize on the wheel: count and type say what is paid, itemType picks the common or rare
    /// handling, and, like Group, it keeps its own tries and goods asset and Chance weight.
    /// </summary>
    [Serializable]
    internal class Item
    {
        [SerializeField] int length = 5;
        internal GroupType groupType;
        [SerializeField] internal RewardType type;
        [SerializeField] internal ItemType itemType;
        [SerializeField] internal int count;
        [SerializeField] internal Sprite sprite;
        [SerializeField] internal float max;
        [SerializeField] internal float k;
        internal RouletteReward data;
        internal float percent;
        internal float rangeFrom;
        internal float rangeTo;

        /// <summary>
        /// Copies every field, but data is a reference, so the copy and its source share one
        /// RouletteReward asset: counter updates through the copy reach the table's item, while
        /// changes to count stay on the copy.
        /// </summary>
        internal Item(Item item)
        {
            groupType = item.groupType;
            type = item.type;
            itemType = item.itemType;
            count = item.count;
            sprite = item.sprite;
            max = item.max;
            length = item.length;
            k = item.k;
            data = item.data;
            percent = item.percent;
            rangeFrom = item.rangeFrom;
            rangeTo = item.rangeTo;
        }

        /// <summary>
        /// The file name joins count and type, for example "500 " followed by the type name, so two
        /// items in one group with equal count and type share a file. groupType must already be
        /// set, since it picks the folder.
        /// </summary>
        internal void DataInitialization()
        {
            data = ScriptableObject.CreateInstance<RouletteReward>();
            data.name = count + " " + type.ToString();
            data.hideFlags = HideFlags.HideAndDontSave;

            // Creates the file with zeroed counters on the first run; otherwise it loads the
            // stored ones.
            if (!System.IO.File.Exists(PathsAndNames.RewardFolderWithType(groupType) + data.name))
            {
                data = SaveAndLoad.SaveRewardAsset(data, groupType);
            }
            else
            {
                data = SaveAndLoad.LoadRewardAsset(data, groupType);
            }

        }

        /// <summary>
        /// When RouletteModManager exists, every call overwrites the inspector's k: 0.7 for rare
        /// items while IsDonateActual is true, otherwise 1.
        /// </summary>
        internal float Chance()
        {
            if (RouletteModManager.instance != null)
            {
                if (RouletteModManager.instance.IsDonateActual() && itemType == ItemType.rare)
                {
                    k = 0.7f;
                }
                else
                {
                    k = 1;
                }
            }
            // Same formula as Group.Chance. With max - goods = 2 and length - tries = 4, k 1 gives
            // 0.5*2 = 1.0 and k 0.7 gives 0.5*2^0.7 ≈ 0.81; when max - goods is 1, the exponent
            // has no effect.
            return ((max - data.goods) / (length - data.tries) * (float)Math.Pow(max - data.goods, k));
        }


        /// <summary>
        /// Saves go to the group's type folder, the same one DataInitialization used.
        /// </summary>
        internal void IncrementTries()
        {
            data.tries++;
            data = SaveAndLoad.SaveRewardAsset(data, groupType);
        }
        internal void IncrementGoods()
        {
            data.goods++;
            data = SaveAndLoad.SaveRewardAsset(data, groupType);
        }
        internal void CheckAndSet()
        {
            if (data.tries == length)
            {
                data.tries = 0;
                data.goods = 0;
                data = SaveAndLoad.SaveRewardAsset(data, groupType);
            }
        }
    }

    /// <summary>
    /// Scene component that drives one spin, the prize banner and the payment; table supplies the
    /// groups, the drawn items and the prize characters.
    /// </summary>
    public class Roulette : MonoBehaviour
    {
        [SerializeField] float AnimationSpeed = 1f;
        [SerializeField] private Animator content;
        /// <summary>
        /// Animator parameter names are hashed once and then reused for SetTrigger.
        /// </summary>
        readonly int SpineTrigger = Animator.StringToHash("Spine");
        [SerializeField] private Animator WinEffect;
        readonly int ExplosionEffect = Animator.StringToHash("Explosion");

        [Space(10f), SerializeField] Image visibleArea;
        [SerializeField] public RouletteTable table = null;
        [SerializeField] GiftsTransitions.GiftsUITransitions transitions;
        [SerializeField] WinCharacter winCharacter;
        internal bool isBannerActive;

        [Header("Prize Banner"), SerializeField] SLayout prizeBanner;
        [SerializeField] float scaleAnimTime;
        [SerializeField] Image prizeImg;
        [SerializeField] GameObject coin1;
        [SerializeField] GameObject coin2;
        [SerializeField] GameObject souls;
        [SerializeField] GameObject blood;
        [SerializeField] Text prizeAmountText;
        [SerializeField] Text prizeAmountTextSecond;
        [SerializeField] Button claimButton;
        [SerializeField] Button claimXTwoButton;

        /// <summary>
        /// Starts with the banner and win effect hidden; Rebind returns the win effect animator to
        /// its default state.
        /// </summary>
        void Start()
        {
            prizeBanner.gameObject.SetActive(false);
            WinEffect.gameObject.SetActive(false);
            WinEffect.Rebind();
        }

        /// <summary>
        /// Stops any running banner animation and shrinks the banner to scale 0. Only when the
        /// shrink completes is the banner hidden and the win effect reset, and two seconds later
        /// the wheel animator is rebound.
        /// </summary>
        void CloseBanner(SLayout banner)
        {
            if (banner.isAnimating)
                banner.CancelAnimations();

            prizeBanner.Animate(scaleAnimTime,
     () =>
     {
         banner.scale = 0;
     },
 () =>
 {
     banner.gameObject.SetActive(false);
     StartCoroutine(RebindContent(scaleAnimTime, content));
     WinEffect.gameObject.SetActive(false);
     WinEffect.Rebind();
 });
            // Tutorial states 1 and 3 each log their own step number and hand the claim to
            // CustomMenuManager, switching its claim prompt off.
            if (PlayerGlobalSettings.Instance.CustomMenu == 1 || PlayerGlobalSettings.Instance.CustomMenu == 3)
            {
                if (PlayerGlobalSettings.Instance.CustomMenu == 1)
                {
                    AnalyticsModuleManager.instance?.devToDev.LogTutorialStep(13);
                }
                else if(PlayerGlobalSettings.Instance.CustomMenu == 3)
                {
                    AnalyticsModuleManager.instance?.devToDev.LogTutorialStep(26);
                }
                var tutorialManager = FindObjectOfType<CustomMenu.CustomMenuManager>();
                tutorialManager.Claim();
                tutorialManager.TurnClaim(false, false);
            }

            // The shown prize character is destroyed at once, not after the shrink finishes.
            winCharacter.DestroyCharacter();
        }

        /// <summary>
        /// Waits a fixed two seconds, then Rebind resets the animator so the next spin starts from
        /// its default state.
        /// </summary>
        IEnumerator RebindContent(float time, Animator animatorToRebind)
        {
            yield return new WaitForSeconds(2f);
            animatorToRebind.Rebind();
        }
        /// <summary>
        /// Shows the banner for a won item: icons and texts first, then a scale-up, and only when
        /// that finishes are the claim buttons wired to this item.
        /// </summary>
        void OpenBanner(SLayout banner, Item item)
        {
            banner.gameObject.SetActive(true);
            SetupPrizeBunnerReward(item);
            prizeAmountText.text = item.count.ToString() + " " + item.groupType.ToString() + " recieved!";
            // From tutorial state 5 on, the second text shows "+count" for coins, souls and energy
            // and is blank for other groups.
            if (PlayerGlobalSettings.Instance.CustomMenu >= 5)
            {
                if (item.groupType == GroupType.coins || item.groupType == GroupType.souls || item.groupType == GroupType.energy)
                {
                    prizeAmountTextSecond.text = "+" + item.count.ToString();

                }
                else
                {
                    prizeAmountTextSecond.text = "";
                }
            }
            else if (PlayerGlobalSettings.Instance.CustomMenu == 1)
            {
                // Tutorial state 1 forces the copy's count to 2000, so Claim pays 2000 whatever
                // was drawn.
                item.count = 2000;
                prizeAmountTextSecond.text = "+2000";
                prizeAmountText.text = 2000 + " " + item.groupType.ToString() + " recieved!";
            }
            else if (PlayerGlobalSettings.Instance.CustomMenu == 3)
            {
                // State 3 changes only the texts, and GetPrize pays no energy in that state.
                prizeAmountTextSecond.text = "+5";
                prizeAmountText.text = 5 + " " + item.groupType.ToString() + " recieved!";
            }

            if (banner.isAnimating)
                banner.CancelAnimations();

            banner.Animate(scaleAnimTime,
 () =>
 {
     banner.scale = 1;
 },
 () =>
 {
     // Old listeners are removed before new ones are added, so reopening the banner does not stack
     // Claim calls.
     claimButton.onClick.RemoveAllListeners();
     claimButton.onClick.AddListener(() =>
     {
         Claim(item, false);
     });

     claimXTwoButton.onClick.RemoveAllListeners(); ;
     // Double needs a rewarded video, so without a network the button is hidden instead of wired.
     if (Application.internetReachability != NetworkReachability.NotReachable)
     {
         claimXTwoButton.onClick.AddListener(() =>
         {
             Claim(item, true);
         });
     }
     else
     {
         claimXTwoButton.gameObject.SetActive(false);
     }

     // Skin prizes show the table's picked character: the regular one for common items and the
     // special one otherwise, as GetPrize unlocks.
     if (item.groupType == GroupType.skins)
     {
         if (item.itemType == ItemType.common)
         {
             winCharacter.SetCharacter(table.GetPickedCharacter().characterType);
         }
         else
         {
             winCharacter.SetCharacter(table.GetPickedSpecialCharacter().characterType);
         }
     }
     // Tutorial state 1 switches the tutorial claim prompt on once the buttons are ready.
     if (PlayerGlobalSettings.Instance.CustomMenu == 1)
     {
         FindObjectOfType<CustomMenu.CustomMenuManager>().TurnClaim(false, true);
     }
 });
        }

        /// <summary>
        /// Chooses the banner icon: coins at 700 or more show coin2 and below that coin1 (699 gives
        /// coin1), energy shows blood, souls show souls, and every other group hides all four.
        /// </summary>
        private void SetupPrizeBunnerReward(Item item)
        {
            if (item.groupType == GroupType.coins && item.count >= 700)
            {
                coin1.SetActive(false);
                coin2.SetActive(true);
                souls.SetActive(false);
                blood.SetActive(false);
            }
            else if (item.groupType == GroupType.coins && item.count < 700)
            {
                coin1.SetActive(true);
                coin2.SetActive(false);
                souls.SetActive(false);
                blood.SetActive(false);
            }
            else if (item.groupType == GroupType.energy)
            {
                coin1.SetActive(false);
                coin2.SetActive(false);
                souls.SetActive(false);
                blood.SetActive(true);
            }
            else if (item.groupType == GroupType.souls)
            {
                coin1.SetActive(false);
                coin2.SetActive(false);
                souls.SetActive(true);
                blood.SetActive(false);
            }
            else
            {
                coin1.SetActive(false);
                coin2.SetActive(false);
                souls.SetActive(false);
                blood.SetActive(false);
            }
        }

        /// <summary>
        /// First half of the spin: two seconds after the banner is hidden, the item is drawn and
        /// the wheel animation starts, and SpineWaiter then waits for it to settle.
        /// </summary>
        IEnumerator SpineIE()
        {
            prizeBanner.gameObject.SetActive(false);
            yield return new WaitForSeconds(2f);
            // The drawn item is copied so that banner edits to count leave the table's entry
            // alone; the player's energy is passed to the draw.
            Item current = new Item(table.GetItem(PlayerGlobalSettings.Instance.Energy));
            content.SetTrigger(SpineTrigger);
            content.speed = AnimationSpeed;
            // Double is offered only for groups other than skins and epickSkinsAndLevelPacks, and
            // only past tutorial state 3 or when no PlayerGlobalSettings exists.
            if ((current == null || current.groupType != GroupType.epickSkinsAndLevelPacks) &&
                (current == null || current.groupType != GroupType.skins) &&
                (PlayerGlobalSettings.Instance == null || PlayerGlobalSettings.Instance.CustomMenu > 3))
            {
                claimXTwoButton.gameObject.SetActive(true);
            }
            else
            {
                claimXTwoButton.gameObject.SetActive(false);
            }
            StartCoroutine(SpineWaiter(current));
        }
        /// <summary>
        /// Calls the RouletteModManager decrease that matches the prize. A rare item lowers its
        /// group's shown-ads chance and stops there; common premium items with count 1 or 3,
        /// energy, epickSkinsAndLevelPacks and skins each call their own decrease; other common
        /// items, such as coins, change nothing.
        /// </summary>
        void ResetModifications(Item item)
        {
            if (item.itemType == ItemType.rare)
                RouletteModManager.instance.DecreaseShowedAdsChance(item.groupType);

            if (item.itemType != ItemType.common)
                return;
            if (item.groupType == GroupType.premium)
            {
                if (item.count == 1)
                {
                    RouletteModManager.instance.DecreaseOnePremium();
                    return;
                }
                else if (item.count == 3)
                {
                    RouletteModManager.instance.DecreaseThreePremium();
                    return;
                }
            }
            else if (item.groupType == GroupType.energy)
            {
                RouletteModManager.instance.DecreaseEnergy();
                return;
            }
            else if (item.groupType == GroupType.epickSkinsAndLevelPacks)
            {
                RouletteModManager.instance.DecreaseElite();
                return;
            }
            else if (item.groupType == GroupType.skins)
            {
                RouletteModManager.instance.DecreaseSkin();
                return;
            }
        }
        /// <summary>
        /// Entry point for one spin: starts the sequence, hides the tutorial prompt in states 1 and
        /// 3, and counts the spin in PlayFab stats and daily quests before the prize is known.
        /// </summary>
        internal void Spine()
        {
            StartCoroutine(SpineIE());
            if (PlayerGlobalSettings.Instance.CustomMenu == 1 || PlayerGlobalSettings.Instance.CustomMenu == 3)
            {
                FindObjectOfType<CustomMenu.CustomMenuManager>().Turn(false);
            }

            PlayFabStats.instance?.IncrementLocalStat(StatName.roulette, 1);
            PlayFabStats.instance?.ShowNewAchievements();
            DailyQuestData.Instance?.AddStatistic(DailyStatName.takeRoulette, 1);
        }
        /// <summary>
        /// After 8 seconds for the spin, the win effect and prize sound play, and 0.65 s later the
        /// banner opens, about 10.65 s after Spine.
        /// </summary>
        IEnumerator SpineWaiter(Item item)
        {
            yield return new WaitForSeconds(8f);
            WinEffect.gameObject.SetActive(true);
            WinEffect.SetTrigger(ExplosionEffect);
            AudioManager.instance?.PlayOneShotUiMixer(AudioManager.instance?.audioFiles.roulettePrizeAudio);
            yield return new WaitForSeconds(0.65f);
            OpenBanner(prizeBanner, item);
        }

        /// <summary>
        /// Counters advance on claim, not on spin: the won item and its group gain a good, then
        /// every group and item gains a try and is checked for a full window.
        /// </summary>
        void Claim(Item item, bool isDouble)
        {
            AudioManager.instance?.PlayOneShotUiMixer(AudioManager.instance?.audioFiles.click);

            item.IncrementGoods();
            // The copy shares data with the table item, so this good is stored on the table's
            // entry; the group is found by matching groupType.
            var RCGroup = table.groups.FirstOrDefault(a => a.groupType == item.groupType);
            RCGroup.IncrementGoods();
            // Every group and item gets a try, not only the winners, so length counts claims of
            // any prize.
            foreach (Group group in table.groups)
            {
                group.IncrementTries();
                group.CheckAndSet();

                foreach (Item groupItem in group.itemsInGroup)
                {
                    groupItem.IncrementTries();
                    groupItem.CheckAndSet();
                }
            }

            if (isDouble)
            {
                // Without a network, the method returns before paying or closing the banner, and
                // the counter updates above are already saved.
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    transitions.gameSettingsMenu.OpenNoInternet();
                    return;
                }
                // For double, payment waits until the ad service runs this callback with
                // isDoubleReward true.
                System.Action methodToAdd = () =>
                {
                    GetPrize(item, true);
                };

                AdsModel.Instance.ShowVideoForReward(methodToAdd);
                transitions.ActivateSlidePlane(isActivate: false);
            }
            else
            {
                GetPrize(item);
                transitions.ActivateSlidePlane(isActivate: false);
            }

            // The banner's prize is claimed: a second tap while it closes pays nothing.
            claimButton.onClick.RemoveAllListeners();
            claimXTwoButton.onClick.RemoveAllListeners();
            CloseBanner(prizeBanner);
        }

        /// <summary>
        /// Plays the cell tick for each layer 20 collider that meets the wheel's trigger, but only
        /// while isBannerActive is true.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.layer == 20 && isBannerActive)
            {
                AudioManager.instance?.PlayOneShotUiMixer(AudioManager.instance?.audioFiles.rouletteCellAudio);
            }

        }

        /// <summary>
        /// Pays the prize: the mod decreases run first, then the switch pays count, or count*2 for
        /// double.
        /// </summary>
        void GetPrize(Item item, bool isDoubleReward = false)
        {
            ResetModifications(item);
            var prizeGroup = item.groupType;
            var prizeType = item.type;
            if (isDoubleReward)
            {
                AnalyticsModuleManager.instance?.devToDev.IncrementDPRoulette();
            }
            switch (prizeGroup)
            {
                case GroupType.coins:
                    // With a CoinsHandler in the scene, the animated add is used; without one, the
                    // coins go straight into Points, which is saved at once.
                    var handler = FindObjectOfType<CoinsHandler>();
                    if (handler != null)
                    {
                        if (!isDoubleReward)
                        {
                            handler.AddCoinsAnimation(item.count);
                        }
                        else
                        {
                            handler.AddCoinsAnimation(item.count * 2);
                        }
                    }
                    else
                    {
                        if (!isDoubleReward)
                        {
                            AudioManager.instance.PlayOneShotUiMixer(AudioManager.instance.audioFiles.addCoins);
                            PlayerGlobalSettings.Instance.Points += item.count;
                            PlayerGlobalSettings.Instance.SaveToDefaultPath();
                        }
                        else
                        {
                            AudioManager.instance.PlayOneShotUiMixer(AudioManager.instance.audioFiles.addCoins);
                            PlayerGlobalSettings.Instance.Points += item.count * 2;
                            PlayerGlobalSettings.Instance.SaveToDefaultPath();
                        }
                    }
                    break;
                case GroupType.energy:
                    // Tutorial state 3 pays no energy, although the banner showed +5.
                    if ((PlayerGlobalSettings.Instance.CustomMenu == 3))
                        break;
                    // Same handler-or-direct pattern as coins, through AddEnergyRouletteAndDaily.
                    var energyHandler = FindObjectOfType<EnergyHandler>();
                    if (energyHandler != null)
                    {
                        if (!isDoubleReward)
                        {
                            energyHandler.AddEnergyRouletteAndDaily(item.count);
                        }
                        else
                        {
                            energyHandler.AddEnergyRouletteAndDaily(item.count * 2);
                        }
                    }
                    else
                    {
                        if (!isDoubleReward)
                        {
                            AudioManager.instance?.PlayOneShotUiMixer(AudioManager.instance?.audioFiles?.addEnergy);
                            PlayerGlobalSettings.Instance.Energy += item.count;
                            PlayerGlobalSettings.Instance.SaveToDefaultPath();
                        }
                        else
                        {
                            AudioManager.instance?.PlayOneShotUiMixer(AudioManager.instance?.audioFiles?.addEnergy);
                            PlayerGlobalSettings.Instance.Energy += item.count * 2;
                            PlayerGlobalSettings.Instance.SaveToDefaultPath();
                        }
                    }
                    break;
                case GroupType.souls:
                    var soulsHandler = FindObjectOfType<SoulsHandler>();
                    if (soulsHandler != null)
                    {
                        if (!isDoubleReward)
                        {
                            soulsHandler.AddSoulsAnimation(item.count);
                        }
                        else
                        {
                            soulsHandler.AddSoulsAnimation(item.count * 2);
                        }
                    }
                    else
                    {
                        if (!isDoubleReward)
                        {
                            AudioManager.instance.PlayOneShotUiMixer(AudioManager.instance.audioFiles.addSouls);
                            PlayerGlobalSettings.Instance.Souls += item.count;
                            PlayerGlobalSettings.Instance.SaveToDefaultPath();
                        }
                        else
                        {
                            AudioManager.instance.PlayOneShotUiMixer(AudioManager.instance.audioFiles.addSouls);
                            PlayerGlobalSettings.Instance.Souls += item.count * 2;
                            PlayerGlobalSettings.Instance.SaveToDefaultPath();
                        }
                    }
                    break;
                case GroupType.epickSkinsAndLevelPacks:
                    // Only the level pack type pays here, and only when the table reports a closed
                    // pack; the double flag has no effect.
                    if (prizeType == RewardType.levelPacks)
                    {
                        if (table.hasClosedLevelPack)
                        {
                            PlayerGlobalSettings.Instance.OpenedPacks.Add(table.closedLevelPack);
                            PlayerGlobalSettings.Instance.SaveToDefaultPath();
                        }
                    }
                    break;
                case GroupType.premium:
                    // Premium doubles like the currencies: count 3 with double adds 6.
                    RealMoneyShop.AddPremium(isDoubleReward ? item.count * 2 : item.count);
                    break;
                case GroupType.skins:
                    // Common skins unlock the table's picked character and rare ones the special
                    // character; the data is saved whether or not it was already unlocked.
                    if (item.itemType == ItemType.common)
                    {
                        var prizeCharacter = table.GetPickedCharacter();
                        if (prizeCharacter.isUnlocked == false)
                        {
                            prizeCharacter.isUnlocked = true;
                            LoadManager.SaveCharacterData(prizeCharacter);
                        }
                        else
                        {
                            prizeCharacter.isUnlocked = true;
                            LoadManager.SaveCharacterData(prizeCharacter);
                        }
                    }
                    else if (item.itemType == ItemType.rare)
                    {
                        var prizeCharacter = table.GetPickedSpecialCharacter();
                        if (prizeCharacter.isUnlocked == false)
                        {
                            prizeCharacter.isUnlocked = true;
                            LoadManager.SaveCharacterData(prizeCharacter);
                        }
                        else
                        {
                            prizeCharacter.isUnlocked = true;
                            LoadManager.SaveCharacterData(prizeCharacter);
                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
