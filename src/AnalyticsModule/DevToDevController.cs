/*
 * Reports game events to devtodev through its static Analytics API and also passes most of them to
 * the FacebookController and appsFlyer loggers held by AnalyticsModuleManager.instance. Start
 * opens the devtodev session. Counters such as battles, wins and double points are kept as
 * devtodev user-profile values raised through IncrementProfileStat. One-off actions are sent as
 * custom events built from CustomEventParams. Every mirror call uses ?. on the instance, so with
 * no manager the devtodev call still runs and the others are skipped.
 */
using System.Collections.Generic;
using UnityEngine;
using DevToDev;
using UnityEngine.SceneManagement;

namespace AnalyticsModule
{
    public class DevToDevController : MonoBehaviour
    {
        #region INIT

        /// <summary>
        /// Turns on devtodev's log before opening the session, then prints a confirmation through
        /// MonoDebug.
        /// </summary>
        private void Start()
        {
            Analytics.SetActiveLog(true);
            Analytics.StartSession();
            MonoDebug.LogRed("Analytics Started!!!", true);
        }
        /// <summary>
        /// Appends 0 under each profile key that the increment methods below raise. The strings
        /// must match those methods character for character, or the increments go to a different
        /// key.
        /// </summary>
        private void SetProfileProps()
        {
            Analytics.ActiveUser.AppendUserData("Battles played PvP", 0);
            Analytics.ActiveUser.AppendUserData("Wins PvP (Battles)", 0);
            Analytics.ActiveUser.AppendUserData("Loses PvP (Battles)", 0);
            Analytics.ActiveUser.AppendUserData("Battles played PvE", 0);
            Analytics.ActiveUser.AppendUserData("Wins PvE (Battles)", 0);
            Analytics.ActiveUser.AppendUserData("Loses PvE (Battles)", 0);
            Analytics.ActiveUser.AppendUserData("Double_points_Roulette", 0);
            Analytics.ActiveUser.AppendUserData("Double_points_Battle", 0);
            Analytics.ActiveUser.AppendUserData("Double_points_Achievements", 0);
            Analytics.ActiveUser.AppendUserData("Double_points_DailyQuest", 0);
            Analytics.ActiveUser.AppendUserData("NextDay_DailyReward", 0);
            Analytics.ActiveUser.AppendUserData("Coins", 0);
            Analytics.ActiveUser.AppendUserData("Souls", 0);
            Analytics.ActiveUser.AppendUserData("Upgrades", 0);
            Analytics.ActiveUser.AppendUserData("Characters", 0);
        }
        #endregion

        #region EVENTS

        /// <summary>
        /// Names the rate-screen button pressed. LogRate and FacebookController.LogRatedEvent both
        /// send the member name, so renaming a member changes the reported value.
        /// </summary>
        public enum RateButtonType
        {
            yes,
            no,
            cancel
        }

        /// <summary>
        /// Adds exactly 1 to a devtodev profile counter named by statName.
        /// </summary>
        private void IncrementProfileStat(string statName)
        {
            Analytics.ActiveUser.Increment(statName, 1);
        }
        internal void IncrementPvpPlays()
        {
            IncrementProfileStat("Battles played PvP");
        }
        /// <summary>
        /// The win and lose methods pass isLose to Facebook, so a win sends false and is logged
        /// with Result "Win".
        /// </summary>
        internal void IncrementPvpWins()
        {
            IncrementProfileStat("Wins PvP (Battles)");
            AnalyticsModuleManager.instance?.facebook.LogPvP(false);
        }
        internal void IncrementPvpLoses()
        {
            IncrementProfileStat("Loses PvP (Battles)");
            AnalyticsModuleManager.instance?.facebook.LogPvP(true);
        }

