/*
 * Drives the menu panels: a settings banner that slides along y, achievement and quest banners
 * that scale from 0 to 1 over a dimming blocker, and a no-internet banner that closes itself after
 * 2 seconds. Start caches scene objects and resting positions and puts every banner in its hidden
 * state. The Open and Close methods then animate between shown and hidden. Opening a banner slides
 * the side buttons off screen, and closing it brings them back. The red indicators track unclaimed
 * achievement tiers and today's unclaimed quests and are rechecked whenever their banner closes.
 * Escape and focus loss are routed to closing panels or to opening settings mid-game, which pauses
 * time when offline.
 */
using Photon.Pun;
using Ragdoll.Menu;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class with set of methods for setting up and conducting menu panels (settings, achievements, quests).
/// </summary>
public class GameSettingsMenu : MonoBehaviour
{
    /// <summary>
    /// Indicator shown while any achievement has a tier reached but not claimed.
    /// </summary>
    public UnityEngine.GameObject redButton;
    /// <summary>
    /// Indicator shown while any of today's quests is achieved but not fully claimed.
    /// </summary>
    public GameObject questRedButton;

    /// <summary>
    /// Dimming layer behind open banners: black at alpha 150/255 while a banner is open,
    /// transparent and inactive otherwise.
    /// </summary>
    public SLayout blocker;
    /// <summary>
    /// The first element's x at Start is the resting x for every element; the first element is also
    /// left alone while the store is active.
    /// </summary>
    public SLayout[] buttonsToHide;
    public float hideAnimTime;
    /// <summary>
    /// Extra distance past a button's own width when hiding it; with startButX 100, width 80 and
    /// offset 20 the button moves to x = 0.
    /// </summary>
    public float widthOffset;

    public SLayout settingsBanner;
    public SLayout achievementsBanner;
    public Button achButton;

    public SLayout questsBaner;
    public Button questButton;

    public SLayout noInternetBanner;
    public SLayout noInternetInner;
    public Button closeNoInternet;

    public float scaleAnimTime;

    public GameObject achievementPanel;
    public RectTransform achPanelsParent;
    public ScrollRect scroll;

    public GameObject questPanel;
    public Transform questPanelParent;

    public GameSettings settings;

    float startButX;
    /// <summary>
    /// Shown y of the settings banner; Start moves it away from this y to hide it, and OpenSettings
    /// animates it back here.
    /// </summary>
    float startSettingsY;

    Menu menu;
    ResultsHandler results;
    UIPooler pool;

    CoinsHandler coins;
    SoulsHandler souls;

    /// <summary>
    /// Rebuilt on every SetAchievements call and used by SortAchievements to move fully claimed
    /// entries to the end; Add throws if the same info appears twice.
    /// </summary>
    Dictionary<AchievementInfo, AchievementConstruct> achDict = new Dictionary<AchievementInfo, AchievementConstruct>();
    List<AchievementConstruct> achList = new List<AchievementConstruct>();

    /// <summary>
    /// Makes the child-count adjustment in SetAchievements run only the first time for this
    /// component.
    /// </summary>
    bool achSet = false;

    void Start()
    {
        menu = FindObjectOfType<Menu>();
        results = FindObjectOfType<ResultsHandler>();
        pool = GetComponent<UIPooler>();
        coins = FindObjectOfType<CoinsHandler>();
        souls = FindObjectOfType<SoulsHandler>();

        // Requires at least one element in buttonsToHide.
        startButX = buttonsToHide[0].position.x;
        startSettingsY = settingsBanner.position.y;

        CheckRedButton();
        CheckRedQuestButton();

        if (blocker != null)
        {
            blocker.gameObject.SetActive(false);
        }

        // Offsets the banner by its own height, its hidden spot, before deactivating it.
        settingsBanner.position += new Vector2(0, settingsBanner.height);
        settingsBanner.gameObject.SetActive(false);

        achievementsBanner.scale = 0f;
        // Unlike the other banners, this one stays active at scale 0; CloseAchievements keeps it
        // active in the same way.
        achievementsBanner.gameObject.SetActive(true);

        questsBaner.scale = 0f;
        questsBaner.gameObject.SetActive(false);

        noInternetBanner.color = new Color(0, 0, 0, 0);
        noInternetBanner.gameObject.SetActive(false);

        SetButtons();
    }

