/*
 * Runs the end of a round and of a match. It listens on Messenger for win, lose, slide and spawn
 * messages, slows time, and then switches to the game-over camera and slide panel. Round wins are
 * counted in PlayerGlobalSettings.Instance.matchData, either locally or through a Photon RPC that
 * reaches every client. CheckWinCount then decides whether the next slide reloads the round or
 * shows the final results. On the results screen, ads are shown, statistics are recorded, and a
 * chest banner opens whose claim buttons pay out single or doubled coins. Next and Photon event
 * code 0 agree on the next PvP level, while Update runs the round timer that triggers sudden
 * death.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Anima2D;
using Custom;
using Cinemachine;
using VoxelBusters.NativePlugins;
using Utility;
using NewSceneManager = Project.SceneManager.SceneManager;
using Photon.Pun;
using Photon.Realtime;
using ExitGames.Client.Photon;
using Ragdoll.Offers;
using Ragdoll.Roulette;
using Ragdoll.Settings;
using Ragdoll.Targets;
using Ragdoll.Upgrades;
using Server.Time;
using Managers;
using PlayFab;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Permission = UnityEngine.Android.Permission;

/// <summary>
/// Implements IOnEventCallback so that OnEvent receives raised Photon events once OnEnable has
/// registered it with PhotonNetwork.AddCallbackTarget.
/// </summary>
public class ResultsHandler : BaseViewPresenter, IOnEventCallback
{
    /// <summary>
    /// Starts with an empty delegate, so ExitGame can call Invoke without a null check even when
    /// nobody has subscribed.
    /// </summary>
    public event Action HomePressed = delegate { };
    
    public Animator endAnim;
    public FaderToLevel fader;
    public Image screenshotThumb;
    public Camera gameCam;
    public Canvas settingsCanvas;
    public GameObject[] suddenDeath;
    public PostProcessLayer ppLayer;
    public PostProcessVolume ppVolume;
    /// <summary>
    /// ppEnableTime is the number of seconds EnablePP takes to ramp the volume weight from 0 to 1.
    /// timeScaleTime is the number of scaled seconds ChangeTimeScale takes to lerp Time.timeScale
    /// from 1 down to endTimeScale.
    /// </summary>
    public float ppEnableTime, timeScaleTime, endTimeScale;
    public AchievementList achievements;
    public CoinsHandler coinsHandle;
    public HealthDamageManager hdm;
    public EnergyHandler timeChecker;
    public RankBadge rankBadge;
    public UISetup winUI;
    public UISetup loseUI;
    public Image[] UIBG;
    public Image UIheader;
    public Image UIplatform;
    public Transform auraPos;
    public GameObject gameSettings;
    public GameSettingsMenu settingsScript;
    
    [Header("Char Setup")] public Transform charPosition;
    /// <summary>
    /// Added to charPosition.y when SetCharacterGO places the end-screen character.
    /// </summary>
    public float yOffset;
    /// <summary>
    /// SetCharacter picks the entry whose GameObject name equals the current player type's
    /// ToString().
    /// </summary>
    public GameObject[] characters;
    public RuntimeAnimatorController girlAnimCon;
    public RuntimeAnimatorController manAnimCon;

    [Header("UI setup")] public GameObject sideButtons;
    public Canvas inputCanvas;
    public  Canvas HUDCanvas;
    public  Canvas emotesCanvas;
    public  GameObject slidePanel;
    public Text pointsNum;
    public Text underCoinsPoints;
    public Camera endGameCamera;
    public CinemachineVirtualCamera deathCam;
    public Canvas gameOverCanvas;
    public GameObject chest, coins;
    public Text rightPanelСoinsText,mpStatusText;
    public Button mainBut, nextButton;

    [Header("Chest Banner")]
    public GameObject chestBanChest;
    public SLayout chestBanner;
    public GameObject buttons;
    public Button chestOpenButton, claimButton, claim2Button;
    public ParticleSystem addCoins;
    public GameObject Packs;
    PackTransition transition;

    /// <summary>
    /// Holds the actor numbers that have raised event 0. The PvP level loads once this list holds
    /// two actors and nextLevel is known.
    /// </summary>
    List<int> readyRestart = new List<int>();
    /// <summary>
    /// A value of -1 means the master client's chosen scene index has not arrived yet. OnEvent only
    /// overwrites it with non-negative values.
    /// </summary>
    int nextLevel = -1;
    /// <summary>
    /// AddWinCount appends to this list on every call. Online, CheckWinCount waits until it has two
    /// entries, one from each player's RPC.
    /// </summary>
    List<int> updatedList = new List<int>();
    /// <summary>
    /// Cached by SetResultsNumbers so the claim methods pay out the same round total that was
    /// displayed.
    /// </summary>
    int currentPoints;
    [SerializeField] private bool useTimer = true;
    [SerializeField] private Text timerText;
    /// <summary>
    /// Set by the first win or lose message outside tutorials. It blocks a second tally, stops the
    /// round timer and freezes the death camera target.
    /// </summary>
    internal bool gameOver;
    private Animator anim;
    /// <summary>
    /// Only YouLoseReal sets this flag. It selects the lose audio, screenshot, character trigger,
    /// energy cost and statistics.
    /// </summary>
    private bool lose;
    private SLayout[] buttonsS;
    private SLayout[] chestBannerS;
    private MultiplayerManager mm;
    private bool startTimer;
    /// <summary>
    /// Seconds elapsed in the round. It grows only between the "startSpawn" message and game over.
    /// </summary>
    private float time;
    /// <summary>
    /// Ensures sudden death is triggered only once per round.
    /// </summary>
    private bool sudDeath;
    /// <summary>
    /// Set when CheckWinCount finds a match winner. It makes OnSlideMiddle show the full results
    /// instead of reloading for another round.
    /// </summary>
    private bool isLastRound;
    /// <summary>
    /// The pooled sudden-death object, hidden again when the results screen appears.
    /// </summary>
    private GameObject death;
    bool otherLeft;
    /// <summary>
    /// shockwaveStopped makes OnShockwaveStop run once. afterChest is set when the chest banner
    /// finishes fading and enables the Escape exit in Update.
    /// </summary>
    bool shockwaveStopped;
    bool afterChest;
    [SerializeField] private UpgradesMenu upgrades;
    [SerializeField] private GameSettingsMenu gameSettingsMenu;
    CustomOffer offer;

    bool timeScaleChanging;
    /// <summary>
    /// Raised from Start only when offline, telling listeners whether matchData already holds key
    /// 2.
    /// </summary>
    internal static OnLastRound onLastRoundEvent;
    /// <summary>
    /// True from the moment the win video is requested until AfterAds runs as its completion
    /// callback.
    /// </summary>
    internal bool showingAds;
    
    /// <summary>
    /// Builds the pack transition on the game-over canvas, caches layouts, and resets the
    /// end-of-round UI. Offline, it also reports the last-round state through onLastRoundEvent.
    /// </summary>
    private void Start()
    {
        if (Packs != null)
        {
            // The Packs prefab is placed at the game-over canvas pose with no parent. Its canvas
            // is given the same world camera so it renders in the same view.
            transition = Instantiate(Packs, gameOverCanvas.transform.position, gameOverCanvas.transform.rotation, null).GetComponent<PackTransition>();
            transition.GetComponent<Canvas>().worldCamera= gameOverCanvas.worldCamera;
        }
        offer = FindObjectOfType<CustomOffer>();
        settingsCanvas.worldCamera = gameCam;
        buttonsS = buttons.GetComponentsInChildren<SLayout>();
        chestBannerS = chestBanner.GetComponentsInChildren<SLayout>();
        DisableObjects();
        mm = GetComponent<MultiplayerManager>();
        // Online sessions return here, so onLastRoundEvent is raised only offline.
        if (PhotonNetwork.IsConnected) return;

        if (PlayerGlobalSettings.Instance.matchData != null && PlayerGlobalSettings.Instance.matchData.Count > 0)
        {
            // Offline, AddWinCount credits a lost round to key 2. Key 2 is therefore present once
            // the player has lost at least one round of this match.
            if (PlayerGlobalSettings.Instance.matchData.ContainsKey(2))
            {
                onLastRoundEvent?.Invoke(true);
            }
            else
            {
                onLastRoundEvent?.Invoke(false);
            }
        }
        else
        {
            onLastRoundEvent?.Invoke(false);
        }
    }

    /// <summary>
    /// Puts the end-of-round UI into its hidden starting state and resets the round clock to zero.
    /// </summary>
    private void DisableObjects()
    {
        if (!PhotonNetwork.IsConnected) mpStatusText.enabled = false;
        ppLayer.enabled = false;
        time = 0f;

        buttons.SetActive(false);
        chestBanner.gameObject.SetActive(false);
        endGameCamera.gameObject.SetActive(false);
        slidePanel.gameObject.SetActive(false);
        gameOverCanvas.gameObject.SetActive(false);
        coins.SetActive(false);
        sideButtons.SetActive(false);

        // In Tutorial_3.2 the call that follows does nothing, because SetButtons returns early in
        // that scene. The buttons keep whatever state they had.
        if (SceneManager.GetActiveScene().name != "Tutorial_3.2") SetButtons(true, true);
        else SetButtons(false, false);
    }
    
    /// <summary>
    /// Freezes gameplay input, moves the settings canvas and any custom offer canvas onto
    /// endGameCamera, and activates slidePanel. OnSlideStart and OnSlideMiddle handle the
    /// "slideStart" and "slideMiddle" messages.
    /// </summary>
    private void ShowGameOver()
    {
        ClearScreenAndShowDeath();
        endGameCamera.gameObject.SetActive(true);
        settingsCanvas.worldCamera = endGameCamera;
        slidePanel.SetActive(true);
        if (CustomOffer.instance != null)
        {
            CustomOffer.instance.current.worldCamera = endGameCamera;
        }
    }

    public void SetCanvases(bool b)
    {
        if (inputCanvas != null) inputCanvas.gameObject.SetActive(b);
        if (HUDCanvas != null) HUDCanvas.gameObject.SetActive(b);
        if (emotesCanvas != null) emotesCanvas.gameObject.SetActive(b);
    }
    
    /// <summary>
    /// Hides the in-game canvases and disables input, gun spawning and waypoint movement, so
    /// nothing keeps acting behind the end screen.
    /// </summary>
    private void ClearScreenAndShowDeath()
    {
        SetCanvases(false);
        if (mm != null) mm.inputBlocker.SetActive(false);
        foreach (InputManager im in FindObjectsOfType<InputManager>())
        {
            im.disableControls = true;
        }
        foreach (GunSpawner gs in FindObjectsOfType<GunSpawner>())
        {
            gs.enabled = false;
        }
        foreach (WaypointMover wm in FindObjectsOfType<WaypointMover>())
        {
            wm.enabled = false;
        }
    }

    /// <summary>
    /// Handles the midpoint of the slide transition. Tutorial 1 and Tutorial_3.1 fade on to their
    /// next tutorial scene. A decided match, a tutorial, or an opponent who left builds the full
    /// results screen. Any other case starts another round.
    /// </summary>
    private void OnSlideMiddle()
    {
        if (AudioManager.instance != null)
        {
            AudioManager.instance.StopDrums();
        }

        if (SceneManager.GetActiveScene().name == "Tutorial 1")
        {
            endAnim.enabled = false;
            if (AnalyticsModuleManager.instance != null)
            {
                AnalyticsModuleManager.instance.devToDev.LogTutorialStep(5);
            }
            FadeToLevel("Tutorial 2");
        }
        else if(SceneManager.GetActiveScene().name == "Tutorial_3.1")
        {
            endAnim.enabled = false;
            if (AnalyticsModuleManager.instance != null)
            {
                AnalyticsModuleManager.instance.devToDev.LogTutorialStep(19);
            }
            FadeToLevel("Tutorial_3.2");
        }
        else if (isLastRound || hdm.tutorial || otherLeft)
        {
            // SetAds runs before the coroutines are stopped. StopAllCoroutines then ends any
            // ChangeTimeScale, EnablePP or siren coroutine still running, and disabling ppLayer
            // removes the sudden-death post effect.
            SetAds();
            StopAllCoroutines();
            ppLayer.enabled = false;

            if (deathCam != null) deathCam.m_Follow = null;
            if (!hdm.tutorial)
            {
                // Outside tutorials, energy is brought up to date and a lost match costs one
                // energy through SetLoseEnergy.
                timeChecker.UpdateEnergyTillNow(false);
                timeChecker.onUpdate = true;
                if (lose) SetLoseEnergy();
            }

            if (hdm.tutorial)
            {
                SkipButton skipButton = FindObjectOfType<SkipButton>();
                if (skipButton != null) skipButton.gameObject.SetActive(false);
            }
            foreach (Target target in FindObjectsOfType<Target>())
            {
                target.gameObject.SetActive(false);
            }
            foreach (GunController gunController in FindObjectsOfType<GunController>())
            {
                gunController.gameObject.SetActive(false);
            }

            if (death != null) death.SetActive(false);

            // A loss shows the gameplay capture and a win shows the screenshot. When the chosen
            // texture is null, the thumbnail is hidden instead.
            if (lose)
            {
                AudioManager.instance.MuteBgAndPlaySound(AudioManager.instance.audioFiles.loseAudio);

                if (GlobalController.instance.screenshot.GetGameplayScreen() != null)
                {
                    screenshotThumb.sprite = Sprite.Create(GlobalController.instance.screenshot.GetGameplayScreen(),
                    new Rect(0.0f, 0.0f, GlobalController.instance.screenshot.GetGameplayScreen().width, GlobalController.instance.screenshot.GetGameplayScreen().height), new Vector2(0.5f, 0.5f));
                }
                else
                {
                    screenshotThumb.gameObject.SetActive(false);
                }
            }
            else
            {
                AudioManager.instance.CrossfadeBgAudio(AudioManager.instance.audioFiles.winAudio);

                if (GlobalController.instance.screenshot.GetScreenshot() != null)
                {
                    screenshotThumb.sprite = Sprite.Create(GlobalController.instance.screenshot.GetScreenshot(),
                new Rect(0.0f, 0.0f, GlobalController.instance.screenshot.GetScreenshot().width, GlobalController.instance.screenshot.GetScreenshot().height), new Vector2(0.5f, 0.5f));
                }
                else
                {
                    screenshotThumb.gameObject.SetActive(false);
                }
            }

            gameOverCanvas.gameObject.SetActive(true);
            sideButtons.SetActive(true);          
            // SetStats runs before ChestOpen, which reads the current points through
            // SetResultsNumbers.
            SetStats();
            ChestOpen();
        }
        else
        {
            // Another round: online, the scene name is stored in lastLevel and the fade goes
            // through "MultiReset". Offline, the same scene is faded into again. matchData is read
            // again by Start after the reload.
            if (PhotonNetwork.IsConnected)
            {
                PlayerGlobalSettings.Instance.lastLevel = SceneManager.GetActiveScene().name;
                FadeToLevel("MultiReset", true, true);
                endAnim.enabled = false;
            }
            else
            {
                FadeToLevel(SceneManager.GetActiveScene().name);
                endAnim.enabled = false;
            }
        }
    }
    /// <summary>
    /// Shows the banner, then counts results toward the interstitial win video. Up to a count of 5
    /// every final result increments WinCountForAds. After that, only wins count, with a separate
    /// counter for PvE and PvP.
    /// </summary>
    private void SetAds()
    {
        if (AdsModel.Instance != null) AdsModel.Instance.ShowBanner(true);

        if (SceneManager.GetActiveScene().name.StartsWith("Tutorial"))
        {
            return;
        }

        if (StaticSettings.IsThisGameThisBot)
        {
            if (CustomOffer.instance!=null) CustomOffer.instance.LoosesCounting(lose);
        }
        
        // For example, a count of 3 just becomes 4, whether the match was won or lost.
        if (PlayerGlobalSettings.Instance != null && PlayerGlobalSettings.Instance.WinCountForAds < 5)
        {
            PlayerGlobalSettings.Instance.WinCountForAds++;
        }
        else
        {
            if (!lose)
            {
                // PvE example: a count of 7 becomes 8 on a win. If no offer is on this game-over
                // screen, the video plays and AfterAds resets the count to 5, so the next video
                // needs three more wins. If an offer is shown, the count stays at 8 and the video
                // is tried again at the next win.
                if (!PlayerGlobalSettings.Instance.isFromPvp)
                {
                    PlayerGlobalSettings.Instance.WinCountForAds++;
                    if (PlayerGlobalSettings.Instance != null && PlayerGlobalSettings.Instance.WinCountForAds >= 8 && CustomOffer.instance != null && !CustomOffer.instance.IsAnyOffersInThisGameOver())
                    {
                        System.Action action = new System.Action(() =>
                        {
                            AfterAds();
                        });

                        showingAds = true;
                        AdsModel.Instance?.ShowUnityWinVideo(action);
                    }
                }
                else
                {
                    // PvP wins use WinCountForAdsPvP instead. The video plays at 4 or more, and
                    // AfterAds resets that counter to 0.
                    PlayerGlobalSettings.Instance.WinCountForAdsPvP++;
                    if (PlayerGlobalSettings.Instance != null && PlayerGlobalSettings.Instance.WinCountForAdsPvP >= 4 && CustomOffer.instance != null && !CustomOffer.instance.IsAnyOffersInThisGameOver())
                    {
                        System.Action action = new System.Action(() =>
                        {
                            AfterAds();
                        });

                        showingAds = true;
                        AdsModel.Instance?.ShowUnityWinVideo(action);
                    }
                }
            }
        }
        
        PlayerGlobalSettings.Instance?.SaveToDefaultPath();
    }

    /// <summary>
    /// Completion callback of the win video. It clears showingAds, resets both counters to their
    /// post-video values and saves them.
    /// </summary>
    private void AfterAds()
    {
        showingAds = false;
        PlayerGlobalSettings.Instance.WinCountForAds = 5;
        PlayerGlobalSettings.Instance.WinCountForAdsPvP = 0;
        PlayerGlobalSettings.Instance?.SaveToDefaultPath();
    }

    /// <summary>
    /// Tutorials only record tutorial progress and return. Other matches record daily-quest,
    /// win/loss, rank and analytics statistics, track which levels and level settings have been
    /// played, and finally upload the stats and achievement data.
    /// </summary>
    private void SetStats()
    {
        if (hdm.tutorial)
        {
            if (SceneManager.GetActiveScene().name == "Tutorial 2") 
            {
                PlayerGlobalSettings.Instance.TutorialsFinished = 1;
                PlayerGlobalSettings.Instance.SaveToDefaultPath();
            }
            else if (SceneManager.GetActiveScene().name == "Tutorial_3.2")
            {
                PlayFabStats.instance.SetTutorialAchievement(2, true);
                PlayerGlobalSettings.Instance.TutorialsFinished = 2;
                PlayerGlobalSettings.Instance.SaveToDefaultPath();

                PlayFabStats.instance.SetUserAchievementData();
            }

            return;
        }

        DailyQuestData.Instance.AddStatistic(DailyStatName.gamesPlayed, 1);
        DailyQuestData.Instance.AddStatistic(DailyStatName.scene, SceneManager.GetActiveScene().buildIndex.ToString());

        // Counts a flawless game when the player's health is at least 100 at the end.
        if (hdm.GetCurrentPlayerHealth() >= 100f)
        {
            DailyQuestData.Instance.AddStatistic(DailyStatName.flawless, 1);
        }

        if (!lose) PlayFabStats.instance.IncrementLocalStat(StatName.winStreak, 1, false);

        // levelsPlayed and settingsPlayed act as sets. An entry is added only if it is not already
        // present.
        if (!PlayFabStats.instance.dataAsset.customAchievementData.levelsPlayed.Contains(SceneManager.GetActiveScene().buildIndex))
        {
            PlayFabStats.instance.dataAsset.customAchievementData.levelsPlayed.Add(SceneManager.GetActiveScene().buildIndex);
        }

        LevelSettingInfo lsi = FindObjectOfType<LevelSettingInfo>();
        if (lsi != null)
        {
            LevelSetting level = lsi.levelSetting;
            if (!PlayFabStats.instance.dataAsset.customAchievementData.settingsPlayed.Contains(level))
            {
                PlayFabStats.instance.dataAsset.customAchievementData.settingsPlayed.Add(level);
            }
        }
        else
        {
            MonoDebug.LogError("No Level Setting info. Please add.", true);
        }

        // Applies only outside PvP and only when the testXP statistic equals 2.
        if (!PlayerGlobalSettings.Instance.isFromPvp && PlayFabStats.instance.GetStatistic(StatName.testXP) == 2)
        {
            PlayFabStats.instance.SetTutorialAchievement(3, false);
        }

        if (!lose)
        {

            if (PlayerGlobalSettings.Instance.isFromPvp)
            {
                // In PvP, winning or losing changes rank through AddRank. In PvE the badge is only
                // displayed.
                rankBadge.AddRank(true);
                DailyQuestData.Instance?.AddStatistic(DailyStatName.getRank, 1);
                DailyQuestData.Instance?.AddStatistic(DailyStatName.winMulti, 1);

                if (AnalyticsModuleManager.instance != null) AnalyticsModuleManager.instance.devToDev.IncrementPvpWins();
            }
            else
            {
                rankBadge.ShowRank();
                if (AnalyticsModuleManager.instance!=null) AnalyticsModuleManager.instance.devToDev.IncrementPveWins();
            }

            PlayFabStats.instance.IncrementLocalStat(StatName.wins, 1, false);
            DailyQuestData.Instance.AddStatistic(DailyStatName.wins, 1);

            if (RouletteModManager.instance != null)
            {
                RouletteModManager.instance.OnLooseCount(false);
            }
            
            // The starter-pack win counter advances only after both the first rate prompt and the
            // starter offer have been shown.
            if (PlayerGlobalSettings.Instance.RateFirstTimeShowed && PlayerGlobalSettings.Instance.IsStarterShowed)
            {
                PlayerGlobalSettings.Instance.WinCountForStarterPack++;
                PlayerGlobalSettings.Instance.SaveToDefaultPath();
            }

            // Asks for server time only when the master pack has been neither shown nor bought and
            // the device has network access. The decision itself is made in ServerTimeCallback.
            if (PlayerGlobalSettings.Instance.FirstPlayDateSaved && !PlayerGlobalSettings.Instance.IsMasterShowed && !PlayerGlobalSettings.Instance.IsMasterPurchased &&
                Application.internetReachability != NetworkReachability.NotReachable)
            {
                Action<DateTime> action = new Action<DateTime>((DateTime time) =>
                {
                    ServerTimeCallback(time);
                });
                TimeManager tm = new TimeManager();
                tm.ServerTime(action);
            }
        }
        else
        {
            if (PlayerGlobalSettings.Instance.isFromPvp)
            {
                if (AnalyticsModuleManager.instance != null) AnalyticsModuleManager.instance.devToDev.IncrementPvpLoses();
                
                rankBadge.AddRank(false);
            }
            else
            {
                rankBadge.ShowRank();
                if (AnalyticsModuleManager.instance != null) AnalyticsModuleManager.instance.devToDev.IncrementPveLoses();
            }

            if (RouletteModManager.instance != null)
            {
                RouletteModManager.instance.OnLooseCount(true);
            }

            
        }

        if (PlayerGlobalSettings.Instance.isFromPvp)
        {
            PlayFabStats.instance.IncrementLocalStat(StatName.multiPlay, 1, false);
            DailyQuestData.Instance.AddStatistic(DailyStatName.playMulti, 1);
            if (AnalyticsModuleManager.instance != null) AnalyticsModuleManager.instance.devToDev.IncrementPvpPlays();
        }
        else
        {
            if (AnalyticsModuleManager.instance != null) AnalyticsModuleManager.instance.devToDev.IncrementPvePlays();
        }

        PlayFabStats.instance.UploadAllStats();
        PlayFabStats.instance.SetUserAchievementData();
    }

    /// <summary>
    /// Shows the master banner once, when the server time is more than three days past FirstPlay.
    /// For example, a first play at noon on day 1 gives a threshold of noon on day 4, and only a
    /// later server time shows the banner. The saved flag stops later calls from showing it again.
    /// </summary>
    private void ServerTimeCallback(DateTime time)
    {
        DateTime firstPlayTime = PlayerGlobalSettings.Instance.FirstPlay;
        firstPlayTime = firstPlayTime.AddDays(3.0);

        if (firstPlayTime.Ticks < time.Ticks && !PlayerGlobalSettings.Instance.showMasterBannerFirstTimeOnGO)
        {
            FindObjectOfType<PackTransition>().ShowMasterBanner(true);
            PlayerGlobalSettings.Instance.showMasterBannerFirstTimeOnGO = true;
            PlayerGlobalSettings.Instance.SaveToDefaultPath();
        }
    }
    
    /// <summary>
    /// The argument is true when the win comes from the other player leaving. In that case
    /// otherLeft is set, so OnSlideMiddle goes straight to the results screen.
    /// </summary>
    private void YouWin(bool left)
    {
        if (left)
        {
            otherLeft = true;
            SetOtherLeftState(false);
        }

        // Tutorials skip the win tally entirely. Tutorial_3 scenes slow time before the game-over
        // view, while other tutorials show it at once.
        if (hdm.tutorial)
        {
            if (SceneManager.GetActiveScene().name.StartsWith("Tutorial_3"))
            {
                StartCoroutine(ChangeTimeScale());
                SetUI(winUI);
                gameOver = true;
                startTimer = false;
            }
            else
            {
                ShowGameOver();
                SetUI(winUI);
                gameOver = true;
                startTimer = false;
            }
        }
        else if (!gameOver)
        {
            PlayFabStats.instance.IncrementLocalStat(StatName.kill, 1, true);
            gameOver = true;
            startTimer = false;

            if (!left)
            {
                StartCoroutine(ChangeTimeScale());
                winCount(true);
                // The flawless sound needs health of exactly 100, while the flawless statistic in
                // SetStats accepts 100 or more.
                if (hdm.GetCurrentPlayerHealth() == 100f) AudioManager.instance.PlayOneShotEffectsMixer(AudioManager.instance.audioFiles.flawless);
            }
            else
            {
                YouWinReal(left);
                ShowGameOver();
            }
        }
    }

    /// <summary>
    /// Mirrors YouWin without the tutorial branch. With left set, YouLoseReal calls
    /// SetOtherLeftState(true), which enables the buttons but leaves the status text unchanged.
    /// </summary>
    private void YouLose(bool left)
    {
        if (left)
        {
            otherLeft = true;
        }
        if (!gameOver)
        {
            gameOver = true;
            startTimer = false;

            if (!left)
            {
                StartCoroutine(ChangeTimeScale());
                winCount(false);
            }
            else
            {
                YouLoseReal(left);
                ShowGameOver();
            }
        }
    }

    /// <summary>
    /// Online, each client sends its own actor number and result to all clients via the server, so
    /// every client receives two AddWinCount calls per round. Offline, the player is key 1 and the
    /// opponent key 2.
    /// </summary>
    private void winCount(bool win)
    {
        if (PhotonNetwork.IsConnected)
        {
            photonView.RPC("AddWinCount", RpcTarget.AllViaServer, PhotonNetwork.LocalPlayer.ActorNumber, win);
        }
        else
        {
            if (win)
            {
                AddWinCount(1, true);
            }
            else
            {
                AddWinCount(2, false);
            }
        }
    }

    private void YouLoseReal(bool left)
    {
        lose = true;
        SetUI(loseUI);
        if (left)
        {
            SetOtherLeftState(true);
        }
    }

    private void YouWinReal(bool left)
    {
        SetUI(winUI);
        if (left)
        {
            SetOtherLeftState(false);
        }
    }

    /// <summary>
    /// Records one player's round result and calls CheckWinCount once every result for the round is
    /// in.
    /// </summary>
    [PunRPC]
    private void AddWinCount(int actorWin, bool win)
    {
        // The key is created first so that the loser's entry exists with 0 even when it is not
        // incremented.
        if (!PlayerGlobalSettings.Instance.matchData.ContainsKey(actorWin))
        {
            PlayerGlobalSettings.Instance.matchData.Add(actorWin, 0);
        }
        // Because & binds tighter than ||, this reads as (connected and win) or offline. Online,
        // only the winner's call increments; offline, every call increments its key. Example:
        // actor 1 beats actor 2 online, so (1, true) sets matchData[1] to 1, (2, false) adds key 2
        // with 0, and the second call brings updatedList to two and runs CheckWinCount.
        if (PhotonNetwork.IsConnected & win || !PhotonNetwork.IsConnected)
        {
            PlayerGlobalSettings.Instance.matchData[actorWin]++;
        }
        updatedList.Add(actorWin);
        if (PhotonNetwork.IsConnected)
        {
            if (updatedList.Count == 2) CheckWinCount();
        }
        else
        {
            CheckWinCount();
        }

    }

    /// <summary>
    /// Scans matchData for a player with at least two wins. The local player is
    /// PhotonNetwork.LocalPlayer.ActorNumber online and key 1 offline. If nobody has two wins, this
    /// round's points are added to matchPoints so they accumulate for the final payout.
    /// </summary>
    private void CheckWinCount()
    {
        // The match is won at 2 round wins. With both players at 1 point, the next round win ends
        // the match.
        bool youWon = false;
        bool otherWon = false;

        foreach (KeyValuePair<int, int> kvp in PlayerGlobalSettings.Instance.matchData)
        {
            if (PhotonNetwork.IsConnected)
            {
                if (kvp.Key == PhotonNetwork.LocalPlayer.ActorNumber && kvp.Value >= 2)
                {
                    youWon = true;
                }
                else if (kvp.Key != PhotonNetwork.LocalPlayer.ActorNumber && kvp.Value >= 2)
                {
                    otherWon = true;
                }
            }
            else
            {
                if (kvp.Key == 1 && kvp.Value >= 2)
                {
                    youWon = true;
                }
                else if (kvp.Key != 1 && kvp.Value >= 2)
                {
                    otherWon = true;
                }
            }
        }

        if (youWon)
        {
            // Example: offline matchData {1: 2, 2: 1} finds youWon, marks the last round and
            // applies the win UI.
            YouWinReal(false);
            isLastRound = true;
            SDKManager.Instance.AdShowRequest_Unity(ADSort.IMAGE, 1);
        }
        else if (otherWon)
        {
            YouLoseReal(false);
            isLastRound = true;
            SDKManager.Instance.AdShowRequest_Unity(ADSort.IMAGE, 1);
        }
        else
        {
            PlayerGlobalSettings.Instance.matchPoints += hdm.GetCurrentPoints();
        }
    }

    /// <summary>
    /// Enables both buttons. The "Player left" text is written only when the other side left,
    /// signalled by youDisc being false.
    /// </summary>
    private void SetOtherLeftState(bool youDisc)
    {
        SetButtons(true, true);
        if (!youDisc) mpStatusText.text = "Player left";
    }

    /// <summary>
    /// While waiting for the other player's event 0, Next stays disabled and the main button stays
    /// usable.
    /// </summary>
    private void SetWaitingText()
    {
        SetButtons(false, true);
        mpStatusText.text = "Waiting for other player";
    }

    /// <summary>
    /// Swaps background, platform and header sprites. Each call instantiates a new aura under
    /// auraPos, and this code never removes earlier ones.
    /// </summary>
    private void SetUI(UISetup uiclass)
    {
        foreach (Image bg in UIBG)
        {
            bg.sprite = uiclass.BG;
        }
        UIplatform.sprite = uiclass.platform;
        UIheader.sprite = uiclass.header;
        Instantiate(uiclass.aura, auraPos);
    }

    /// <summary>
    /// Ignored after gameOver, so the death camera keeps its last target. The lens size is copied
    /// from the main camera first.
    /// </summary>
    private void UpdateDeathCamTarget(Transform target)
    {
        if (deathCam != null && !gameOver)
        {
            deathCam.m_Lens.OrthographicSize = Camera.main.orthographicSize;
            deathCam.m_Follow = target;
        }
    }

    /// <summary>
    /// Spends one energy and saves it. When the decrement lands exactly on 4,
    /// timeChecker.SetTimeEnergy is called as well.
    /// </summary>
    internal void SetLoseEnergy()
    {
        PlayerGlobalSettings.Instance.Energy--;
        timeChecker.UpdateCurrentEnergy();
        if (PlayerGlobalSettings.Instance.Energy == 4) timeChecker.SetTimeEnergy();
        PlayerGlobalSettings.Instance.SaveToDefaultPath();
    }

    /// <summary>
    /// The payout is this round's points plus the points accumulated over earlier rounds. For
    /// example, 120 + 80 is shown as "+200" under the coins.
    /// </summary>
    private void SetResultsNumbers()
    {
        currentPoints = hdm.GetCurrentPoints();
        pointsNum.text = (currentPoints + PlayerGlobalSettings.Instance.matchPoints).ToString() + " 金币!";
        underCoinsPoints.text = "+" + (currentPoints + PlayerGlobalSettings.Instance.matchPoints).ToString();
        coinsHandle.SetCoinsText();
    }

    /// <summary>
    /// Only the first character whose name matches is spawned. If none matches, no end-screen
    /// character appears.
    /// </summary>
    private void SetCharacter()
    {
        foreach (GameObject go in characters)
        {
            if (go.name == PlayerGlobalSettings.Instance.GetCurrentType().ToString())
            {
                SetCharacterGO(go);
                break;
            }
        }
    }

    /// <summary>
    /// Spawns the character under a new holder at charPosition, raised by yOffset with z set to 1.
    /// It assigns the girl or man controller, moves every sprite mesh to the "GameOverCharacter"
    /// sorting layer, fires the win or lose trigger and scales the character by 6.
    /// </summary>
    private void SetCharacterGO(GameObject go)
    {
        GameObject goHolder = new GameObject("EndAnimationParent");
        GameObject character = Instantiate(go, Vector3.zero, Quaternion.identity, goHolder.transform);
        goHolder.transform.position = new Vector3(charPosition.position.x, charPosition.position.y + yOffset, 1f);

        anim = character.GetComponent<Animator>();
        if (PlayerGlobalSettings.Instance.GetCurrentObject().isGirl)
        {
            anim.runtimeAnimatorController = girlAnimCon;
        }
        else
        {
            anim.runtimeAnimatorController = manAnimCon;
        }
        SpriteMeshInstance[] smis = character.GetComponentsInChildren<SpriteMeshInstance>();
        foreach (SpriteMeshInstance smi in smis)
        {
            smi.sortingLayerName = "GameOverCharacter";
        }
        if (lose) anim.SetTrigger("lose");
        else anim.SetTrigger("win");
        anim.enabled = true;
        character.transform.localScale = Vector3.one * 6f;
    }

    /// <summary>
    /// With no energy left, the energy shop opens and nothing else happens. Otherwise the match
    /// tally is cleared and the next match begins, either through PvP coordination or by fading to
    /// the next PvE level.
    /// </summary>
    public void Next()
    {
        if (PlayerGlobalSettings.Instance.Energy <= 0)
        {
            FindObjectOfType<BuyCoinsEnergy>().OpenEnergy();
            return;
        }
        SDKManager.Instance.AdShowRequest_Unity(ADSort.IMAGE, 2);
        AudioManager.instance.PlayOneShotUiMixer(AudioManager.instance.audioFiles.fightButton);

        PlayerGlobalSettings.Instance.matchPoints = 0;
        PlayerGlobalSettings.Instance.matchData.Clear();
        if (PlayerGlobalSettings.Instance.isFromPvp)
        {
            // A PvP match that is no longer connected counts as the other player having left and
            // fades to "Load".
            if (!PhotonNetwork.IsConnected) otherLeft = true;
            if (otherLeft)
            {
                FadeToLevel("Load");
            }
            else
            {
                int nextscene;
                object[] data;
                // Only the master chooses the next scene index; other clients send -1. The
                // master's current index is added to pvpPlayedLevels, and once every level has
                // been played the list restarts with just the current one.
                if (PhotonNetwork.IsMasterClient)
                {
                    var currentLevel = Array.IndexOf(GlobalController.instance.gameSettings.pvpLevels.sceneNames, SceneManager.GetActiveScene().name);
                    PlayerGlobalSettings.Instance.pvpPlayedLevels.Add(currentLevel);
                    if (PlayerGlobalSettings.Instance.pvpPlayedLevels.Count ==
                        GlobalController.instance.gameSettings.pvpLevels.sceneNames.Length)
                    {
                        PlayerGlobalSettings.Instance.pvpPlayedLevels.Clear();
                        PlayerGlobalSettings.Instance.pvpPlayedLevels.Add(currentLevel);
                    }

                    // Random mode rerolls until it hits an unplayed index. For example, with 4
                    // levels and {0, 2} played it settles on 1 or 3. Sequential mode takes the
                    // next index and wraps, so index 3 of 4 becomes 4 and then 0.
                    if (GlobalController.instance.gameSettings.pvpLevels.random)
                    {
                        nextscene = UnityEngine.Random.Range(0, GlobalController.instance.gameSettings.pvpLevels.sceneNames.Length);
                        while (PlayerGlobalSettings.Instance.pvpPlayedLevels.Contains(nextscene))
                        {
                            nextscene = UnityEngine.Random.Range(0, GlobalController.instance.gameSettings.pvpLevels.sceneNames.Length);
                        }
                    }
                    else
                    {
                        nextscene = currentLevel + 1;
                    }
                    if (nextscene >= GlobalController.instance.gameSettings.pvpLevels.sceneNames.Length)
                    {
                        nextscene = 0;
                    }

                }
                else
                {
                    nextscene = -1;
                }
                // The payload is [sender actor number, scene index or -1]. OnEvent reads it back
                // on every client, including this one.
                data = new object[] { PhotonNetwork.LocalPlayer.ActorNumber, nextscene };
                RaiseEvent(0, data);
                SetWaitingText();
            }
        }
        else
        {
            // PvE: a random bot skin is picked, Next is disabled against repeat presses, and the
            // fade goes to the level returned by NewSceneManager.
            BotSkinManager.SetRandomBotObject();
            SetButtons(false, true);
            string nextLevel = new NewSceneManager().GetLevel();
            FadeToLevel(nextLevel);
        }
    }

    /// <summary>
    /// Sends a reliable event to all clients, the sender included. The event is also added to the
    /// room cache, so clients that join the room later still receive it.
    /// </summary>
    void RaiseEvent(byte code, object[] data)
    {
        RaiseEventOptions raiseEventOptions = new RaiseEventOptions()
        {
            Receivers = ReceiverGroup.All,
            CachingOption = EventCaching.AddToRoomCache
        };
        SendOptions sendOptions = new SendOptions()
        {
            Reliability = true
        };
        PhotonNetwork.RaiseEvent(code, data, raiseEventOptions, sendOptions);
    }

    /// <summary>
    /// Collects the ready players from event 0. A repeat event from the same actor is not added
    /// twice. Example: the non-master presses first, giving {2} with nextLevel -1; then the
    /// master's event adds actor 1 and sets nextLevel, and the level loads.
    /// </summary>
    public void OnEvent(EventData photonEvent)
    {
        if (photonEvent.Code == 0)
        {
            object[] data = (object[])photonEvent.CustomData;
            if (!readyRestart.Contains((int)data[0]))
            {
                readyRestart.Add((int)data[0]);
            }
            if ((int)data[1] >= 0)
            {
                nextLevel = (int)data[1];
            }
            if (readyRestart.Count == 2 && nextLevel >= 0) 
            {
                FadeToLevel(GlobalController.instance.gameSettings.pvpLevels.sceneNames[nextLevel], true);
            }
        }
    }
    
    /// <summary>
    /// Does nothing in Tutorial_3.2, so button states there stay as they are.
    /// </summary>
    internal void SetButtons(bool nextBut, bool mainButton)
    {
        if (SceneManager.GetActiveScene().name == "Tutorial_3.2")
        {
            return;
        }

        if (nextButton != null) nextButton.interactable = nextBut;
        if (mainBut != null) mainBut.interactable = mainButton;
    }

    /// <summary>
    /// Restores normal time and the 0.02 physics step that ChangeTimeScale scales down, then loads
    /// the scene by build index. The string overload below does the same by scene name.
    /// </summary>
    void LoadLevel(int sceneToLoad)
    {
        Time.timeScale = 1f;
        Time.fixedDeltaTime = 0.02f;
        SceneManager.LoadScene(sceneToLoad);
    }

    void LoadLevel(string sceneToLoad)
    {
        Time.timeScale = 1f;
        Time.fixedDeltaTime = 0.02f;
        SceneManager.LoadScene(sceneToLoad);
    }

    /// <summary>
    /// Plays the win or lose chest sound, fills in the results numbers, locks the open button, sets
    /// every banner layout to opaque white and shows the banner.
    /// </summary>
    public void ChestOpen()
    {
        if (!lose) AudioManager.instance.PlayOneShotUiMixer(AudioManager.instance.audioFiles.gameOverChestOpenWin);
        else AudioManager.instance.PlayOneShotUiMixer(AudioManager.instance.audioFiles.gameOverChestOpenLose);
        SetResultsNumbers();
        chestOpenButton.interactable = false;
        foreach (SLayout sl in chestBannerS)
        {
            sl.color = Color.white;
        }
        chestBanner.gameObject.SetActive(true);

        if (CustomOffer.instance != null)
        {
            CustomOffer.OnRentingEnd();
        }
    }

    /// <summary>
    /// Runs once, on the "gameOverSW" message. It stops the chest animator, fades the shockwave
    /// layouts to zero alpha over 0.2 s and clears the particles. It then shows the claim buttons
    /// from 0.2 alpha and animates them to white over 0.4 s.
    /// </summary>
    public void OnShockwaveStop()
    {
        if (!shockwaveStopped)
        {
            shockwaveStopped = true;
            chestBanChest.GetComponentInChildren<Animator>().enabled = false;
            SLayout[] shockwaves = chestBanChest.GetComponentsInChildren<SLayout>();
            foreach (SLayout sl in shockwaves)
            {
                sl.Animate(0.2f, () => { sl.color = new Color(sl.color.r, sl.color.g, sl.color.b, 0f); });
            }
            ParticleSystem[] particles = chestBanChest.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem ps in particles)
            {
                ps.Clear();
                ps.Stop();
            }

            foreach (SLayout sl in buttonsS)
            {
                sl.color = new Color(sl.color.r, sl.color.g, sl.color.b, 0.2f);
            }
            buttons.SetActive(true);
            foreach (SLayout sl in buttonsS)
            {
                sl.Animate(0.4f, () => { sl.color = Color.white; });
            }
        }
    }

    /// <summary>
    /// Registers the finished scene with NewSceneManager and locks both claim buttons so the payout
    /// cannot repeat. After 0.5 s AddSingleCoins runs; it is invoked by name, so renaming that
    /// method breaks this call.
    /// </summary>
    public void Claim()
    {
        new NewSceneManager().AddScene(SceneManager.GetActiveScene().name, !Utility.Extensions.FirstFiveLevelsEnd());

        claimButton.interactable = false;
        claim2Button.interactable = false;
        rightPanelСoinsText.text = (currentPoints + PlayerGlobalSettings.Instance.matchPoints).ToString();
        addCoins.Play();
        Invoke("AddSingleCoins", 0.5f);
    }

    /// <summary>
    /// The doubled payout goes through SDKManager.OnADClick, which is given _Claim2 as its
    /// callback.
    /// </summary>
    public void Claim2()
    {
        new NewSceneManager().AddScene(SceneManager.GetActiveScene().name, !Utility.Extensions.FirstFiveLevelsEnd());
        SDKManager.Instance.OnADClick(_Claim2);
    }

    void _Claim2()
    {
        DailyQuestData.Instance.AddStatistic(DailyStatName.useClaimX2, 1);
        claimButton.interactable = false;
        claim2Button.interactable = false;

        // Shows twice the round total, for example 200 becoming 400. AddDoubleCoins pays the same
        // doubled amount.
        rightPanelСoinsText.text = (2*(currentPoints + PlayerGlobalSettings.Instance.matchPoints)).ToString();
        addCoins.Play();
        Invoke("AddDoubleCoins", 0.5f);
    }

    /// <summary>
    /// Outside Tutorial 2, the banner closes and coins are added with an animation. In Tutorial 2,
    /// coins are added directly, a tutorial step is logged and the scene fades to the menu.
    /// </summary>
    private void AddSingleCoins()
    {
        if (SceneManager.GetActiveScene().name != "Tutorial 2")
        {
            CloseChestBanner();
            coinsHandle.AddCoinsAnimation(currentPoints + PlayerGlobalSettings.Instance.matchPoints);
        }
        else
        {
            coinsHandle.AddCoins(currentPoints + PlayerGlobalSettings.Instance.matchPoints, false, true);
            if (AnalyticsModuleManager.instance != null) AnalyticsModuleManager.instance.devToDev.LogTutorialStep(10);
            FaderToMenu();
        }
    }

    /// <summary>
    /// With mainCam set, the fader canvas is moved onto gameCam before fading to "Menu". Without a
    /// fader, nothing happens.
    /// </summary>
    internal void FaderToMenu(bool mainCam = false)
    {
        if (fader != null)
        {
            if (mainCam) fader.gameObject.GetComponent<Canvas>().worldCamera = gameCam;
            fader.FadeToLevel("Menu");
        }
    }

    internal void FadeToLevel(string levelName, bool multi = false, bool multiRestart = false)
    {
        if (fader != null)
        {
            fader.FadeToLevel(levelName, multi, multiRestart);
        }
    }

    private void AddDoubleCoins()
    {
        CloseChestBanner();
        coinsHandle.AddCoinsAnimation(2 * (currentPoints + PlayerGlobalSettings.Instance.matchPoints));
    }

    /// <summary>
    /// Hides the button particles and fades the buttons and banner to zero alpha. When a banner
    /// layout's animation completes, the banner is deactivated and afterChest is set. It then
    /// reveals coins, rank stars and the character, and checks achievements.
    /// </summary>
    private void CloseChestBanner()
    {
        foreach (ParticleSystem ps in buttons.GetComponentsInChildren<ParticleSystem>())
        {
            ps.gameObject.SetActive(false);
        }

        foreach (SLayout sl in buttonsS)
        {
            sl.Animate(0.3f, () => { sl.color = new Color(sl.color.r, sl.color.g, sl.color.b, 0f); });
        }

        foreach (SLayout sl in chestBannerS)
        {
            sl.Animate(0.5f, () => { sl.color = new Color(sl.color.r, sl.color.g, sl.color.b, 0f); }, () =>
            {
                chestBanner.gameObject.SetActive(false);
                afterChest = true;
            });
        }

        coins.SetActive(true);
        chest.SetActive(false);
        coinsHandle.SetCoinsText();
        rankBadge.playStarAnim = true;
        SetCharacter();

        // Achievements and offers run outside tutorials, and in Tutorial_3.2.
        if (!hdm.tutorial || (hdm.tutorial && SceneManager.GetActiveScene().name == "Tutorial_3.2"))
        {
            achievements.GetNewAchievements(); //first because showingachievements check after
            if (!achievements.showingAchievemets)
            {
                CustomOffer.instance?.ShowRentAndRate();
            }
        }
    }

    /// <summary>
    /// Online, the room is closed and hidden from listings before disconnecting, so nobody else can
    /// join it. Offline, the scene fades straight to the menu.
    /// </summary>
    public void ExitGame()
    {
        SDKManager.Instance.AdShowRequest_Unity(ADSort.IMAGE, 2);
        AudioManager.instance.PlayOneShotUiMixer(AudioManager.instance.audioFiles.homeButton);
        
        HomePressed.Invoke();

        if (PhotonNetwork.IsConnected)
        {
            if (PhotonNetwork.CurrentRoom != null)
            {
                PhotonNetwork.CurrentRoom.IsOpen = false;
                PhotonNetwork.CurrentRoom.IsVisible = false;
            }

            PhotonNetwork.Disconnect();
        }
        else
        {
            FaderToMenu();
        }
    }

    /// <summary>
    /// Handler for "startSpawn". The round clock only advances after this message.
    /// </summary>
    private void Timer()
    {
        startTimer = true;
    }

    private void Update()
    {
        if (startTimer && !gameOver)
        {
            time += Time.deltaTime;
        }
        GameTimer();

        // Escape leaves the game only after the chest banner has closed and while no upgrade,
        // shop, energy, settings, fader or offer panel is visible. The return keeps the same key
        // press from also reaching Claim below.
        if (Input.GetKeyDown(KeyCode.Escape) && afterChest && !upgrades.menuS.gameObject.activeInHierarchy && !upgrades.energyBanner.energyPanel.gameObject.activeInHierarchy 
            && !upgrades.shop.panelS.gameObject.activeInHierarchy && !gameSettingsMenu.blocker.gameObject.activeInHierarchy && !gameSettingsMenu.settingsBanner.gameObject.activeInHierarchy)
        {
            if (SceneManager.GetActiveScene().name != "Tutorial_3.2" && !fader.image.gameObject.activeSelf && !offer.moreChanceProperty.banner.gameObject.activeSelf
                && !offer.rateGameProperty.banner.gameObject.activeSelf && !offer.characterRentProperty.banner.gameObject.activeSelf)
            {
                ExitGame();
                return;
            }
        }

        // Before the chest closes, Escape acts as the single claim once the buttons are shown and
        // still interactable.
        if (Input.GetKeyDown(KeyCode.Escape) && shockwaveStopped && claimButton.interactable)
        {
            Claim();
        }
    }

    /// <summary>
    /// Shows the rounded remaining seconds. For example, roundTime 60 and time 45.4 display "15".
    /// When time reaches roundTime, one random sudden-death index is chosen; online, only the
    /// master picks it and sends it to all clients so every client spawns the same one.
    /// </summary>
    private void GameTimer()
    {
        if (!useTimer)
        {
            return;
        }
        if (!sudDeath && timerText != null)
        {
            if (time <= GlobalController.instance.gameSettings.roundTime)
            timerText.text = Mathf.Round((GlobalController.instance.gameSettings.roundTime - time)).ToString();
        }
        if (time >= GlobalController.instance.gameSettings.roundTime && !sudDeath)
        {
            sudDeath = true;
            int rnd = UnityEngine.Random.Range(0, suddenDeath.Length);
            if (PhotonNetwork.IsConnected)
            {
                if (PhotonNetwork.IsMasterClient) photonView.RPC("SetSuddenDeath", RpcTarget.All, rnd);
            }
            else
            {
                SetSuddenDeath(rnd);
            }
        }
    }

    /// <summary>
    /// Starts the siren and drums and takes the chosen sudden-death object from the pool. Index 0
    /// additionally fades in the post-processing volume.
    /// </summary>
    [PunRPC]
    void SetSuddenDeath(int rnd)
    {
        StartCoroutine(SuddenDeathEffects());
        death = ObjectPooler.instance.GetPooledObject(suddenDeath[rnd], suddenDeath[rnd].transform.position, Quaternion.identity);
        if (death != null)
        {
            death.SetActive(true);
            if (rnd == 0) StartCoroutine(EnablePP());
        }
    }

    /// <summary>
    /// Each frame adds deltaTime / ppEnableTime to the weight. For example, with ppEnableTime 2 the
    /// volume reaches full weight after about two seconds.
    /// </summary>
    IEnumerator EnablePP()
    {
        ppLayer.enabled = true;
        ppVolume.weight = 0f;
        float percent = 0f;
        while (percent < 1f)
        {
            percent += Time.deltaTime / ppEnableTime;
            ppVolume.weight = percent;
            yield return null;
        }
    }

    /// <summary>
    /// Mutes the music for the siren, then waits sirenDrumsDelay seconds before starting the drums
    /// on a new source.
    /// </summary>
    IEnumerator SuddenDeathEffects()
    {
        AudioManager.instance.MuteBgAndPlaySound(AudioManager.instance.audioFiles.endSiren);
        yield return new WaitForSeconds(AudioManager.instance.audioFiles.sirenDrumsDelay);
        AudioManager.instance.PlayEffectWithNewSourceMixer(AudioManager.instance.audioFiles.endDrums);
    }

    /// <summary>
    /// Without the storage permission, this call only asks for it and shares nothing, so the player
    /// must press Share again. Otherwise it saves the win screenshot or the gameplay capture and
    /// shares from the save callback.
    /// </summary>
    public void Share()
    {
        if (!Permission.HasUserAuthorizedPermission("android.permission.WRITE_EXTERNAL_STORAGE"))
        {
            Permission.RequestUserPermission("android.permission.WRITE_EXTERNAL_STORAGE");
        }
        else
        {
            if (!lose)
            {
                NPBinding.MediaLibrary.SaveImageToGallery(GlobalController.instance.screenshot.GetScreenshot(), ShareAfterSave);
            }
            else
            {
                NPBinding.MediaLibrary.SaveImageToGallery(GlobalController.instance.screenshot.GetGameplayScreen(), ShareAfterSave);
            }
        }
    }

    /// <summary>
    /// The saved flag is not checked. The share text comes from notifications plus the post link,
    /// and the image is attached only when the texture is not null.
    /// </summary>
    void ShareAfterSave(bool saved)
    {
        ShareSheet shareSheet = new ShareSheet();
        if (!lose)
        {
            DailyQuestData.Instance?.AddStatistic(DailyStatName.postWin, 1);
            shareSheet.Text = GlobalController.instance.gameSettings.notifications.GetShareWinText() + " " + GlobalController.instance.gameSettings.facebookPostLink;
            if (GlobalController.instance.screenshot.GetScreenshot() != null)
            {
                shareSheet.AttachImage(GlobalController.instance.screenshot.GetScreenshot());
            }
        }
        else
        {
            DailyQuestData.Instance?.AddStatistic(DailyStatName.postLose, 1);
            shareSheet.Text = GlobalController.instance.gameSettings.notifications.GetShareLoseText() + " " + GlobalController.instance.gameSettings.facebookPostLink;
            if (GlobalController.instance.screenshot.GetGameplayScreen() != null)
            {
                shareSheet.AttachImage(GlobalController.instance.screenshot.GetGameplayScreen());
            }
        }
        NPBinding.UI.SetPopoverPointAtLastTouchPosition();
        NPBinding.Sharing.ShowView(shareSheet, null);

        if (AnalyticsModuleManager.instance != null) AnalyticsModuleManager.instance.devToDev.LogShare();
    }

    /// <summary>
    /// Stops any running slowdown or effect coroutine and restores normal time for the slide
    /// transition.
    /// </summary>
    private void OnSlideStart()
    {
        StopAllCoroutines();
        Time.timeScale = 1f;
        Time.fixedDeltaTime = 0.02f;
    }

    /// <summary>
    /// Hides the settings UI and eases the time scale from 1 to endTimeScale, scaling
    /// fixedDeltaTime by the same factor so physics keeps in step with the slowed time. Example:
    /// endTimeScale 0.2 at percent 0.5 gives a scale of 0.6 and a step of 0.012. It holds for 2
    /// real seconds, restores normal time, waits 1.5 s and shows the game-over view.
    /// </summary>
    IEnumerator ChangeTimeScale()
    {
        gameSettings.SetActive(false);
        settingsScript.ClosePanels();
        if (deathCam != null && !deathCam.enabled) deathCam.enabled = true;
        timeScaleChanging = true;
        float percent = 0f;
        while (percent < 1f)
        {
            // Time.deltaTime is scaled, so each frame adds less progress as the slowdown deepens.
            percent += Time.deltaTime / timeScaleTime;
            Time.timeScale = Mathf.Lerp(1f, endTimeScale, percent);
            Time.fixedDeltaTime = 0.02f * Time.timeScale;
            yield return null;
        }
        Time.timeScale = endTimeScale;
        Time.fixedDeltaTime = 0.02f * Time.timeScale;
        yield return new WaitForSecondsRealtime(2f);
        Time.timeScale = 1f;
        Time.fixedDeltaTime = 0.02f;
        yield return new WaitForSecondsRealtime(1.5f);
        ShowGameOver();
    }

    /// <summary>
    /// Every listener added here is removed in OnDisable. The Photon callback target registration
    /// is what lets OnEvent receive event 0.
    /// </summary>
    public override void OnEnable()
    {
        Messenger<Transform>.AddListener("updateDeathCamTarget", UpdateDeathCamTarget);
        Messenger<bool>.AddListener("winPanel", YouWin);
        Messenger<bool>.AddListener("losePanel", YouLose);
        Messenger.AddListener("gameOverSW", OnShockwaveStop);
        Messenger.AddListener("slideMiddle", OnSlideMiddle);
        Messenger.AddListener("slideStart", OnSlideStart);
        Messenger.AddListener("startSpawn", Timer);
        PhotonNetwork.AddCallbackTarget(this);
    }

    public override void OnDisable()
    {
        // The captured screenshot is released before the listeners are removed.
        GlobalController.instance.screenshot.DestroyScreenshot();
        Messenger<Transform>.RemoveListener("updateDeathCamTarget", UpdateDeathCamTarget);
        Messenger<bool>.RemoveListener("winPanel", YouWin);
        Messenger<bool>.RemoveListener("losePanel", YouLose);
        Messenger.RemoveListener("gameOverSW", OnShockwaveStop);
        Messenger.RemoveListener("slideMiddle", OnSlideMiddle);
        Messenger.RemoveListener("slideStart", OnSlideStart);
        Messenger.RemoveListener("startSpawn", Timer);
        PhotonNetwork.RemoveCallbackTarget(this);
    }
}
