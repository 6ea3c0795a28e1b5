using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The results screen's notice of achievement tiers reached during this match: the count of
/// reached tiers is taken when the level starts and compared at the end.
/// </summary>
public class AchievementList : MonoBehaviour
{
    public GameObject panel;
    public Text countText;
    public bool showingAchievemets;

    int gotAtStart;

    void Start()
    {
        gotAtStart = CountGot();
        panel.SetActive(false);
    }

    public void GetNewAchievements()
    {
        int added = CountGot() - gotAtStart;
        showingAchievemets = added > 0;
        panel.SetActive(showingAchievemets);
        if (showingAchievemets)
        {
            countText.text = "+" + added;
        }
    }

    static int CountGot()
    {
        int got = 0;
        foreach (var ach in GlobalController.instance.achievements.achievements)
        {
            if (ach.t1got) got++;
            if (ach.t2got) got++;
            if (ach.t3got) got++;
        }
        return got;
    }
}