    internal void SetButtons()
    {
        // Only when both progress thresholds are met (tutorials at least 2, menu stage at least
        // 5), the disabled tint becomes white, so the buttons keep their normal look while
        // HideButtons makes them non-interactable. ColorBlock is a struct, so the copy taken from
        // achButton is assigned to questButton as well, and questButton takes on all of
        // achButton's colors.
        if (PlayerGlobalSettings.Instance.TutorialsFinished >= 2 && PlayerGlobalSettings.Instance.CustomMenu >= 5)
        {
            var colors = achButton.colors;
            colors.disabledColor = Color.white;
            achButton.colors = colors;
            questButton.colors = colors;
        }
    }

    void SetAchievements()
    {
        achDict.Clear();
        achList.Clear();
        int number = 0;
        
        if (!achSet)
        {
            // Example: 10 children and 8 achievements deactivates the first 2 children; 6 children
            // and 8 achievements asks the pool for 2 new panels.
            int spawned = achPanelsParent.childCount;
            int needed = GlobalController.instance.achievements.achievements.Count;

            if (spawned < needed)
            {
                for (int i = 0; i < needed - spawned; i++)
                {
                    pool.CreateNewObject(achievementPanel);
                }
            }
            else if (spawned > needed)
            {
                for (int i = 0; i < spawned - needed; i++)
                {
                    achPanelsParent.GetChild(i).gameObject.SetActive(false);
                }
            }
            achSet = true;
        }
        
        number = 0;
        // Pairs each active child, in sibling order, with the next achievement in list order; more
        // active children than achievements would run past the end of the list.
        for (int i = 0; i < achPanelsParent.childCount; i++)
        {
            if (achPanelsParent.GetChild(i) != null && achPanelsParent.GetChild(i).gameObject.activeSelf)
            {
                var achConstruct = achPanelsParent.GetChild(i).GetComponent<AchievementConstruct>();
                achConstruct.currentInfo = GlobalController.instance.achievements.achievements[number];
                achConstruct.soulsHandler = souls;
                achConstruct.coinsHandler = coins;
                achConstruct.UpdatePanel();
                achDict.Add(GlobalController.instance.achievements.achievements[number], achConstruct);
                achList.Add(achConstruct);
                number++;
            }
        }

        SortAchievements();
    }

    void SortAchievements()
    {
        var ach = new List<AchievementConstruct>();
        // Sorts ascending by percent, then moves each one to the front in turn, so the highest
        // percent ends first; percents 10, 50 and 90 end as 90, 50, 10.
        ach = achList.OrderBy(o => o.GetPercent()).ToList();
        for (int i = 0; i < ach.Count; i++)
        {
            ach[i].GetComponent<RectTransform>().SetAsFirstSibling();
        }
        foreach (var pair in achDict)
        {
            // Fully claimed means tier 3 claimed for tiered achievements or tier 1 claimed for
            // untiered ones; these are moved to the end in dictionary enumeration order.
            if ((pair.Key.t3claimed && pair.Key.hasTiers) || (pair.Key.t1claimed && !pair.Key.hasTiers))
            {
                pair.Value.GetComponent<RectTransform>().SetAsLastSibling();
            }
        }
    }

    public void CheckRedButton()
    {
        // Hidden first, then shown on the first achievement with any tier reached but unclaimed;
        // an empty list leaves it hidden.
        redButton.SetActive(false);
        if (GlobalController.instance.achievements.achievements.Count > 0)
        {
            foreach (var ach in GlobalController.instance.achievements.achievements)
            {
                if ((ach.t1got && !ach.t1claimed) 
                    || (ach.t2got && !ach.t2claimed)
                    || (ach.t3got && !ach.t3claimed))
                {
                    redButton.SetActive(true);
                    return;
                }
            }
        }
    }

    public void CheckRedQuestButton()
    {
        questRedButton.SetActive(false);
        foreach (var status in DailyQuestData.Instance.statusList)
        {
            // Only quests on today's list count; an achieved quest lights the indicator if either
            // of its two claims is still open.
            if (DailyQuestData.Instance.todaysQuests.Contains(status.questIndex))
            {
                if (status.IsAchieved())
                {
                    if (!status.claimed || !status.claimedMore)
                    {
                        if (questRedButton != null)
                        {
                            questRedButton.SetActive(true);
                            return;
                        }
                    }
                }
            }
        }
    }