        internal void IncrementPvePlays()
        {
            IncrementProfileStat("Battles played PvE");
        }
        internal void IncrementPveWins()
        {
            IncrementProfileStat("Wins PvE (Battles)");
            AnalyticsModuleManager.instance?.facebook.LogPvE(false);
        }
        internal void IncrementPveLoses()
        {
            IncrementProfileStat("Loses PvE (Battles)");
            AnalyticsModuleManager.instance?.facebook.LogPvE(true);
        }
        /// <summary>
        /// Each double-points method raises its own profile counter and sends FacebookController's
        /// DoublePoints event with the matching enum member, for example Roulette.
        /// </summary>
        internal void IncrementDPRoulette()
        {
            IncrementProfileStat("Double_points_Roulette");
            AnalyticsModuleManager.instance?.facebook.LogDoublePoints(FacebookController.DoublePointsType.Roulette);
        }
        internal void IncrementDPBattle()
        {
            IncrementProfileStat("Double_points_Battle");
            AnalyticsModuleManager.instance?.facebook.LogDoublePoints(FacebookController.DoublePointsType.Battle);
        }
        internal void IncrementDPAchievements()
        {
            IncrementProfileStat("Double_points_Achievements");
            AnalyticsModuleManager.instance?.facebook.LogDoublePoints(FacebookController.DoublePointsType.Achievements);
        }
        internal void IncrementDPDailyQuests()
        {
            IncrementProfileStat("Double_points_DailyQuest");
            AnalyticsModuleManager.instance?.facebook.LogDoublePoints(FacebookController.DoublePointsType.DailyQuests);
        }
        internal void IncrementDailyReward()
        {
            IncrementProfileStat("NextDay_DailyReward");
            AnalyticsModuleManager.instance?.facebook.LogDailyReward();
        }
        /// <summary>
        /// Raises the Coins profile value by i rather than 1, and reports the same i to Facebook as
        /// spent credits of type "Coins". IncrementSouls does the same under "Souls".
        /// </summary>
        internal void IncrementCoins(int i)
        {
            Analytics.ActiveUser.Increment("Coins", i);
            AnalyticsModuleManager.instance?.facebook.LogSpentCreditsEvent("Coins", i);
        }
        internal void IncrementSouls(int i)
        {
            Analytics.ActiveUser.Increment("Souls", i);
            AnalyticsModuleManager.instance?.facebook.LogSpentCreditsEvent("Souls", i);
        }
        /// <summary>
        /// Upgrades and Characters are counted only in devtodev; no Facebook event is sent for
        /// them.
        /// </summary>
        internal void IncrementUpgrades() => IncrementProfileStat("Upgrades");
        internal void IncrementCharacters() => IncrementProfileStat("Characters");

        /// <summary>
        /// Sends the step to all three services: devtodev's tutorial event, appsFlyer, and
        /// Facebook's tutorial-completion event.
        /// </summary>
        internal void LogTutorialStep(int tutorialStep)
        {
            Analytics.Tutorial(tutorialStep);
            AnalyticsModuleManager.instance?.appsFlyer.LogTutorial(tutorialStep);
            AnalyticsModuleManager.instance?.facebook.LogCompletedTutorialEvent(tutorialStep);
        }
        /// <summary>
        /// Level-ups are reported to devtodev only.
        /// </summary>
        internal void LogLevelUp(int newLevel)
        {
            Analytics.LevelUp(newLevel);
        }
        /// <summary>
        /// The parameter keys, including "tier after buy" with its spaces, match those in
        /// FacebookController.LogUpgrade, so both services receive the same fields.
        /// </summary>
        internal void LogUpgradePurchase(string upgradeName, int coinsLeft, int soulsLeft, int currentTier)
        {
            CustomEventParams customEventParams = new CustomEventParams();
            customEventParams.AddParam("ItemID", upgradeName);
            customEventParams.AddParam("coin_left", coinsLeft);
            customEventParams.AddParam("souls_left", soulsLeft);
            customEventParams.AddParam("tier after buy", currentTier);

            Analytics.CustomEvent("upgrade_item_purchased", customEventParams);
            AnalyticsModuleManager.instance?.facebook.LogUpgrade(upgradeName, coinsLeft, soulsLeft, currentTier);
        }
        internal void LogGetAchievement(int id, int tier)
        {
            CustomEventParams customEventParams = new CustomEventParams();
            customEventParams.AddParam("achievementID", id);
            customEventParams.AddParam("achievement_level", tier);

            Analytics.CustomEvent("menu_achievement_taken", customEventParams);
            AnalyticsModuleManager.instance?.facebook.LogUnlockedAchievementEvent(id, tier);
        }
        /// <summary>
        /// Level_ID is the build index of the scene active at call time, so a call made before the
        /// level scene loads reports the previous scene's index.
        /// </summary>
        internal void LogStartPVE()
        {
            CustomEventParams customEventParams = new CustomEventParams();
            customEventParams.AddParam("Level_ID", SceneManager.GetActiveScene().buildIndex);

            Analytics.CustomEvent("Start_PvE_Level", customEventParams);
        }
        /// <summary>
        /// Same as LogStartPVE but under Start_PvP_Level; neither start event goes to Facebook.
        /// </summary>
        internal void LogStartPVP()
        {
            CustomEventParams customEventParams = new CustomEventParams();
            customEventParams.AddParam("Level_ID", SceneManager.GetActiveScene().buildIndex);

            Analytics.CustomEvent("Start_PvP_Level", customEventParams);
        }

