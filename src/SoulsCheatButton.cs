/*
 * A cheat panel for testing. Start hides the panel and the button that opens it, then waits until
 * StaticSettings.UseCheatForTest becomes true before it shows the button. The soul cheat uses a
 * SoulsHandler in the scene when one exists, so the label animates. Without a handler it writes
 * the value to the player settings and saves them, and with neither it logs an error. The rank
 * buttons change the rank by one through PlayFabStats and then refresh both labels.
 */
using System.Collections;
using Ragdoll.Settings;
using UnityEngine;
using UnityEngine.UI;

internal class SoulsCheatButton : MonoBehaviour
{
    [SerializeField]
    private GameObject cheatMenu;

    [SerializeField]
    private Button button;

    [SerializeField]
    private Text rankText;

    [SerializeField]
    private Text realRankText;

    public void GetTwoHandredSouls()
    {
        SoulsHandler soulsHandler = FindObjectOfType<SoulsHandler>();

        if (soulsHandler != null)
        {
            // The handler saves the new total and, with its default setAnalytic, reports it to
            // analytics as well.
            soulsHandler.AddSoulsAnimation(200);
        }
        else if (PlayerGlobalSettings.Instance != null)
        {
            // With no handler in the scene there is no label to update, so the value is added and
            // saved here, and no analytics call is made.
            PlayerGlobalSettings.Instance.Souls += 200;
            PlayerGlobalSettings.Instance.SaveToDefaultPath();
        }
        else
        {
            MonoDebug.LogError("No any souls handlers at current scenes. Contact developer for further information.");
        }
    }

    public void OpenCheatMenu()
    {
        cheatMenu.SetActive(true);
        this.UpdateRankText();
    }

    public void CloseCheatMenu()
    {
        cheatMenu.SetActive(false);
    }

    public void AddRank()
    {
        PlayFabStats.instance?.AddRank(1);
        this.UpdateRankText();
    }

    public void DescreaseRank()
    {
        PlayFabStats.instance?.AddRank(-1);
        this.UpdateRankText();
    }

    private void UpdateRankText()
    {
        // Needs PlayFabStats.instance to be set, because it is read here without a null check.
        rankText.text = "stars " + PlayFabStats.instance.dataAsset.rankStars;
        realRankText.text = "rank " + PlayFabStats.instance.dataAsset.GetRank();
    }

    private IEnumerator Start()
    {
        cheatMenu.SetActive(false);
        if (button != null)
        {
            button.gameObject.SetActive(false);
        }

        // WaitWhile checks the flag every frame, so the button appears on the first frame the flag
        // is true. If the flag never turns true, the coroutine never resumes.
        yield return new WaitWhile(() => !StaticSettings.UseCheatForTest);

        if (button != null)
        {
            button.gameObject.SetActive(StaticSettings.UseCheatForTest);
        }
    }
}
