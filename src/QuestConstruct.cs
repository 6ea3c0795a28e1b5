/*
 * One daily quest panel. UpdateIndex must follow setting currentInfo and precede UpdatePanel and
 * clicks; status stays null while the quest has no entry today. Claim pays once the quest is
 * achieved, and Claim more pays once more, after Claim, from the rewarded-video callback; both set
 * their flag and go through Pay.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One panel of today's quests: what it counts, today's progress, Claim once it is achieved and
/// Claim more, which pays the reward again after a rewarded video.
/// </summary>
public class QuestConstruct : MonoBehaviour
{
    public Text description, progressText;
    public Image fill;
    public Button claimButton, claimMoreButton;
    public int coinsReward, soulsReward;

    internal QuestInfo currentInfo;
    internal CoinsHandler coinsHandler;
    internal SoulsHandler soulsHandler;

    QuestStatus status;

    void Awake()
    {
        claimButton.onClick.AddListener(Claim);
        claimMoreButton.onClick.AddListener(() => AdsModel.Instance.ShowVideoForReward(ClaimMore));
    }

    /// <summary>
    /// Finds today's progress of this panel's quest.
    /// </summary>
    public void UpdateIndex()
    {
        status = DailyQuestData.Instance.statusList.Find(s => s.questIndex == currentInfo.index);
    }

    public void UpdatePanel()
    {
        // The value is appended after a space only when it is not empty.
        description.text = currentInfo.stat + (string.IsNullOrEmpty(currentInfo.value) ? "" : " " + currentInfo.value);
        int progress = status != null ? status.progress : 0;
        progressText.text = progress + "/" + currentInfo.count;
        // Example: progress 3 with count 5 shows "3/5" and fills 0.6.
        fill.fillAmount = (float)progress / currentInfo.count;
        bool achieved = status != null && status.IsAchieved();
        claimButton.interactable = achieved && !status.claimed;
        // Claim more only opens after the first claim.
        claimMoreButton.interactable = achieved && status.claimed && !status.claimedMore;
    }

    void Claim()
    {
        if (status == null || !status.IsAchieved() || status.claimed)
        {
            return;
        }
        status.claimed = true;
        Pay();
        AnalyticsModuleManager.instance?.devToDev.LogDailyQuestTaken();
    }

    void ClaimMore()
    {
        // claimed is set only after an achieved check in Claim, so it implies the quest was
        // achieved.
        if (status == null || !status.claimed || status.claimedMore)
        {
            return;
        }
        status.claimedMore = true;
        Pay();
        AnalyticsModuleManager.instance?.devToDev.IncrementDPDailyQuests();
    }

    void Pay()
    {
        // The new claim flag is saved before the rewards play and the panel redraws.
        DailyQuestData.Instance.SaveToDefaultPath();
        if (coinsReward > 0) coinsHandler.AddCoinsAnimation(coinsReward);
        if (soulsReward > 0) soulsHandler.AddSoulsAnimation(soulsReward);
        UpdatePanel();
    }
}