    void SetQuests()
    {
        foreach (var construct in questPanelParent.GetComponentsInChildren<QuestConstruct>())
        {
            // Destroy is deferred to the end of the frame, so the old panels still exist while the
            // new ones are instantiated below.
            Destroy(construct.gameObject);
        }

        for (int i = 0; i < GlobalController.instance.dailyQuest.questList.Count; i++)
        {
            // One panel per quest on today's list, created in questList order.
            if (DailyQuestData.Instance.todaysQuests.Contains(GlobalController.instance.dailyQuest.questList[i].index))
            {
                var construct = Instantiate(questPanel, questPanelParent).GetComponent<QuestConstruct>();
                construct.coinsHandler = coins;
                construct.soulsHandler = souls;
                construct.currentInfo = GlobalController.instance.dailyQuest.questList[i];
                construct.UpdateIndex();
                construct.UpdatePanel();
            }
        }
    }

    public void HideButtons()
    {
        // Interaction is cut before the slide-out so the buttons can't be pressed mid-animation.
        questButton.interactable = false;
        achButton.interactable = false;
        foreach (var sl in buttonsToHide)
        {
            // While the store is active, the first button keeps its place and every other button
            // slides out.
            if(sl == buttonsToHide[0] && menu != null && menu.IsStoreActive())
            {
                continue;
            }

            if (sl.isAnimating)
            {
                sl.CancelAnimations();
            }
            sl.Animate(hideAnimTime, () =>
            {
                // The target x is derived from the shared resting x, not from each button's own
                // position, so all buttons leave to the same reference edge.
                sl.position = new Vector2(startButX - sl.width - widthOffset, sl.position.y);
            });
        }
        questButton.gameObject.SetActive(false);
        achButton.gameObject.SetActive(false);
    }

    public void ShowButtons()
    {
        foreach (var sl in buttonsToHide)
        {
            if(sl == buttonsToHide[0] && menu != null && menu.IsStoreActive())
            {
                continue;
            }

            if (sl.isAnimating)
            {
                sl.CancelAnimations();
            }

            // The loop stops at the first button already at the resting x, so the buttons after it
            // are not animated in this call.
            if (sl.position == new Vector2(startButX, sl.position.y))
            {
                break;
            }

            sl.Animate(hideAnimTime, () =>
            {
                sl.position = new Vector2(startButX, sl.position.y);
            }, () =>
            {
                // On completion the quest and achievement buttons are enabled and shown again
                // after the others slide back in.
                questButton.interactable = true;
                achButton.interactable = true;
                questButton.gameObject.SetActive(true);
                achButton.gameObject.SetActive(true);
            });
        }
        // The buttons become visible at once, but they regain interactability only in the
        // completion callback above.
        questButton.gameObject.SetActive(true);
        achButton.gameObject.SetActive(true);
    }

    public void OpenSettings()
    {
        AudioManager.instance.Click();
        // The banner is activated before animating, because an inactive object's animation would
        // not be seen.
        settingsBanner.gameObject.SetActive(true);
        if (settingsBanner.isAnimating)
        {
            settingsBanner.CancelAnimations();
        }
        settingsBanner.Animate(scaleAnimTime, () => 
        {
            settingsBanner.position = new Vector2(settingsBanner.position.x, startSettingsY);
        },
        () => 
        {
           settings.EnableInputAnim(true);
        });
        // The menu is drawn right away rather than after the slide finishes, so the content is
        // ready as the banner moves in.
        settings.DrawMenu();
        
        SDKManager.Instance.AdShowRequest_Unity(ADSort.IMAGE, 1, "");
    }

    public void OpenSettingsFromGame()
    {
        if (!PhotonNetwork.IsConnected)
        {
            // Only offline play is paused; with a Photon connection the game keeps running behind
            // the settings.
            Time.timeScale = 0f;
        }
        OpenSettings();
    }

    public void CloseSettings()
    {
        // Does nothing when the banner is already inactive, so repeated Escape presses are
        // harmless.
        if (settingsBanner.gameObject.activeSelf)
        {
            AudioManager.instance.BackButton();
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Menu")
            {
                var action = new System.Action(() =>
                {
                    _CloseSettings();
                });
                // In the Menu scene the close is handed to ShowUnityFleeVideo as a callback. With
                // no AdsModel.Instance, the ?. skips the call, and this method does not close the
                // banner itself.
                AdsModel.Instance?.ShowUnityFleeVideo(action);
            }
            else
            {
                _CloseSettings();
            }
        }
    }

