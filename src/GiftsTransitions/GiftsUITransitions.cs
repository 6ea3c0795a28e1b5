/*
 * Runs the menu's timed roulette gift: a countdown between spins, a button that opens the wheel,
 * and the menu panels that slide out and back in around it. Spin state lives in a
 * RoulletteTimeAsset that Awake loads from a JSON file and that is written back through
 * SaveAndLoad after each change. SetCurrentTime and isDailyReady use a given time to choose
 * between the pack banner with a countdown and the roulette button. Clicking the button runs
 * ActivateSlidePlane, whose RouletteOn coroutine spins the wheel and then records the spin time,
 * taken from the server at CustomMenu 5 or more and from the device clock below that.
 */
using System.Collections;
using DailyReward;
using Facebook.Unity;
using Ragdoll.Menu;
using Ragdoll.Roulette;
using Server.Time;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace GiftsTransitions
{
    internal class GiftsUITransitions : MonoBehaviour
    {
        /// <summary>
        /// Trigger hashes are computed once per instance; RouletteOn sets Activate and
        /// ActivateSlidePlane(false) sets Deactivate on currentAnimator.
        /// </summary>
        private readonly int hashAct = Animator.StringToHash("Activate");
        private readonly int hashDeact = Animator.StringToHash("Deactivate");

        /// <summary>
        /// Saved spin state; each SaveAndLoad call returns a new instance, so this field is
        /// reassigned after every save or load.
        /// </summary>
        private RoulletteTimeAsset data;

        [SerializeField] internal Menu mainMenu;
        [SerializeField] internal PackTransition packTransition;
        [SerializeField] internal DailyRewardComponent rewardComponent;
        [SerializeField] private Roulette roulette;
        [SerializeField] private Text timer;
        /// <summary>
        /// Interval lengths in minutes. nextID and currentUsedTimeID index this list, and index 0
        /// is read after a reset, so it needs at least one entry.
        /// </summary>
        [SerializeField] private RouletteTimes times;
        [SerializeField] private GameObject slidePlane;
        [SerializeField] private Button rouletteButton;
        [SerializeField] private Image rouletteTimerHolder;
        [SerializeField] internal GameObject ConnectionAnimation;
        [SerializeField] internal GameSettingsMenu gameSettingsMenu;

        private Animator currentAnimator;

        /// <summary>
        /// True from one frame after the wheel opens until RouletteOff starts.
        /// </summary>
        internal bool isRouletteActive;
        private bool isShown;

        private TimeManager timeManager = new TimeManager();

        private RewardReadiness rewardReadiness = new RewardReadiness();
        private RewardTimer rewardTimer = new RewardTimer();

        private void Awake()
        {
            // Removed again in OnDestroy, so purchases reach this component only while it exists.
            Pack.onBuyPack += OnBuyPack;
            // The slide plane's animator takes the Activate and Deactivate triggers.
            currentAnimator = slidePlane.GetComponent<Animator>();
            // Loading here means data is in place before Start runs.
            CreateAsset();
        }

        private void Start()
        {
            StartCoroutine(StartWithDelay());
        }

        private void OnBuyPack()
        {
            // Stops any coroutine this component started, such as StartWithDelay, RouletteOn or
            // RouletteOff, then lets the daily reward component run its delayed start.
            StopAllCoroutines();
            rewardComponent.StartWithDalay();
        }

        private IEnumerator StartWithDelay()
        {
            // From CustomMenu 5 on, with a network, this waits frame by frame until timeManager
            // reports a login; with no network, or below 5, it waits one frame only.
            if (PlayerGlobalSettings.Instance.CustomMenu >= 5)
            {
                if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    yield return new WaitWhile(() => { return !timeManager.IsLoginIn(); });
                }
                else
                {
                    yield return null;
                }
            }
            else
            {
                yield return null;
            }

            if (PlayerGlobalSettings.Instance.CustomMenu == 3)
            {
                FindObjectOfType<CustomMenu.CustomMenuManager>().Turn(true);
            }
        }

        private void OnApplicationFocus(bool focus)
        {
        }

        private void CreateAsset()
        {
            // Any previous instance is replaced; its name is also the file name, with ".json"
            // added, under the roulette save folder.
            data = ScriptableObject.CreateInstance<RoulletteTimeAsset>();
            data.name = "LastRoulleteGiftAsset";
            data.hideFlags = HideFlags.HideAndDontSave;

            // On first run no file exists, so the default instance with all fields at zero is
            // saved first and the load that follows has a file to read.
            if (!System.IO.File.Exists(Paths.RouletteTimeAssetPath() + data.name + ".json"))
            {
                data = SaveAndLoad.SaveGiftScript(data);
            }
            data = SaveAndLoad.LoadGiftScript(data);
        }

        internal void EndCheckingForRoulette()
        {
            HidePack();
            rouletteButton.gameObject.SetActive(false);
            rouletteButton.onClick.RemoveAllListeners();

            // Saves the current state, such as the zeroed values set by ResetTimerAsset.
            data = SaveAndLoad.SaveGiftScript(data);
        }

        private void OnDestroy()
        {
            Pack.onBuyPack -= OnBuyPack;
        }

        private void Update()
        {
        }

        private void Callback()
        {
            // The connection animation is hidden only once a login is present.
            if (timeManager.IsLoginIn())
            {
                isShown = false;
                ConnectionAnimation?.SetActive(false);
            }
        }

        internal void SetCurrentTime(DateTime timeToSet)
        {
            // Example: a 30 minute interval with the last gift 10 minutes before timeToSet is not
            // ready, so the pack shows and the countdown covers the other 20; at 30 minutes or
            // more the button shows.
            if (!isReadyRoulette(timeToSet.Ticks))
            {
                ShowPack();
                StartTimer(timeToSet);
            } else
            {
                ActivateRouletteButton();
            }
        }

        private void TimeRegistration(DateTime timeToReg)
        {
            // nextID stops at the last index. With three intervals it goes 0, 1, 2, 2. A negative
            // value is not advanced and is copied as it is.
            if (data.nextID >= 0 && data.nextID < times.rouletteTimes.Count - 1)
            {
                data.nextID++;
            }

            // The interval now counted is the newly advanced entry, so each spin waits for the
            // next interval in the list.
            data.currentUsedTimeID = data.nextID;

            data.lastGiftTime = (ulong)timeToReg.Ticks;
            // Saved before the countdown starts, so a restart reads the new spin time.
            data = SaveAndLoad.SaveGiftScript(data);

            // Clears coroutines this component started, such as a RouletteOff still waiting,
            // before the new countdown begins.
            StopAllCoroutines();

            StartTimer(timeToReg);
        }

        /// <summary>
        /// Counts down what is left of the current interval; at its end the wheel button shows.
        /// </summary>
        private void StartTimer(DateTime serverTime)
        {
            rewardTimer.StartTimer(this, serverTime.Ticks, data.lastGiftTime, times.rouletteTimes[data.currentUsedTimeID].timeInMinutes,
                RewardTimer.TimeType.InMinutes, timer, ActivateRouletteButton);
            // The wheel's reminder, for the minutes left of the interval (rounded up, so never before the wheel is ready).
            GlobalController.instance.gameSettings.notifications.RouletteReady((int)Math.Ceiling(times.rouletteTimes[data.currentUsedTimeID].timeInMinutes - (serverTime.Ticks - (long)data.lastGiftTime) / (double)TimeSpan.TicksPerMinute));
        }

        /// <summary>
        /// The daily gift is due 24 hours after the last one was taken. Until then the wheel, or its
        /// countdown, is shown for this time.
        /// </summary>
        internal bool isDailyReady(long timeToCheck, Action OnReadyCallback = null)
        {
            // Reads the daily reward component's own last gift time, not this component's data.
            if (rewardReadiness.isReady(timeToCheck, rewardComponent.data.lastGiftTime, 24f, RewardReadiness.TimeType.InHours, OnReadyCallback))
            {
                return true;
            }

            SetCurrentTime(new DateTime(timeToCheck));
            return false;
        }

        internal bool isReadyRoulette(long timeToCheck)
        {
            // Compares against the interval now in use, measured in minutes.
            return rewardReadiness.isReady(timeToCheck, data.lastGiftTime, times.rouletteTimes[data.currentUsedTimeID].timeInMinutes, RewardReadiness.TimeType.InMinutes);
        }

        internal void ResetTimerAsset()
        {
            // Loads the asset if data is still null, which is the case when this runs before
            // Awake.
            if (data == null)
            {
                CreateAsset();
            }

            // The values are zeroed before EndCheckingForRoulette saves. The end result is a
            // hidden button with no listeners and a saved zero state, so the intervals start over.
            data.nextID = 0;
            data.currentUsedTimeID = 0;
            data.lastGiftTime = 0;

            ActivateRouletteButton();
            EndCheckingForRoulette();
        }

        internal void TimeRegistration()
        {
            // At CustomMenu 5 or more the time comes from the server through the callback, and
            // without a network nothing is recorded. Below 5 the device UTC clock is used.
            if (PlayerGlobalSettings.Instance.CustomMenu >= 5)
            {
                if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    Action<DateTime> callback = (time) =>
                    {
                        TimeRegistration(time);
                    };

                    timeManager.ServerTime(callback);
                }
            }
            else
            {
                TimeRegistration(DateTime.UtcNow);
            }
        }

        private void ActivateRouletteButton()
        {
            HidePack();
            rouletteButton.gameObject.SetActive(true);
            // Each call adds one more listener. ActivateSlidePlane and EndCheckingForRoulette
            // remove all of them.
            rouletteButton.onClick.AddListener(delegate
            {

                ActivateSlidePlane(true);
            });
        }

        internal void ActivateSlidePlane(bool isActivate)
        {
            if (isActivate)
            {
                if (PlayerGlobalSettings.Instance.CustomMenu >= 5)
                {
                    // Returns before any state changes, so the button and its listener stay as
                    // they were.
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        gameSettingsMenu.OpenNoInternet();
                        return;
                    }
                }

                roulette.table.AwakeTable(this);

                rouletteButton.gameObject.SetActive(false);
                rouletteButton.onClick.RemoveAllListeners();

                // RouletteOn does its work from the next frame on. The plane is switched off and
                // on around the sound, so its Animator is enabled again before Activate is set.
                StartCoroutine(RouletteOn());
                slidePlane.SetActive(false);
                AudioManager.instance.SlidePlane();
                slidePlane.SetActive(true);
            }
            else if (!isActivate)
            {
                rouletteButton.gameObject.SetActive(false);
                rouletteButton.interactable = true;
                rouletteButton.onClick.RemoveAllListeners();

                slidePlane.SetActive(false);
                AudioManager.instance.SlidePlane();
                slidePlane.SetActive(true);
                currentAnimator.SetTrigger(hashDeact);

                StartCoroutine(RouletteOff());
            }

            // Not reached after the no-internet return above.
            roulette.isBannerActive = isActivate;
        }

        private IEnumerator RouletteOn()
        {
            // Spacing the steps one frame apart makes the panels slide and Activate fire first,
            // then the spin, then the time record.
            yield return null;
            isRouletteActive = true;

            rouletteButton.interactable = false;
            rouletteButton.onClick.RemoveAllListeners();

            // When the store is open, its back button slides in place of Settings; RouletteOff
            // does the reverse.
            if (!mainMenu.IsStoreActive())
            {
                mainMenu.Settings.SlideOut();
            }
            else
            {
                mainMenu.characterStoreBackButton.SlideOut();
            }

            mainMenu.Quests.SlideOut();
            mainMenu.Achievements.SlideOut();

            currentAnimator.SetTrigger(hashAct);

            yield return null;
            roulette.Spine();
            yield return null;

            TimeRegistration();
        }

        private IEnumerator RouletteOff()
        {
            isRouletteActive = false;

            if (!mainMenu.IsStoreActive())
            {
                mainMenu.Settings.SlideIn();
            }
            else
            {
                mainMenu.characterStoreBackButton.SlideIn();
            }

            mainMenu.Quests.SlideIn();
            mainMenu.Achievements.SlideIn();

            // The tutorial step below runs two seconds after the panels begin sliding back.
            yield return new WaitForSeconds(2f);

            // Raising CustomMenu from 4 to 5 and saving makes this branch run only once; from then
            // on spin times come from the server.
            if (PlayerGlobalSettings.Instance.CustomMenu == 4)
            {
                PlayerGlobalSettings.Instance.CustomMenu++;
                PlayerGlobalSettings.Instance.SaveToDefaultPath();

                gameSettingsMenu.SetButtons();

                AnalyticsModuleManager.instance?.devToDev.LogTutorialStep(-2);
                FindObjectOfType<Menu>().EnergyUIHandler();
                FindObjectOfType<EnergyHandler>().PlayEffect();
                packTransition.ShowStarterBanner(true);
                ShowPack();
                packTransition.ShowStarterBanner();
            }
        }

        private void ShowPack()
        {
            // The starter pack comes before the master pack. When either pack shows, the roulette
            // timer holder is hidden; it shows only when neither applies.
            if (packTransition.IsStarter())
            {
                packTransition.ShowStarter();
                rouletteTimerHolder.gameObject.SetActive(false);
                return;
            }

            if (packTransition.IsMaster())
            {
                packTransition.ShowMaster();
                rouletteTimerHolder.gameObject.SetActive(false);
                return;
            }

            rouletteTimerHolder.gameObject.SetActive(true);
        }

        private void HidePack()
        {
            // Whichever pack applies is hidden, and the timer holder is hidden in every branch.
            if (packTransition.IsStarter())
            {
                packTransition.HideStarter();
                rouletteTimerHolder.gameObject.SetActive(false);
                return;
            }

            if (packTransition.IsMaster())
            {
                packTransition.HideMaster();
                rouletteTimerHolder.gameObject.SetActive(false);
                return;
            }

            rouletteTimerHolder.gameObject.SetActive(false);
        }
    }

    internal static class Paths
    {
        /// <summary>
        /// The path ends in a slash, so CreateAsset can append the asset name and ".json".
        /// </summary>
        internal static string RouletteTimeAssetPath() { return Application.persistentDataPath + "/Save/RouletteTimeAsset/"; }
    }

    [System.Serializable]
    internal class RouletteTime
    {
        [SerializeField] internal float timeInMinutes;

        internal RouletteTime(float _timeInMinutes)
        {
            timeInMinutes = _timeInMinutes;
        }
    }

    [System.Serializable]
    internal class RouletteTimes
    {
        [SerializeField] internal System.Collections.Generic.List<RouletteTime> rouletteTimes = new System.Collections.Generic.List<RouletteTime>();
    }

    /// <summary>
    /// nextID is the index of the next interval, currentUsedTimeID is the interval being counted,
    /// and lastGiftTime holds DateTime ticks of the last recorded spin.
    /// </summary>
    internal class RoulletteTimeAsset : ScriptableObject
    {
        [SerializeField] internal int nextID;
        [SerializeField] internal int currentUsedTimeID;
        [SerializeField] internal ulong lastGiftTime;
    }

    internal static class SaveAndLoad
    {
        /// <summary>
        /// Copies the fields into a new instance, saves it under the asset's name and returns what
        /// LoadManager.Save returns; every caller here stores that result in data.
        /// </summary>
        internal static RoulletteTimeAsset SaveGiftScript(RoulletteTimeAsset data)
        {
            string path = Paths.RouletteTimeAssetPath();

            string name = data.name;
            int nextId = data.nextID;
            int currentUsedId = data.currentUsedTimeID;
            ulong lastGiftTime = data.lastGiftTime;
            data = ScriptableObject.CreateInstance<RoulletteTimeAsset>();
            data.name = name;
            data.nextID = nextId;
            data.lastGiftTime = lastGiftTime;
            data.currentUsedTimeID = currentUsedId;

            data = LoadManager.Save(data, name, path);
            data.hideFlags = HideFlags.HideAndDontSave;

            return data;
        }

        internal static RoulletteTimeAsset LoadGiftScript(RoulletteTimeAsset data)
        {
            string path = Paths.RouletteTimeAssetPath();

            string name = data.name;
            // Only the name of the given asset is kept; all other fields come from the file.
            data = ScriptableObject.CreateInstance<RoulletteTimeAsset>();
            data.name = name;

            data = LoadManager.Load<RoulletteTimeAsset>(data, name, path);
            data.hideFlags = HideFlags.HideAndDontSave;

            return data;
        }
    }
}
