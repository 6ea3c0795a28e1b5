/*
 * Runs the daily reward calendar on top of TimeDailyManager, whose transitions, data, Click and
 * OnDestroy members it uses. SetupRewards starts a coroutine that resolves each gift's icon one
 * frame at a time, resets every card, and then uses the server time either to offer today's gift
 * through ActivateButton or to show the last claimed day. A claim, plain or doubled after a
 * rewarded video, greys today's card, selects the next one with wrap-around, pays out through
 * GetReward, and swaps the claim buttons for an ads button that grants the next gift after another
 * video.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using ModulesBase.Features;
using System.Collections.Generic;
using UnityEngine.UI.Extensions.CharacterStore;
using UnityEngine.UI.Extensions.Managers;
using Ragdoll.Menu;

namespace DailyReward
{
    //Daily reward for every day with calendar
    class DailyRewardComponent : TimeDailyManager
    {
        #region Buttons
        /// <summary>
        /// Plain claim; ActivateButton binds it to the ready gift's index.
        /// </summary>
        [SerializeField]
        internal Button button;
        /// <summary>
        /// Claims the ready gift at double amount after a rewarded video.
        /// </summary>
        [SerializeField]
        internal Button doubleButton;
        /// <summary>
        /// Shown after a claim; each press asks for a rewarded video and then claims another gift.
        /// </summary>
        [SerializeField]
        internal Button adsButton;
        #endregion
        //Scripts that enables animators and setting text component as well

        [SerializeField]
        internal  Customizer customizer;
        /// <summary>
        /// Shown while a gift is ready and hidden by DisableButton after each claim.
        /// </summary>
        [SerializeField]
        internal GameObject bonusButtonGameObject;
        [SerializeField]
        internal Button bonusBtn;

        /// <summary>
        /// One gift per calendar day in order, indexed like Customizer.days; SetSkinReward treats
        /// index 7 specially.
        /// </summary>
        [SerializeField]
        internal List<DailyRewardAsset> gifts = new List<DailyRewardAsset>();
        [SerializeField]
        private List<Avatar> avatars = new List<Avatar>();
        /// <summary>
        /// Icon sets looked up by type in SetupGifts; Coin, Souls and Energy each need an entry
        /// here.
        /// </summary>
        [SerializeField]
        private List<RewardSkin> rewardSkins = new List<RewardSkin>();

        [SerializeField]
        CoinsHandler coinReciever;
        [SerializeField]
        BackgroundChecker backgroundChecker = new BackgroundChecker();

        /// <summary>
        /// Fills coinReciever from the scene when it is unassigned, whenever values change in the
        /// editor.
        /// </summary>
        private void OnValidate()
        {
            if (coinReciever == null)
            {
                coinReciever = FindObjectOfType<CoinsHandler>();
            }
        }
        protected override void Awake()
        {
            base.Awake();
        }
        /// <summary>
        /// Resolves icons one gift per frame, then renders cards and buttons; serverTime is handed
        /// straight through to SetupPanelsAndButtons.
        /// </summary>
        private IEnumerator SetupGifts(System.DateTime serverTime)
        {
            foreach (var gift in gifts)
            {
                if (gift.GetDailyRewardType() == DailyRewardType.Skin)
                {
                    // A Skin gift may become a 1-Energy gift here if its prize hero is already
                    // unlocked.
                    gift.SetSkinReward(avatars);
                }
                else if (gift.GetDailyRewardType() == DailyRewardType.Coin)
                {
                    RewardSkin rewardSkin = rewardSkins.Find(a => a.dailyRewardType == gift.GetDailyRewardType());
                    // The three bands are tried in order and the first match wins. Example:
                    // slightlyMax 100, normallyMin 101, normallyMax 500, manyMin 501 gives amount
                    // 300 the normally icon; an amount in no band keeps its current icon.
                    if (gift.GetAmount() >= 0 && gift.GetAmount() <= rewardSkin.slightlyMax)
                    {
                        gift.icon = rewardSkin.slightly;
                    }
                    else if (gift.GetAmount() >= rewardSkin.normallyMin && gift.GetAmount() <= rewardSkin.normallyMax)
                    {
                        gift.icon = rewardSkin.normally;
                    }
                    else if (gift.GetAmount() >= rewardSkin.manyMin)
                    {
                        gift.icon = rewardSkin.many;
                    }
                }
                else if (gift.GetDailyRewardType() == DailyRewardType.Souls)
                {
                    // Same band selection as coins, against the Souls entry.
                    RewardSkin rewardSkin = rewardSkins.Find(a => a.dailyRewardType == gift.GetDailyRewardType());
                    if (gift.GetAmount() >= 0 && gift.GetAmount() <= rewardSkin.slightlyMax)
                    {
                        gift.icon = rewardSkin.slightly;
                    }
                    else if (gift.GetAmount() >= rewardSkin.normallyMin && gift.GetAmount() <= rewardSkin.normallyMax)
                    {
                        gift.icon = rewardSkin.normally;
                    }
                    else if (gift.GetAmount() >= rewardSkin.manyMin)
                    {
                        gift.icon = rewardSkin.many;
                    }
                }
                else if (gift.GetDailyRewardType() == DailyRewardType.Energy)
                {
                    // Same band selection, against the Energy entry.
                    RewardSkin rewardSkin = rewardSkins.Find(a => a.dailyRewardType == gift.GetDailyRewardType());
                    if (gift.GetAmount() >= 0 && gift.GetAmount() <= rewardSkin.slightlyMax)
                    {
                        gift.icon = rewardSkin.slightly;
                    }
                    else if (gift.GetAmount() >= rewardSkin.normallyMin && gift.GetAmount() <= rewardSkin.normallyMax)
                    {
                        gift.icon = rewardSkin.normally;
                    }
                    else if (gift.GetAmount() >= rewardSkin.manyMin)
                    {
                        gift.icon = rewardSkin.many;
                    }
                }

                // Yields once per gift, so the cards are drawn only after at least gifts.Count
                // frames.
                yield return new WaitForEndOfFrame();
            }

            yield return null;
            // All cards are reset before SetupPanelsAndButtons draws the selected and claimed
            // states, since each later call overwrites a card's look.
            customizer.CustomizeAllToNormal();
            SetupPanelsAndButtons(serverTime);
        }
        private void SetupPanelsAndButtons(System.DateTime serverTime)
        {
            // Ready compares the server ticks against the reset timer asset; otherwise today's
            // gift has already been claimed.
            if (transitions.isDailyReady(serverTime.Ticks, transitions.ResetTimerAsset))
            {//Ready

                // Offers the gift at nextGiftID and greys the card before it.
                ActivateButton(data.nextGiftID);
            }
            else
            {//Claimed
                DisableButton();
                int nextGiftId = data.nextGiftID;
                // Only a nextGiftID from 2 to gifts.Count-1 marks day nextGiftID-1 as claimed
                // current; 0, 1 or anything past the list falls back to day 0. Example: nextGiftID
                // 3 marks day index 2.
                if (nextGiftId < gifts.Count && nextGiftId > 1)
                {
                    customizer.CustomizeSelectedClaimedDay(data.nextGiftID - 1, gifts[nextGiftId - 1].icon, gifts[nextGiftId - 1].GetDailyRewardType());
                }
                else
                {
                    customizer.CustomizeSelectedClaimedDay(0, gifts[0].icon, gifts[0].GetDailyRewardType());
                }
            }

            // Runs last so the earlier days stay grey over the reset done in SetupGifts.
            customizer.CustomizeAllToNormalClaimed();
        }
        private void GetGift(int id, bool useCustomizer = true)
        {
            //Checking Internet
            if (PlayerGlobalSettings.Instance.CustomMenu >= 5 && Application.internetReachability == NetworkReachability.NotReachable)
            {
                gameSettingsMenu.OpenNoInternet();
                return;
            }

            var todayReward = gifts[id];
            // Wraps after the last gift. Example: with 7 gifts, id 6 selects day 0 and id 3
            // selects day 4.
            var nextGift = id < gifts.Count - 1 ? id + 1 : 0;

            customizer.CustomizeNormalClaimedDay(id,
                todayReward.icon,
                todayReward.GetDailyRewardType());
            customizer.CustimizeSelectedDay(nextGift,
                gifts[nextGift].icon,
                gifts[nextGift].GetAmount(),
                gifts[nextGift].GetDailyRewardType());
            Click(true);
            DisableButton();

            // When CustomMenu is 0, also logs analytics, drives the CustomMenuManager claim and
            // turn calls and notifies Menu; customMenu is used without a null check, so one must
            // be in the scene.
            if (PlayerGlobalSettings.Instance.CustomMenu == 0)
            {
                CustomMenu.CustomMenuManager customMenu = FindObjectOfType<CustomMenu.CustomMenuManager>();

                AnalyticsModuleManager.instance?.devToDev.LogTutorialStep(12);//TUTORIAL раздача бонусов 3 стадия после показа меню получения.
                customMenu.Claim();

                FindObjectOfType<Menu>()?.EveryBonusBack();


                customMenu.Turn(true);
                customMenu.TurnClaim(true, false);
            }

            // Counted for plain claims and for ad-granted ones through CallbackNext, but not in
            // DoubleGift.
            DailyQuestData.Instance?.AddStatistic(DailyStatName.takeDailyReward, 1);

            GetReward(todayReward);

            button.gameObject.SetActive(false);
            doubleButton.gameObject.SetActive(false);

            adsButton.gameObject.SetActive(true);
            // Listeners are cleared first so repeated claims do not stack handlers, and one press
            // starts one video.
            adsButton.onClick.RemoveAllListeners();
            adsButton.onClick.AddListener(() => GetNextGiftForVidio());

        }

        /// <summary>
        /// Reads data.nextGiftID when the video finishes, so it claims whatever index the save
        /// points to at that moment.
        /// </summary>
        private void CallbackNext()
        {
            GetGift(data.nextGiftID, false);
            FindObjectOfType<Menu>().EveryBonusBack();
            AnalyticsModuleManager.instance?.devToDev.IncrementDailyReward();
        }

        private void GetNextGiftForVidio()
        {
            // If AdsModel.Instance is null, nothing happens and no gift is given.
            AdsModel.Instance?.ShowVideoForReward(() => CallbackNext());
        }

        private void CallbackDouble()
        {
            DoubleGift(data.nextGiftID);
        }

        private void GetDoubleGiftForVideo()
        {
            //Checking Internet 
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                gameSettingsMenu.OpenNoInternet();
                return;
            }

            AdsModel.Instance?.ShowVideoForReward(() => CallbackDouble());
        }

        /// <summary>
        /// Same card and button updates as GetGift, paying double, with no tutorial or quest steps.
        /// </summary>
        private void DoubleGift(int id)
        {
            var todayReward = gifts[id];
            var nextGift = id < gifts.Count - 1 ? id + 1 : 0;

            customizer.CustomizeNormalClaimedDay(id,
                todayReward.icon,
                todayReward.GetDailyRewardType());
            customizer.CustimizeSelectedDay(nextGift,
                gifts[nextGift].icon,
                gifts[nextGift].GetAmount(),
                gifts[nextGift].GetDailyRewardType());
            Click(true);
            DisableButton();

            GetReward(todayReward, true);

            button.gameObject.SetActive(false);
            doubleButton.gameObject.SetActive(false);

            adsButton.gameObject.SetActive(true);
            adsButton.onClick.RemoveAllListeners();
            adsButton.onClick.AddListener(() => GetNextGiftForVidio());
        }
        /// <summary>
        /// Pays out by type; the double flag switches to GetDouble. Souls animate through a
        /// SoulsHandler when one exists and otherwise go straight to the saved settings; Skin
        /// unlocks and saves skinPrize either way.
        /// </summary>
        private void GetReward(DailyRewardAsset gift, bool DoubleReward = false)
        {
            switch (gift.GetDailyRewardType())
            {
                case DailyRewardType.Coin:
                    if (!DoubleReward)
                    {
                        coinReciever.AddCoinsAnimation(gift.GetAmount(), true);
                    }
                    else
                    {
                        coinReciever.AddCoinsAnimation(gift.GetDouble(), true);
                    }
                    break;
                case DailyRewardType.Souls:
                    var soulsHandler = FindObjectOfType<SoulsHandler>();
                    if (!DoubleReward)
                    {
                        if (soulsHandler != null)
                        {
                            soulsHandler.AddSoulsAnimation(gift.GetAmount(), true);
                        }
                        else
                        {
                            PlayerGlobalSettings.Instance.Souls += gift.GetAmount();
                            PlayerGlobalSettings.Instance.SaveToDefaultPath();
                        }
                    }
                    else
                    {
                        if (soulsHandler != null)
                        {
                            soulsHandler.AddSoulsAnimation(gift.GetDouble(), true);
                        }
                        else
                        {
                            PlayerGlobalSettings.Instance.Souls += gift.GetDouble();
                            PlayerGlobalSettings.Instance.SaveToDefaultPath();
                        }
                    }
                    break;
                case DailyRewardType.Energy:
                    if (!DoubleReward)
                    {
                        // Needs an EnergyHandler in the scene; it is used without a null check.
                        FindObjectOfType<EnergyHandler>().AddEnergyRouletteAndDaily(gift.GetAmount());
                    }
                    else
                    {
                        FindObjectOfType<EnergyHandler>().AddEnergyRouletteAndDaily(gift.GetDouble());
                    }
                    break;
                case DailyRewardType.Skin:
                    if (!DoubleReward)
                    {
                        gift.skinPrize.isUnlocked = true;
                        LoadManager.SaveCharacterData(gift.skinPrize);
                    }
                    else
                    {
                        gift.skinPrize.isUnlocked = true;
                        LoadManager.SaveCharacterData(gift.skinPrize);
                    }
                    break;
            }
        }
        internal void SetupRewards(System.DateTime serverTime)
        {
            // Runs as a coroutine, so this component's GameObject must be active.
            StartCoroutine(SetupGifts(serverTime));
        }

        internal void ActivateButton(int giftId)
        {
            bonusButtonGameObject.SetActive(true);

            button.onClick.RemoveAllListeners();
            // The lambda captures giftId now, so this button claims that index even if the save
            // changes before the press.
            button.onClick.AddListener(() => GetGift(giftId));

            doubleButton.onClick.RemoveAllListeners();
            doubleButton.onClick.AddListener(() => GetDoubleGiftForVideo());

            if (gifts[giftId].GetDailyRewardType() == DailyRewardType.Skin)
            {
                // Skin gifts cannot be doubled, so the double button is hidden for them.
                doubleButton.gameObject.SetActive(false);
            }

            customizer.CustimizeSelectedDay(giftId,
                gifts[giftId].icon,
                gifts[giftId].GetAmount(),
                gifts[giftId].GetDailyRewardType());
            // For giftId 0 no earlier card is greyed, so the last day keeps whatever look it had.
            if (giftId > 0)
            {
                customizer.CustomizeNormalClaimedDay(giftId - 1,
                gifts[giftId - 1].icon,
                gifts[giftId - 1].GetDailyRewardType());
            }
            FindObjectOfType<Menu>().ActivateBonusButtonOnReady();

            transitions.EndCheckingForRoulette();
        }

        private void DisableButton()
        {
            bonusButtonGameObject.SetActive(false);
        }



        internal void DisableButtonAndEndChecking()
        {
            // Runs the base class's OnDestroy teardown directly without destroying this object,
            // then hides the bonus button object.
            base.OnDestroy();
            DisableButton();
        }
    }
}