    private void _CloseSettings()
    {
        if (settingsBanner.isAnimating)
        {
            settingsBanner.CancelAnimations();
        }
        // Input animation is switched off before the slide-out, and the banner is deactivated only
        // when the animation completes.
        settings.EnableInputAnim(false);
        settingsBanner.Animate(scaleAnimTime, () => 
        {
            settingsBanner.position = new Vector2(settingsBanner.position.x, startSettingsY + settingsBanner.width);
        },
        () =>
        {
            settingsBanner.gameObject.SetActive(false);
        });
    }

    public void OpenQuests()
    {
        // Quests open only from tutorials 2 and menu stage 4 onward; below that, the call does
        // nothing.
        if (PlayerGlobalSettings.Instance.TutorialsFinished >= 2 && PlayerGlobalSettings.Instance.CustomMenu >= 4)
        {
            // An empty quest list shows the no-internet banner instead of an empty panel.
            if (GlobalController.instance.dailyQuest.questList.Count > 0)
            {
                OpenBanner(questsBaner);
                SetQuests();
            }
            else
            {
                OpenNoInternet();
            }
        }
    }

    public void CloseQuests()
    {
        CloseBanner(questsBaner);
        CheckRedQuestButton();
    }

    public void OpenAchievements()
    {
        if (GlobalController.instance.achievements.achievements.Count > 0)
        {
            // Runs before the banner opens; an empty achievement list goes to the no-internet
            // banner instead.
            PlayFabStats.instance.SetUserAchievementData();
            OpenBanner(achievementsBanner);
            SetAchievements();
        }
        else
        {
            OpenNoInternet();
        }
    }

    public void CloseAchievements()
    {
        // Passing false keeps the banner active at scale 0, its resting hidden state from Start.
        CloseBanner(achievementsBanner, false);
        CheckRedButton();
    }

    public void ClosePanels()
    {
        if (settingsBanner.gameObject.activeInHierarchy)
        {
            // With the info overlay open, only the overlay closes; restoring time and closing
            // settings need a second call.
            if (settings.infoBG.gameObject.activeSelf)
            {
                settings.CloseInfo();
            }
            else
            {
                if (Time.timeScale != 1f)
                {
                    Time.timeScale = 1f;
                }
                CloseSettings();
            }
        }
        // These checks are independent of the settings branch, so one call can close several open
        // panels.
        if (achievementsBanner.gameObject.activeInHierarchy)
        {
            CloseAchievements();
        }
        if (questsBaner.gameObject.activeInHierarchy)
        {
            CloseQuests();
        }
    }

    public void OpenNoInternet()
    {
        AudioManager.instance.Click();
        closeNoInternet.interactable = true;
        // The background starts as fully transparent white and animates to black at alpha 150/255,
        // while the inner panel scales from 0 to 1.
        noInternetBanner.color = new Color(1f, 1f, 1f, 0f);
        noInternetInner.scale = 0f;
        noInternetBanner.gameObject.SetActive(true);
        if (noInternetBanner.isAnimating)
        {
            noInternetBanner.CancelAnimations();
        }

        noInternetBanner.Animate(scaleAnimTime,
        () =>
        {
            noInternetBanner.color = new Color(0f, 0f, 0, 150f / 255);
        });

        if (noInternetInner.isAnimating)
        {
            noInternetInner.CancelAnimations();
        }

        noInternetInner.Animate(scaleAnimTime,
        () =>
        {
            noInternetInner.scale = 1f;
        });

        // Invoke runs on scaled time, so while Time.timeScale is 0 the automatic close waits until
        // time resumes.
        Invoke("CloseNoInternet", 2f);
    }

