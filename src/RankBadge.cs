using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The rank on the results screen. A PvP result adds or takes a rank star; the star animation
/// plays once the results hero is shown (playStarAnim).
/// </summary>
public class RankBadge : MonoBehaviour
{
    public Text rankText;
    public Text starsText;
    public Animator anim;
    public bool playStarAnim;

    int starChange;

    public void AddRank(bool win)
    {
        starChange = win ? 1 : -1;
        PlayFabStats.instance.AddRank(starChange);
        ShowRank();
    }

    public void ShowRank()
    {
        rankText.text = PlayFabStats.instance.dataAsset.GetRank().ToString();
        starsText.text = PlayFabStats.instance.dataAsset.rankStars.ToString();
    }

    void Update()
    {
        if (playStarAnim)
        {
            playStarAnim = false;
            if (starChange != 0)
            {
                anim.SetTrigger(starChange > 0 ? "addStar" : "removeStar");
            }
        }
    }
}
