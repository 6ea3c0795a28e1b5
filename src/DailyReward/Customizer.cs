/*
 * Renders the daily reward calendar cards in four states: unclaimed, current (selected), claimed,
 * and claimed current. Each state method swaps which of a Day's two Image variants is active, then
 * sets its background sprite, amount text, day label and reward icon, with a different icon layout
 * for Skin rewards. Selecting a day also copies it into the larger active window and plays a short
 * flash on that day's animator object. DailyRewardComponent drives every call, and the bulk
 * methods read its gifts and save data by the same index as days, so both lists must line up.
 */
using System;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine;

namespace DailyReward
{
    class Customizer : MonoBehaviour
    {
        #region Renders
        /// <summary>
        /// One card per calendar slot; days[i] shows gifts[i] and is labelled DAY i+1.
        /// </summary>
        [SpaceAttribute(5)]
        [SerializeField]
        internal List<Day> days = new List<Day>();
        #endregion

        #region Sprite's
        /// <summary>
        /// Supplies the gifts list and save data that the two bulk methods read.
        /// </summary>
        [SerializeField]
        DailyRewardComponent mainComponent;
        //Normal days
        [SerializeField]
        Sprite normalSprite;
        //Last normal
        [SerializeField]
        Sprite normalLastSprite;
        //Selected days
        [SerializeField]
        Sprite selectedSprite;
        //Last selected
        [SerializeField]
        Sprite selectedLastSprite;
        //Claimed days
        [SerializeField]
        Sprite claimedNormalSprite;
        //Selected claimed days
        [SerializeField]
        Sprite claimedSelectedSprite;
        #endregion

        #region ActiveWindow
        /// <summary>
        /// Larger panel that mirrors the currently selected day, filled by CustomizeActiveWindow.
        /// </summary>
        [SerializeField]
        Image activeWindow;
        [SerializeField]
        Image activeWindowRewardIcon;
        [SerializeField]
        Text activeWindowDayText;
        #endregion

        #region Gif animations
        /// <summary>
        /// Animated renderers for the active window; CustomizeActiveWindow hides all of them and
        /// turns on at most one per selection.
        /// </summary>
        [HeaderAttribute("Activate window Gifs")]
        [SerializeField]
        internal SpriteRenderer coin2;
        [SerializeField]
        internal SpriteRenderer coin3;
        [SerializeField]
        internal SpriteRenderer soul;
        [SerializeField]
        internal SpriteRenderer blood;
        [SerializeField]
        internal GameObject skinAnimation;
        #endregion

        /// <summary>
        /// Handle of the running flash, or null when none runs; used to refuse a second flash while
        /// one is playing.
        /// </summary>
        private Coroutine coroutine;