    public void CloseNoInternet()
    {
        // Cancelling the pending Invoke stops a manual close from being followed by a second
        // automatic one.
        CancelInvoke("CloseNoInternet");
        AudioManager.instance.BackButton();
        // The close button is disabled during the fade so it can't restart the close; the banner
        // is deactivated when the inner panel's shrink completes.
        closeNoInternet.interactable = false;
        if (noInternetBanner.isAnimating)
        {
            noInternetBanner.CancelAnimations();
        }

        noInternetBanner.Animate(scaleAnimTime,
        () =>
        {
            noInternetBanner.color = new Color(0f, 0f, 0, 0f);
        });

        if (noInternetInner.isAnimating)
        {
            noInternetInner.CancelAnimations();
        }

        noInternetInner.Animate(scaleAnimTime,
        () =>
        {
            noInternetInner.scale = 0f;
        }, () =>
        {
            noInternetBanner.gameObject.SetActive(false);
        });
    }

    void CloseBanner(SLayout banner, bool disableBanner = true)
    {
        // A banner at scale 0 counts as closed, so the call does nothing.
        if (banner.scale != 0)
        {
            AudioManager.instance.BackButton();
            ShowButtons();
            if (banner.isAnimating)
            {
                banner.CancelAnimations();
            }
            if (blocker.isAnimating)
            {
                blocker.CancelAnimations();
            }
            blocker.Animate(scaleAnimTime, () =>
            {
                blocker.color = new Color(0, 0, 0, 0);
            });

            // Scrolling resets to the top and is locked because the achievements banner stays
            // active while hidden.
            if (achievementsBanner == banner)
            {
                scroll.content.anchoredPosition = Vector2.zero;
                scroll.vertical = false;
            }

            banner.Animate(scaleAnimTime, () =>
            {
                banner.scale = 0f;
            },
            () =>
            {
                if (disableBanner)
                {
                    banner.gameObject.SetActive(false);
                }
                // The blocker is deactivated in the banner's completion callback, once both fades
                // are done.
                blocker.gameObject.SetActive(false);
            });
        }
    }

    void OpenBanner(SLayout banner)
    {
        AudioManager.instance.Click();
        HideButtons();
        // The blocker must be active before its fade-in, and its colour animation runs alongside
        // the banner's scale animation.
        blocker.gameObject.SetActive(true);
        if (blocker.isAnimating)
        {
            blocker.CancelAnimations();
        }

        blocker.Animate(scaleAnimTime, () =>
        {
            blocker.color = new Color(0, 0, 0, 150f / 255);
        });

        if (!banner.gameObject.activeSelf)
        {
            banner.gameObject.SetActive(true);
        }

        if (banner.isAnimating)
        {
            banner.CancelAnimations();
        }

        if (achievementsBanner == banner)
        {
            // Scrolling is stopped and reset both before and after the scale-up, so any movement
            // during the animation is cleared once the banner is fully open.
            scroll.StopMovement();
            scroll.content.anchoredPosition = Vector2.zero;
            scroll.vertical = true;
            banner.Animate(scaleAnimTime, () =>
            {
                banner.scale = 1f;
            },
            () =>
            {
                scroll.StopMovement();
                scroll.content.anchoredPosition = Vector2.zero;
                scroll.vertical = true;
            });
        }
        else
        {
            banner.Animate(scaleAnimTime, () =>
            {
                banner.scale = 1f;
            });
        }
    }

    private void OnApplicationFocus(bool focusStatus)
    {
        // Settings open on focus loss only when offline, outside the Menu and Tutorial scenes, and
        // during an unfinished game.
        if (!focusStatus)
        {
            if (!PhotonNetwork.IsConnected)
            {
                if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Menu")
                {
                    if (!UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.StartsWith("Tutorial"))
                    {
                        if (results != null && results.gameOver == false)
                        {
                            OpenSettingsFromGame();
                        }
                    }
                }
            }
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // With settings open, Escape backs out one level: info overlay first, then the
            // settings banner, restoring normal time.
            if (settingsBanner.gameObject.activeInHierarchy)
            {
                if (settings.infoBG.gameObject.activeSelf)
                {
                    settings.CloseInfo();
                }
                else
                {
                    if (Time.timeScale != 1f)
                    {
                        Time.timeScale = 1f;
                    }
                    CloseSettings();
                }
            }
            else
            {
                // Without a results handler, or after game over, Escape closes panels; during a
                // game outside tutorials it opens settings instead.
                if (results == null || (results != null && results.gameOver))
                {
                    ClosePanels();
                }
                else
                {
                    if (!UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.StartsWith("Tutorial"))
                    {
                        OpenSettingsFromGame();
                    }
                }
            }
        }
    }
}
