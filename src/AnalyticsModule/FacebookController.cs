/*
 * Wraps the Facebook SDK for the analytics module: Awake initializes or activates it. Each logging
 * method builds a new parameter dictionary and sends one app event, or one purchase in LogIAP.
 * DevToDevController calls most of these right after its own devtodev call. Methods with no amount
 * pass null as valueToSum, so only the parameters carry data.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

namespace AnalyticsModule
{
/// <summary>
/// Sends Facebook app events for the calls made by DevToDevController. Where both exist, the
/// keys match the devtodev ones.
/// </summary>
public class FacebookController : MonoBehaviour
{
    public SocialShare share;

    /// <summary>
    /// Sent by name in LogDoublePoints, so Battle is logged as Type "Battle"; renaming a member
    /// changes the logged value.
    /// </summary>
    public enum DoublePointsType
    {
        DailyQuests,
        Achievements,
        Battle,
        Roulette
    }

    /// <summary>
    /// FB.Init takes ActivateApp as its completion callback, so activation runs only after
    /// initialization finishes. If the SDK is already initialized, activation happens at once.
    /// </summary>
    private void Awake()
    {
        if (!FB.IsInitialized)
            FB.Init(FB.ActivateApp);
        else
            FB.ActivateApp();
    }

    public void LogAchivedLevel(string level)
    {
        var param = new Dictionary<string, object>();
        param["fb_level"] = level;
        FB.LogAppEvent("fb_mobile_level_achieved", null, param);
    }
    public void LogCustomEvent(int value, string name)
    {
        var param = new Dictionary<string, object>();
        param["value"] = value;
        param["name"] = name;
        FB.LogAppEvent("CustomEvent", null, param);
    }
    public void LogPurchaseCharacter(string character)
    {
        var param = new Dictionary<string, object>();
        param["Character"] = character;
        FB.LogAppEvent("PurchaseCharacter", null, param);
    }

    /// <summary>
    /// Uses FB.LogPurchase, so the decimal price and currency become the purchase amount; type and
    /// purchaseID are sent as extra parameters.
    /// </summary>
    internal void LogIAP(string purchaseId, decimal price, string currency, string type)
    {
        var param = new Dictionary<string, object>();
        param.Add("type", type);
        param.Add("purchaseID", purchaseId);
        FB.LogPurchase(price, currency, param);
    }

    /// <summary>
    /// fb_success is always 1, so every step is logged as completed, with the step number as
    /// fb_content_id.
    /// </summary>
    internal void LogCompletedTutorialEvent(int step)
    {
        Debug.Log("Facebook INDEX is " + step);
        var param = new Dictionary<string, object>();
        param["fb_content_id"] = step;
        param["fb_success"] = 1;
        FB.LogAppEvent("fb_mobile_tutorial_completion", null, param);
    }

    /// <summary>
    /// totalValue is passed as valueToSum, so an amount such as 50 coins is summed by Facebook
    /// rather than sent as a parameter.
    /// </summary>
    public void LogSpentCreditsEvent(string type, int totalValue)
    {
        var param = new Dictionary<string, object>();
        param["fb_content_type"] = type;
        FB.LogAppEvent("fb_mobile_spent_credits", totalValue, param);
    }
    public void LogUnlockedAchievementEvent(int id, int tier)
    {
        var param = new Dictionary<string, object>();
        param["fb_description"] = id;
        param["fb_level"] = tier;
        FB.LogAppEvent("fb_mobile_achievement_unlocked", null, param);
    }
    /// <summary>
    /// fb_max_rating_value receives the pressed button's name, for example "yes", not a number.
    /// </summary>
    public void LogRatedEvent(DevToDevController.RateButtonType rate)
    {
        var param = new Dictionary<string, object>();
        param["fb_max_rating_value"] = rate.ToString();
        FB.LogAppEvent("fb_mobile_rate", null, param);
    }

    internal void LogShare()
    {
        var param = new Dictionary<string, object>();
        param["Shared"] = "true";
        FB.LogAppEvent("Share", null, param);
    }
    internal void LogEnterShop()
    {
        var param = new Dictionary<string, object>();
        FB.LogAppEvent("EnterShop", null, param);
    }
    internal void LogDailyQuestTaken()
    {
        var param = new Dictionary<string, object>();
        FB.LogAppEvent("DailyQuestTaken", null, param);
    }
    /// <summary>
    /// Mode and Level_ID use the same keys as devtodev's Drop event.
    /// </summary>
    internal void LogDrop(string type, int level)
    {
        var param = new Dictionary<string, object>();
        param["Mode"] = type;
        param["Level_ID"] = level;
        FB.LogAppEvent("Drop", null, param);
    }
    internal void LogUpgrade(string upgradeName, int coinsLeft, int soulsLeft, int currentTier)
    {
        var param = new Dictionary<string, object>();
        param["ItemID"] = upgradeName;
        param["coin_left"] = coinsLeft;
        param["souls_left"] = soulsLeft;
        param["tier after buy"] = currentTier;
        FB.LogAppEvent("Upgrade", null, param);
    }
    internal void LogDailyReward()
    {
        var param = new Dictionary<string, object>();
        FB.LogAppEvent("DailyReward", null, param);
    }
    internal void LogDoublePoints(DoublePointsType type)
    {
        var param = new Dictionary<string, object>();
        param["Type"] = type.ToString();
        FB.LogAppEvent("DoublePoints", null, param);
    }
    /// <summary>
    /// isLose true logs Result "Lose" and false logs "Win"; LogPvE follows the same rule.
    /// </summary>
    internal void LogPvP(bool isLose)
    {
        var param = new Dictionary<string, object>();

        if (isLose)
            param["Result"] = "Lose";
        else
            param["Result"] = "Win";
        FB.LogAppEvent("PvP", null, param);
    }
    internal void LogPvE(bool isLose)
    {
        var param = new Dictionary<string, object>();

        if (isLose)
            param["Result"] = "Lose";
        else
            param["Result"] = "Win";
        FB.LogAppEvent("PvE", null, param);
    }
}
}