        /// <summary>
        /// Draws an unclaimed card. Example: index 2 with amount 50 gives the label DAY 3 and the
        /// text x50; chest days take normalLastSprite instead of normalSprite.
        /// </summary>
        internal void CustomizeNormalDay(int index, Sprite rewardIcon, int rewardAmount, DailyRewardType type)
        {
            //Switch selected to normal
            days[index].rewardSelected.gameObject.SetActive(false);
            days[index].rewardNormal.gameObject.SetActive(true);

            // back
            if (!days[index].isChestDay)
            {
                days[index].rewardNormal.sprite = normalSprite;
            }
            else
            {
                days[index].rewardNormal.sprite = normalLastSprite;
            }

            days[index].rewardAmountNormal.text = "x" + rewardAmount;
            // Text and icon are reset to white because the claimed states grey them and the same
            // card objects are reused.
            days[index].rewardAmountNormal.color = Color.white;
            // The claimed states hide the day label, so it is shown again here.
            days[index].dayNormal.gameObject.SetActive(true);

            int currentDay = index + 1;
            days[index].dayNormal.text = "DAY " + currentDay;
            days[index].rewardNormalIcon.sprite = rewardIcon;
            days[index].rewardNormalIcon.color = Color.white;

            //Enable text and reposition icon
            if (type == DailyRewardType.Skin)
            {
                // Skin rewards hide the mini text window and sit the icon at y -25; other types
                // show it and sit the icon at y -5.
                days[index].normalTextMiniWindow.gameObject.SetActive(false);
                days[index].rewardNormalIcon.rectTransform.anchoredPosition = new Vector2(0, -25);
            }
            else
            {
                days[index].normalTextMiniWindow.gameObject.SetActive(true);
                days[index].rewardNormalIcon.rectTransform.anchoredPosition = new Vector2(0, -5);
            }
        }
        /// <summary>
        /// Draws the current day on the selected variant, mirrors it into the active window and
        /// starts the flash on that day's animator.
        /// </summary>
        internal void CustimizeSelectedDay(int index, Sprite rewardIcon, int rewardAmount,DailyRewardType type)
        {

            days[index].rewardSelected.gameObject.SetActive(true);
            days[index].rewardNormal.gameObject.SetActive(false);
            // back
            if (!days[index].isChestDay)
            {
                days[index].rewardSelected.sprite = selectedSprite;
            }
            else
            {
                days[index].rewardSelected.sprite = selectedLastSprite;
                // Only chest days reset the selected label to white; on other days the label keeps
                // its existing colour.
                days[index].daySelected.color = Color.white;
            }

            days[index].rewardAmountSelected.text = "x" + rewardAmount;
            days[index].daySelected.gameObject.SetActive(true);

            var currentDay = index + 1;
            days[index].daySelected.text = "DAY " + currentDay;
            days[index].rewardAmountSelected.color = Color.white;

            days[index].rewardSelectedIcon.sprite = rewardIcon;
            days[index].rewardSelectedIcon.color = Color.white;

            // Passes the background just assigned, so a chest day's window also uses
            // selectedLastSprite.
            CustomizeActiveWindow(days[index].rewardSelected.sprite,
                rewardIcon,
                "DAY " + currentDay,
                type, rewardAmount);

            //Enable text and reposition icon
            if (type == DailyRewardType.Skin)
            {
                days[index].selectedTextMiniWindow.gameObject.SetActive(false);
                days[index].rewardSelectedIcon.rectTransform.anchoredPosition = new Vector2(0, -25);
                // Selected Skin icons are enlarged to 156 by 156; the else branch restores 128 by
                // 128 because the size persists on the reused card.
                days[index].rewardSelectedIcon.rectTransform.sizeDelta = new Vector2(156, 156);
            }
            else
            {
                days[index].selectedTextMiniWindow.gameObject.SetActive(true);
                days[index].rewardSelectedIcon.rectTransform.anchoredPosition = new Vector2(0, -5);
                days[index].rewardSelectedIcon.rectTransform.sizeDelta = new Vector2(128, 128);
            }

            if (coroutine == null)
            {
                // No flash starts if one is already running, so two selections within 1.32 seconds
                // flash only the first day.
                coroutine = StartCoroutine(SelectedOnClaimed(days[index].ClaimedSelectedAnimator));
            }
        }

        /// <summary>
        /// Greys a card on the normal variant: claimed background, grey amount text and icon, day
        /// label hidden; the amount text itself is left as it was.
        /// </summary>
        internal void CustomizeNormalClaimedDay(int index, Sprite rewardClaimedIcon, DailyRewardType type)
        {
            days[index].rewardSelected.gameObject.SetActive(false);
            days[index].rewardNormal.gameObject.SetActive(true);
            days[index].rewardNormal.sprite = claimedNormalSprite;
            days[index].rewardAmountNormal.color = Color.grey;
            days[index].rewardNormalIcon.sprite = rewardClaimedIcon;
            days[index].rewardNormalIcon.color = Color.gray;
            days[index].dayNormal.gameObject.SetActive(false);
            if (type == DailyRewardType.Skin)
            {
                days[index].normalTextMiniWindow.gameObject.SetActive(false);
                days[index].rewardNormalIcon.rectTransform.anchoredPosition = new Vector2(0, -25);
            }
            else
            {
                days[index].normalTextMiniWindow.gameObject.SetActive(true);
                days[index].rewardNormalIcon.rectTransform.anchoredPosition = new Vector2(0, -5);
            }
        }
        /// <summary>
        /// Same as the claimed normal card but on the selected variant; chest days get no separate
        /// claimed sprite here.
        /// </summary>
        internal void CustomizeSelectedClaimedDay(int index, Sprite rewardClaimedIcon, DailyRewardType type)
        {
            days[index].rewardSelected.gameObject.SetActive(true);
            days[index].rewardNormal.gameObject.SetActive(false);
            days[index].rewardSelected.sprite = claimedSelectedSprite;
            days[index].rewardAmountSelected.color = Color.grey;
            days[index].rewardSelectedIcon.sprite = rewardClaimedIcon;
            days[index].rewardSelectedIcon.color = Color.grey;
            days[index].daySelected.gameObject.SetActive(false);
            //Enable text and reposition icon
            if (type == DailyRewardType.Skin)
            {
                days[index].selectedTextMiniWindow.gameObject.SetActive(false);
                days[index].rewardSelectedIcon.rectTransform.anchoredPosition = new Vector2(0, -25);
                days[index].rewardSelectedIcon.rectTransform.sizeDelta = new Vector2(156, 156);
            }
            else
            {
                days[index].selectedTextMiniWindow.gameObject.SetActive(true);
                days[index].rewardSelectedIcon.rectTransform.anchoredPosition = new Vector2(0, -5);
                days[index].rewardSelectedIcon.rectTransform.sizeDelta = new Vector2(128, 128);
            }
        }

