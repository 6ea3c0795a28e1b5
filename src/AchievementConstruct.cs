/*
 * Draws one achievement from currentInfo's per-tier got and claimed flags and pays its rewards.
 * Claim x2 runs Claim(2) only inside the rewarded-video callback. Each claim marks the lowest
 * waiting tier, pays that tier's coins and souls times the multiplier, stores the achievement data
 * and redraws. currentInfo and both handlers have to be set before UpdatePanel or a click.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One panel of the achievements list: a star per tier (one when the achievement has no tiers),
/// the share of tiers reached, and Claim for the lowest reached tier not yet claimed. Claim x2
/// pays double after a rewarded video.
/// </summary>
public class AchievementConstruct : MonoBehaviour
{
    public Image[] stars;
    public Sprite starGot, starEmpty;
    public Image fill;
    public Button claimButton, claimX2Button;
    [Header("Reward per tier")]
    public int[] coins = new int[3];
    public int[] souls = new int[3];

    internal AchievementInfo currentInfo;
    internal CoinsHandler coinsHandler;
    internal SoulsHandler soulsHandler;

    void Awake()
    {
        claimButton.onClick.AddListener(() => Claim(1));
        claimX2Button.onClick.AddListener(() => AdsModel.Instance.ShowVideoForReward(() =>
        {
            AnalyticsModuleManager.instance?.devToDev.IncrementDPAchievements();
            Claim(2);
        }));
    }

    int Tiers()
    {
        return currentInfo.hasTiers ? 3 : 1;
    }

    bool Got(int tier)
    {
        // Tier 0, 1 and 2 map to the t1, t2 and t3 flags; any other index reads t3.
        return tier == 0 ? currentInfo.t1got : tier == 1 ? currentInfo.t2got : currentInfo.t3got;
    }

    bool Claimed(int tier)
    {
        return tier == 0 ? currentInfo.t1claimed : tier == 1 ? currentInfo.t2claimed : currentInfo.t3claimed;
    }

    int TierToClaim()
    {
        // Example: t1 and t2 got, t1 claimed: tier 0 is skipped and 1 is returned; -1 means
        // nothing is waiting.
        for (int i = 0; i < Tiers(); i++)
        {
            if (Got(i) && !Claimed(i))
            {
                return i;
            }
        }
        return -1;
    }

    public float GetPercent()
    {
        int got = 0;
        for (int i = 0; i < Tiers(); i++)
        {
            if (Got(i)) got++;
        }
        // With tiers, two of three got gives 0.667; without tiers the result is 0 or 1.
        return (float)got / Tiers();
    }

    public void UpdatePanel()
    {
        for (int i = 0; i < stars.Length; i++)
        {
            // Stars past the tier count are hidden, so a one-tier achievement shows a single star.
            stars[i].gameObject.SetActive(i < Tiers());
            stars[i].sprite = i < Tiers() && Got(i) ? starGot : starEmpty;
        }
        fill.fillAmount = GetPercent();
        bool canClaim = TierToClaim() >= 0;
        claimButton.interactable = canClaim;
        claimX2Button.interactable = canClaim;
    }

    void Claim(int times)
    {
        int tier = TierToClaim();
        if (tier < 0)
        {
            return;
        }
        if (tier == 0) currentInfo.t1claimed = true;
        else if (tier == 1) currentInfo.t2claimed = true;
        else currentInfo.t3claimed = true;

        // The multiplier is applied here; a tier reward of 0 or less skips its animation.
        if (coins[tier] > 0) coinsHandler.AddCoinsAnimation(coins[tier] * times);
        if (souls[tier] > 0) soulsHandler.AddSoulsAnimation(souls[tier] * times);
        // The log gets the achievement's position in the global list and a 1-based tier.
        AnalyticsModuleManager.instance?.devToDev.LogGetAchievement(GlobalController.instance.achievements.achievements.IndexOf(currentInfo), tier + 1);
        // The claimed tiers are kept with the player's achievement data.
        PlayFabStats.instance?.SetUserAchievementData();
        UpdatePanel();
    }
}