        /// <summary>
        /// isNetwork picks the mode: true gives "PvP" and false gives "PvE". Facebook is called
        /// inside the branch with the same mode and build index, and devtodev sends after it.
        /// </summary>
        internal void LogDrop(bool isNetwork)
        {
            CustomEventParams customEventParams = new CustomEventParams();
            customEventParams.AddParam("Level_ID", SceneManager.GetActiveScene().buildIndex);
            if (isNetwork)
            {
                customEventParams.AddParam("Mode", "PvP");
                AnalyticsModuleManager.instance?.facebook.LogDrop("PvP", SceneManager.GetActiveScene().buildIndex);
            }
            else
            {
                customEventParams.AddParam("Mode", "PvE");
                AnalyticsModuleManager.instance?.facebook.LogDrop("PvE", SceneManager.GetActiveScene().buildIndex);
            }

            Analytics.CustomEvent("Drop", customEventParams);
        }

        /// <summary>
        /// Sends an event with an empty parameter set, so only the event name carries information.
        /// </summary>
        internal void LogDailyQuestTaken()
        {
            CustomEventParams customEventParams = new CustomEventParams();

            Analytics.CustomEvent("menu_daily_quest_taken", customEventParams);
            AnalyticsModuleManager.instance?.facebook.LogDailyQuestTaken();
        }
        internal void LogEnterShop()
        {
            CustomEventParams customEventParams = new CustomEventParams();

            Analytics.CustomEvent("store_entered", customEventParams);
            AnalyticsModuleManager.instance?.facebook.LogEnterShop();
        }
        /// <summary>
        /// Remove drops the first 19 characters of purchaseId; an id of 19 characters or fewer has no
        /// such prefix and is reported whole. A 25-character id becomes its last 6 characters plus
        /// " IAP". The price is narrowed to float only for devtodev; the other loggers get the decimal.
        /// </summary>
        internal void LogIAP(string trans, string purchaseId, decimal price, string currency)
        {
            Analytics.RealPayment(trans, (float)price, (purchaseId.Length > 19 ? purchaseId.Remove(0, 19) : purchaseId)+" IAP", currency);
            // appsFlyer and Facebook receive the untrimmed purchaseId, tagged with type "IAP".
            AnalyticsModuleManager.instance?.appsFlyer.LogIAP(purchaseId, price, currency, "IAP");
            AnalyticsModuleManager.instance?.facebook.LogIAP(purchaseId, price, currency, "IAP");
        }
        /// <summary>
        /// Same trimming as LogIAP with the suffix " Offer"; appsFlyer and Facebook get the full id
        /// and the type "Offer".
        /// </summary>
        internal void LogBuyOffer(string trans, string purchaseId, decimal price, string currency)
        {
            Analytics.RealPayment(trans, (float)price, (purchaseId.Length > 19 ? purchaseId.Remove(0, 19) : purchaseId)+" Offer", currency);
            AnalyticsModuleManager.instance?.appsFlyer.LogIAP(purchaseId, price, currency, "Offer");
            AnalyticsModuleManager.instance?.facebook.LogIAP(purchaseId, price, currency, "Offer");
        }
        /// <summary>
        /// Same pattern again, with " Minibank" as both the devtodev suffix and the type passed on.
        /// </summary>
        internal void LogBuyMinibank(string trans, string purchaseId, decimal price, string currency)
        {
            Analytics.RealPayment(trans, (float)price, (purchaseId.Length > 19 ? purchaseId.Remove(0, 19) : purchaseId)+" Minibank", currency);
            AnalyticsModuleManager.instance?.appsFlyer.LogIAP(purchaseId, price, currency, "Minibank");
            AnalyticsModuleManager.instance?.facebook.LogIAP(purchaseId, price, currency, "Minibank");
        }
        /// <summary>
        /// The shared flag is sent as the string "true", not as a bool.
        /// </summary>
        internal void LogShare()
        {
            CustomEventParams customEventParams = new CustomEventParams();
            customEventParams.AddParam("shared", "true");

            Analytics.CustomEvent("level_progress_shared", customEventParams);
            AnalyticsModuleManager.instance?.facebook.LogShare();
        }
        /// <summary>
        /// Button_ID is the enum member name, for example RateButtonType.cancel sends "cancel".
        /// </summary>
        internal void LogRate(RateButtonType rate)
        {
            CustomEventParams customEventParams = new CustomEventParams();
            customEventParams.AddParam("Button_ID", rate.ToString());

            Analytics.CustomEvent("Rate_screen_viewed", customEventParams);
            AnalyticsModuleManager.instance?.facebook.LogRatedEvent(rate);
        }
        /// <summary>
        /// The character id goes to devtodev as characterID and to Facebook as Character.
        /// </summary>
        internal void LogPurchaseCharacter(string character)
        {
            CustomEventParams customEventParams = new CustomEventParams();
            customEventParams.AddParam("characterID", character);

            Analytics.CustomEvent("menu_character_purchased", customEventParams);
            AnalyticsModuleManager.instance?.facebook.LogPurchaseCharacter(character);
        }
        #endregion
    }
}