        /// <summary>
        /// All five animations are hidden first so only the one matching this reward stays visible.
        /// Chest and Skin show the static icon, Skin also playing skinAnimation; every other type
        /// hides the icon and turns on the renderer chosen by GetTypedSpriteRendererAW.
        /// </summary>
        private void CustomizeActiveWindow(Sprite windowSprite, Sprite rewardIcon, string dayText, DailyRewardType type,int amount)
        {
            coin2.gameObject.SetActive(false);
            coin3.gameObject.SetActive(false);
            soul.gameObject.SetActive(false);
            blood.gameObject.SetActive(false);
            skinAnimation.SetActive(false);

            activeWindow.sprite = windowSprite;
            activeWindowRewardIcon.sprite = rewardIcon;
            activeWindowDayText.text = dayText;

            if (type == DailyRewardType.Chest 
                || type == DailyRewardType.Skin)
            {
                if (type == DailyRewardType.Skin)
                {
                    activeWindowRewardIcon.enabled = true;
                    skinAnimation.SetActive(true);
                }
                else
                {
                    activeWindowRewardIcon.enabled = true;
                }
            }
            else
            {
                activeWindowRewardIcon.enabled = false;
                GetTypedSpriteRendererAW(type, amount).gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Resets every card to the unclaimed state from the gift at the same position, which needs
        /// gifts to have at least as many entries as days.
        /// </summary>
        internal void CustomizeAllToNormal()
        {
            foreach (var day in days)
            {
                var index = days.IndexOf(day);
                CustomizeNormalDay(
                    index,
                    mainComponent.gifts[index].icon,
                    mainComponent.gifts[index].GetAmount(),
                    mainComponent.gifts[index].GetDailyRewardType());
            }
        }

        internal void CustomizeAllToNormalClaimed()
        {
            // Nothing has been claimed yet when nextGiftID is zero or negative.
            if (mainComponent.data.nextGiftID <= 0)
            {
                return;
            }

            var claimedCount = mainComponent.data.nextGiftID;

            // Returns early when the count is 1 or less, or past the gift list. In those cases no
            // cards are greyed.
            if (claimedCount <= 1 || claimedCount >= mainComponent.gifts.Count)
            {
                return;
            }

            // Greys days 0 to nextGiftID-2; day nextGiftID-1 is left to SetupPanelsAndButtons or
            // ActivateButton. Example: nextGiftID 4 becomes 3, greying days 0, 1 and 2.
            claimedCount--;

            for (int i = 0; i < claimedCount; i++)
            {
                CustomizeNormalClaimedDay(
                 i,
                 mainComponent.gifts[i].icon,
                 mainComponent.gifts[i].GetDailyRewardType());
            }
        }

        /// <summary>
        /// Picks the active window animation: coins up to 1199 use coin2, 1200 and above use coin3,
        /// Souls use soul, Energy uses blood, and any other type returns null. Example: 1500 coins
        /// gives coin3.
        /// </summary>
        internal SpriteRenderer GetTypedSpriteRendererAW(DailyRewardType type, int rewardAmount)
        {
            if (type == DailyRewardType.Coin && rewardAmount <= 1199)
            {
                return coin2;
            }
            else if (type == DailyRewardType.Coin && rewardAmount >= 1200)
            {
                return coin3;
            }
            switch (type)
            {
                case DailyRewardType.Souls:
                    return soul;
                case DailyRewardType.Energy:
                    return blood;
            }
            return null;
        }

        /// <summary>
        /// Shows the given animator object for 1.32 seconds, then hides it and clears the handle so
        /// the next selection can flash again.
        /// </summary>
        private IEnumerator SelectedOnClaimed(Animator anim)
        {
            anim.gameObject.SetActive(true);
            yield return new WaitForSeconds(1.32F);
            anim.gameObject.SetActive(false);
            coroutine = null;
        }

        /// <summary>
        /// Deactivation stops a running flash, so it ends here and the next selection plays again.
        /// </summary>
        private void OnDisable()
        {
            if (coroutine == null) { return; }
            // The handle does not record which day is flashing, so every day's animator object is
            // hidden.
            foreach (var day in days) { day.ClaimedSelectedAnimator.gameObject.SetActive(false); }
            coroutine = null;
        }
    }
}
