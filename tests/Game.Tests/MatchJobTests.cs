/*
 * Drives whole matches through the simulated engine. The constructor registers the boot globals,
 * the Load, Arena and MultiReset scene builders and the hero resource, and each test then loads a
 * scene and advances time. BuildArena is an instance method that rewires mm, rh, emotes, cam and
 * bot every time the arena loads, so after a reload these fields point at the new scene's
 * components. Online cases join a one-player Photon room first and play the rival through RPCs;
 * offline cases load scenes directly. Shared static state is reset at construction and cleared
 * again in Dispose.
 */
using System.Collections.Generic;
using System.Reflection;
using Cinemachine;
using Managers;
using Photon.Pun;
using Ragdoll.HealthSystem;
using Ragdoll.Settings;
using Ragdoll.Targets;
using Ragdoll.Upgrades;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions.Managers;
using Xunit;

// A match from the Load scene to the results: the build list holds Menu, Load, the arena "Arena"
// and MultiReset, each built as its scene holds it; the hero prefab "Man" is in Resources.
public class MatchJobTests : System.IDisposable
{
    /// <summary>
    /// BuildArena fills these on each arena load, and the tests read them after Play or StartMatch.
    /// </summary>
    LevelSettings settings;
    MultiplayerManager mm;
    ResultsHandler rh;
    Emotes emotes;
    CameraGroupSetup cam;
    Target bot;
    /// <summary>
    /// BuildArena reads this when it builds the arena, so a test must set it before the scene
    /// loads.
    /// </summary>
    bool camDistance;

    /// <summary>
    /// Writes a field by reflection, public or not, to wire private serialized references.
    /// </summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// The active flag is set before AddComponent, so on an inactive object the component's Awake
    /// waits until the object is activated.
    /// </summary>
    static T Add<T>(string name, bool active = true) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(active);
        return go.AddComponent<T>();
    }

    static SLayout Layout(string name, bool active = true) => Add<SLayout>(name, active);

    public MatchJobTests()
    {
        // Reset comes first and Dispose second, so handlers left by an earlier test are gone
        // before these scenes subscribe.
        Engine.Reset();
        Dispose();
        Person.Player.LocalPlayerInstance = null;
        StaticSettings.IsThisGameThisBot = false;
        StaticSettings.IsGameStarted = false;
        // Fresh asset instances replace the singletons, so Energy, matchData, the ad counters and
        // the upgrades start from their defaults in every test.
        PlayerGlobalSettings.Instance = ScriptableObject.CreateInstance<PlayerGlobalSettings>();
        DailyQuestData.Instance = ScriptableObject.CreateInstance<DailyQuestData>();
        UpgradesData.Instance = ScriptableObject.CreateInstance<UpgradesData>();
        // The settings the boot ships (the upgrade catalogue and bot templates), with shorter waits and this test's arena.
        settings = Boot.LoadSettings(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Data"));
        // These are shortened waits, and the timings asserted below are set against them; for
        // example, the 5 s roundTime makes the round timer read 4 one second in.
        settings.delayBeforeSceneLoad = 1;
        settings.timeToLoadSingle = 2;
        settings.roundTime = 5;
        settings.botLevels = ScriptableObject.CreateInstance<BotLevels>();
        // Both the bot levels and the PvP pack list only "Arena", so every launch path ends in the
        // scene this class builds.
        settings.botLevels.levelNames = new List<string> { "Arena" };
        settings.pvpLevels = ScriptableObject.CreateInstance<LevelPack>();
        settings.pvpLevels.sceneNames = new[] { "Arena" };
        Engine.Build(() =>
        {
            var global = Add<GlobalController>("Global");
            global.gameSettings = settings;
            global.screenshot = global.gameObject.AddComponent<Screenshot>();
            global.achievements = ScriptableObject.CreateInstance<AchievementListData>();
            Add<AudioManager>("Audio");
            Add<PlayFabStats>("PlayFab");
            Add<Ragdoll.Roulette.RouletteModManager>("Roulette");
        });
        Engine.AddScene("Menu");
        Engine.AddScene("Load", BuildLoad);
        Engine.AddScene("Arena", BuildArena);
        Engine.AddScene("MultiReset", () =>
        {
            var restart = Add<MultiRestart>("Restart");
            Set(restart, "fader", Fader());
        });
        // Registered as the resource "Man". The match spawns it as the local hero, and the camera
        // test finds its copy as "Man(Clone)".
        Engine.AddResource("Man", Hero());
    }

    // Engine.Reset destroys without OnDisable/OnDestroy: the static subscriptions of this test's
    // objects are dropped here so they reach no other test.
    public void Dispose()
    {
        // Clears every Messenger listener, including the "startSpawn" handler a test adds, and the
        // launch callback LevelManager.onPlayGame.
        Messenger.eventTable.Clear();
        LevelManager.onPlayGame = null;
    }

    // ---- scenes ----

    static void BuildLoad()
    {
        // Launcher and AvatarManager each sit on an object with a PhotonView. The avatar images
        // are private fields, hence Set.
        var launcher = Add<PhotonView>("Launcher").gameObject.AddComponent<Launcher>();
        launcher.settings = ScriptableObject.CreateInstance<ServerSettings>();
        var avatars = Add<PhotonView>("Avatars").gameObject.AddComponent<AvatarManager>();
        Set(avatars, "leftAvatar", Add<Image>("Left"));
        Set(avatars, "rightAvatar", Add<Image>("Right"));
    }

    /// <summary>
    /// MultiRestart and the results handler both use this. Its fadeTime of 0.2 s is well under the
    /// one-second runs that follow scene changes in the tests.
    /// </summary>
    static FaderToLevel Fader()
    {
        var fader = Add<FaderToLevel>("Fader");
        fader.fadeTime = 0.2f;
        fader.raycaster = fader.gameObject.AddComponent<GraphicRaycaster>();
        fader.fill = Add<Image>("Fill");
        fader.image = new GameObject("Cover");
        new GameObject("Background").AddComponent<SLayout>().transform.SetParent(fader.image.transform);
        return fader;
    }

    // The hero as its prefab holds it: the ragdoll root with its view, target, HUD mark and the
    // Player script (its touch control stays off in a test).
    static GameObject Hero()
    {
        var hero = Engine.Prefab("Man");
        hero.AddComponent<PhotonView>();
        var target = hero.AddComponent<Target>();
        target.type = CharacterType.Player;
        var player = hero.AddComponent<Person.Player>();
        player.current = target;
        player.enabled = false;
        AddMark(hero.transform);
        return hero;
    }

    /// <summary>
    /// Each fighter carries a Mark child whose target points back at the fighter's root; both the
    /// hero and the bot get one.
    /// </summary>
    static void AddMark(Transform fighter)
    {
        var mark = new GameObject("Mark").AddComponent<SpriteRenderer>().gameObject.AddComponent<Mark>();
        mark.target = fighter;
        mark.transform.SetParent(fighter);
    }

    /// <summary>
    /// A health bar with all five images set. The HUD takes one for the left side and one for each
    /// rival on the right.
    /// </summary>
    static HealthUI HealthBar() => new HealthUI
    {
        fillImage = Add<Image>("Fill"), fillGBImage = Add<Image>("FillBG"), healthIcon = Add<Image>("Icon"),
        win1Icon = Add<Image>("Win1"), win2Icon = Add<Image>("Win2"),
    };

    void BuildArena()
    {
        // The bot stands at x = 5, the same place as the right spawn point, and its position
        // drives the distance case of the camera test.
        bot = Add<Target>("Bot");
        bot.type = CharacterType.Bot;
        bot.gameObject.AddComponent<Health>().current = bot;
        AddMark(bot.transform);
        bot.transform.position = new Vector3(5, 0, 0);

        var group = Add<CinemachineTargetGroup>("TargetGroup");
        // The group starts with the level centre alone at weight 1. Fighters are added after it,
        // as the order checked in the camera test shows.
        group.m_Targets = new[] { new CinemachineTargetGroup.Target { target = new GameObject("LevelCenter").transform, weight = 1 } };
        cam = group.gameObject.AddComponent<CameraGroupSetup>();
        cam.localPlayerWeight = 2;
        // Exactly one mode is on: either every fighter is added, or fighters are added only while
        // within distance 20.
        cam.addAllPlayers = !camDistance;
        cam.checkDistance = camDistance;
        cam.distance = 20;
        Add<InputSelector>("Input").panels = new GameObject[0];
        new GameObject("Pooler").AddComponent<ObjectPooler>().itemsToPool = new List<ObjectPoolItem>
            { new ObjectPoolItem { pooledObject = Engine.Prefab("Bombs"), pooledAmount = 1 } };
        Add<LevelSettingInfo>("LevelInfo");
        var shop = Add<BuyCoinsEnergy>("EnergyShop");
        shop.blocker = new GameObject("Blocker");
        shop.energyPanel = Layout("EnergyPanel");
        shop.bloodAnim = shop.gameObject.AddComponent<Animator>();
        shop.left = new BuyEnergyButtonSetup { buyButton = Add<Button>("Buy1") };
        shop.middle = new BuyEnergyButtonSetup { buyButton = Add<Button>("Buy2") };
        shop.right = new BuyEnergyButtonSetup { buyButton = Add<Button>("Buy3") };

        var match = Add<PhotonView>("Match").gameObject;
        // The match object stays inactive while every field of MultiplayerManager and
        // ResultsHandler is assigned. Their Awake and OnEnable therefore run only at the
        // SetActive(true) below, once the wiring is complete.
        match.SetActive(false);
        mm = match.AddComponent<MultiplayerManager>();
        rh = match.AddComponent<ResultsHandler>();
        // Spawn points sit at x = -5 and x = 5, and the local hero is expected at the left one.
        mm.left = new GameObject("LeftPoint").transform;
        mm.left.position = new Vector3(-5, 0, 0);
        mm.right = new GameObject("RightPoint").transform;
        mm.right.position = new Vector3(5, 0, 0);
        mm.ping = new GameObject("Ping");
        mm.inputBlocker = new GameObject("Blocker");
        mm.raycaster = Add<GraphicRaycaster>("Raycaster");
        mm.counter = Add<Text>("Counter");
        mm.clock = new GameObject("Clock");
        mm.results = rh;

        rh.endAnim = Add<Animator>("EndAnim");
        rh.fader = Fader();
        rh.screenshotThumb = Add<Image>("Thumb");
        rh.gameCam = Add<Camera>("GameCam");
        rh.settingsCanvas = Add<Canvas>("SettingsCanvas");
        rh.suddenDeath = new[] { Engine.Prefab("Bombs") };
        // Renamed so that its spawned copy can be found as "Bombs(Clone)" in the sudden-death
        // test.
        rh.suddenDeath[0].name = "Bombs";
        rh.ppLayer = Add<PostProcessLayer>("PP");
        rh.ppVolume = rh.ppLayer.gameObject.AddComponent<PostProcessVolume>();
        rh.ppEnableTime = 1;
        rh.timeScaleTime = 0.5f;
        rh.endTimeScale = 0.2f;
        rh.achievements = Add<AchievementList>("Achievements");
        rh.achievements.panel = new GameObject("AchPanel");
        rh.coinsHandle = Add<CoinsHandler>("Coins");
        rh.coinsHandle.coinsText = Add<Text>("CoinsText");
        rh.timeChecker = Add<EnergyHandler>("Energy");
        rh.timeChecker.currentEnergy = new Text[0];
        rh.timeChecker.noInternet = new GameObject("NoInternet");
        rh.rankBadge = Add<RankBadge>("Rank");
        rh.rankBadge.rankText = Add<Text>("RankText");
        rh.rankBadge.starsText = Add<Text>("Stars");
        rh.rankBadge.anim = rh.rankBadge.gameObject.AddComponent<Animator>();
        rh.winUI = new UISetup { aura = Engine.Prefab("WinAura") };
        rh.loseUI = new UISetup { aura = Engine.Prefab("LoseAura") };
        rh.UIBG = new[] { Add<Image>("BG") };
        rh.UIheader = Add<Image>("Header");
        rh.UIplatform = Add<Image>("Platform");
        rh.auraPos = new GameObject("AuraPos").transform;
        rh.gameSettings = new GameObject("SettingsButton");
        // Created inactive, like its three banners, so its Awake waits until something activates
        // it.
        var menu = Add<GameSettingsMenu>("SettingsMenu", false);
        menu.settingsBanner = Layout("SettingsBanner", false);
        menu.achievementsBanner = Layout("AchBanner", false);
        menu.questsBaner = Layout("QuestsBanner", false);
        rh.settingsScript = menu;
        rh.charPosition = new GameObject("CharPos").transform;
        var endHero = Engine.Prefab("Man");
        endHero.AddComponent<Animator>();
        rh.characters = new[] { endHero };
        rh.sideButtons = new GameObject("Side");
        rh.slidePanel = new GameObject("Slide");
        rh.pointsNum = Add<Text>("Points");
        rh.underCoinsPoints = Add<Text>("UnderCoins");
        rh.endGameCamera = Add<Camera>("EndCam");
        rh.gameOverCanvas = Add<Canvas>("GameOver");
        rh.chest = new GameObject("Chest");
        rh.coins = new GameObject("CoinsPlate");
        rh.rightPanelСoinsText = Add<Text>("RightCoins");
        rh.mpStatusText = Add<Text>("Status");
        rh.mainBut = Add<Button>("Home");
        rh.nextButton = Add<Button>("Next");
        rh.chestBanChest = new GameObject("BannerChest");
        rh.chestBanChest.AddComponent<Animator>();
        rh.chestBanner = Layout("ChestBanner");
        rh.buttons = new GameObject("Buttons");
        Layout("ClaimLayout").transform.SetParent(rh.buttons.transform);
        rh.chestOpenButton = Add<Button>("OpenChest");
        rh.claimButton = Add<Button>("Claim");
        rh.claim2Button = Add<Button>("Claim2");
        rh.addCoins = new GameObject("AddCoins").AddComponent<ParticleSystem>();
        // timerText is private, so the test sets it here and reads it later through Get.
        Set(rh, "timerText", Add<Text>("Timer"));
        match.SetActive(true);
        // The HUD starts after the match has spawned the hero.
        var hdm = rh.hdm = Add<HealthDamageManager>("HUD");
        hdm.leftHealth = HealthBar();
        hdm.rightHealths = new List<HealthUI> { HealthBar() };
        hdm.VipFrameLeft = Add<Image>("Vip");

        emotes = Add<Emotes>("Emotes");
        emotes.gameObject.AddComponent<PhotonView>();
        emotes.animTime = 0.2f;
        emotes.height = 100;
        emotes.bodyOffset = new Vector2(0, 2);
        emotes.center = Layout("Center");
        emotes.down = Layout("Down");
        emotes.emoteLeft = Icon("EmoteLeft");
        emotes.emoteRight = Icon("EmoteRight");
        emotes.buttons = new[] { EmoteButton("Laugh"), EmoteButton("Angry") };
    }

    static GameObject Icon(string name)
    {
        var go = new GameObject(name);
        go.AddComponent<SpriteRenderer>();
        var icon = go.AddComponent<EmoteIcon>();
        icon.animTime = 0.2f;
        icon.emoteLiveTime = 1;
        // Icons start hidden; the emote test expects only the sender's icon to turn on.
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Each button gets an Image, whose raycastTarget the emote test watches, and an EventTrigger
    /// that the test presses. The sprite's name is what the shown icon is checked against.
    /// </summary>
    static EmoteButton EmoteButton(string name)
    {
        var b = new EmoteButton { sl = Layout(name) };
        b.im = b.sl.gameObject.AddComponent<Image>();
        b.trigger = b.sl.gameObject.AddComponent<EventTrigger>();
        b.icon = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        b.icon.name = name;
        return b;
    }

    /// <summary>
    /// The active scene's name, used to follow scene changes.
    /// </summary>
    static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>
    /// Fails when any logged line contains "Exception", and lists those lines as the failure
    /// message.
    /// </summary>
    static void NoErrors() => Assert.True(!Engine.Log.Exists(l => l.Contains("Exception")), string.Join("\n", Engine.Log.FindAll(l => l.Contains("Exception"))));

    // Goes online as the launcher does: connected, in a room of one as actor 1 and master.
    static void JoinRoom()
    {
        PhotonNetwork.ConnectUsingSettings();
        Engine.Step();
        PhotonNetwork.CreateRoom(null);
        Engine.Step();
    }

    // ---- Launch ----

    [Theory]
    [InlineData(1, true, false, 1.1f)]   // single player: the level SceneManager picks, at once
    [InlineData(2, true, true, 3.5f)]    // PvP: nobody joins, a bot match after timeToLoadSingle
    [InlineData(5, false, true, 1.1f)]   // no internet: a bot match at once
    public void LaunchPlaysTheModeFromOnPlayGame(int mode, bool online, bool pvp, float seconds)
    {
        // Only the no-internet row turns reachability off.
        if (!online) Engine.SetReachability(NetworkReachability.NotReachable);
        SceneManager.LoadScene("Load");
        Engine.Step();
        // By now the Load scene's launcher has set onPlayGame, and calling it with the mode hands
        // the launch over. One step later the scene is still Load.
        LevelManager.onPlayGame(mode);
        Engine.Step();
        Assert.Equal("Load", Scene);

        // 1.1 s is just past the delayBeforeSceneLoad of 1. The PvP row's 3.5 s also covers the
        // timeToLoadSingle of 2 while no rival joins.
        Engine.Run(seconds);

        Assert.Equal("Arena", Scene);
        Assert.Equal(pvp, PlayerGlobalSettings.Instance.isFromPvp);
        // Every row ends in a bot match, PvP included, and none of them stays connected.
        Assert.True(StaticSettings.IsThisGameThisBot);
        // The bot takes the shipped template of a new player's bot level.
        Assert.Equal(2f, UpgradesData.Instance.GetUpgradeData(WeaponType.Pistol, false).Damage);
        Assert.False(PhotonNetwork.IsConnected);
        NoErrors();
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void BackCancelsTheLaunch(bool online)
    {
        SceneManager.LoadScene("Load");
        Engine.Step();
        // Mode 2 is the PvP launch that connects; mode 1 is single player.
        LevelManager.onPlayGame(online ? 2 : 1);
        Engine.Step();

        // Back is pressed one step after the launch, before any level has loaded.
        Object.FindObjectOfType<Launcher>().BackButton();
        Engine.Run(2);

        Assert.Equal("Menu", Scene);
        Assert.False(PhotonNetwork.IsConnected);
        NoErrors();
    }

    // ---- Match start ----

    void Play(bool online)
    {
        // Online, the test connects, creates a room and loads through PhotonNetwork; offline, it
        // does a plain scene load. The step afterwards lets the new scene begin.
        if (online)
        {
            JoinRoom();
            PhotonNetwork.LoadLevel("Arena");
        }
        else SceneManager.LoadScene("Arena");
        Engine.Step();
    }

    // The rival's client reports its scene loaded, as its Loaded RPC arrives here.
    void RivalLoaded() => PhotonView.Get(mm).RPC("Loaded", RpcTarget.All, 2);

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void MatchStartSpawnsTheHeroAndCountsDown(bool online)
    {
        bool started = false;
        Play(online);
        // Subscribed after the arena has loaded; Dispose clears it.
        Messenger.AddListener("startSpawn", () => started = true);
        Engine.Step();

        var hero = Person.Player.LocalPlayerInstance;
        Assert.Equal(new Vector3(-5, 0, 0), hero.transform.position);
        // Online, the hero is owned by actor 1, the room's creator; offline, its view does not
        // report actor 1.
        Assert.Equal(online, PhotonView.Get(hero).OwnerActorNr == 1);
        Assert.True(mm.inputBlocker.activeSelf);
        if (online)
        {
            // With the rival silent, four seconds pass without the spawn event. The countdown
            // waits for the rival's Loaded RPC from actor 2.
            Engine.Run(4);
            Assert.False(started);
            RivalLoaded();
        }
        // The countdown reads 3, then 1 after 2.1 s, and ends about a second later: roughly three
        // seconds in all.
        Assert.Equal("3", mm.counter.text);
        Engine.Run(2.1f);
        Assert.Equal("1", mm.counter.text);
        Engine.Run(1.1f);

        Assert.True(started);
        Assert.False(mm.inputBlocker.activeSelf);
        // IsGameStarted ends true offline and false online.
        Assert.Equal(!online, StaticSettings.IsGameStarted);
        NoErrors();
    }

    // ---- Rounds ----

    void StartMatch(bool online)
    {
        Play(online);
        if (online) RivalLoaded();
        // 3.2 s clears the three-second countdown, so the round clock is running when StartMatch
        // returns.
        Engine.Run(3.2f);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void RoundTimerEndsInSuddenDeath(bool online)
    {
        StartMatch(online);
        Engine.Run(1);
        // roundTime 5 minus the one second just run gives 4.
        Assert.Equal("4", ((Text)Get(rh, "timerText")).text);
        Assert.False(rh.ppLayer.enabled);

        // 4.1 more seconds pass the end of the 5 s round: the timer reads 0, an active
        // Bombs(Clone) exists, and post-processing is on.
        Engine.Run(4.1f);

        Assert.Equal("0", ((Text)Get(rh, "timerText")).text);
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Bombs(Clone)" && t.gameObject.activeSelf);
        Assert.True(rh.ppLayer.enabled);
        Engine.Run(1);
        // With ppEnableTime 1, one more second brings the volume weight to full.
        Assert.True(rh.ppVolume.weight >= 1f);
        NoErrors();
    }

    static object Get(object target, string field) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);

    // The round ends: slow motion, then the end animation reaches its middle.
    void EndRound(bool win, bool online)
    {
        // The win or lose panel event ends the round locally. Online, AddWinCount for actor 2 with
        // !win records the rival's side of the same result.
        Messenger<bool>.Broadcast(win ? "winPanel" : "losePanel", false);
        if (online) PhotonView.Get(rh).RPC("AddWinCount", RpcTarget.AllViaServer, 2, !win);
        // Five seconds of slow motion pass before the slide panel is checked.
        Engine.Run(5);
        Assert.True(rh.slidePanel.activeSelf);
        Messenger.Broadcast("slideMiddle");
    }

    [Theory]
    [InlineData(true, false)]
    [InlineData(false, false)]
    [InlineData(true, true)]
    [InlineData(false, true)]
    public void ARoundCountsAndTheNextRoundReloadsTheLevel(bool win, bool online)
    {
        var loaded = new List<string>();
        StartMatch(online);
        var first = mm;
        // Subscribed after StartMatch, so only the loads caused by the round's end are recorded.
        SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.name);

        EndRound(win, online);
        Engine.Run(1);

        // Online, the next round passes through MultiReset first; offline, the arena reloads
        // directly.
        Assert.Equal(online ? new[] { "MultiReset", "Arena" } : new[] { "Arena" }, loaded);
        // mm now refers to the reloaded arena's manager, which BuildArena rebuilt.
        Assert.NotEqual(first, mm);
        // matchData index 1 counts the player's wins and index 2 the losses, as the win and lose
        // rows show. One round adds 30 match points, and time scale is back to 1.
        Assert.Equal(1, PlayerGlobalSettings.Instance.matchData[win ? 1 : 2]);
        Assert.Equal(30, PlayerGlobalSettings.Instance.matchPoints);
        Assert.Equal(1f, Time.timeScale);
        NoErrors();
    }

    // ---- Results ----

    // The last round of a match at one win each: the results screen shows the match's points.
    void LastRound(bool win, bool pvp)
    {
        // One win each plus 70 points. The final round adds 30, which makes the 100 the results
        // screen shows.
        PlayerGlobalSettings.Instance.matchData[1] = 1;
        PlayerGlobalSettings.Instance.matchData[2] = 1;
        PlayerGlobalSettings.Instance.matchPoints = 70;
        PlayerGlobalSettings.Instance.isFromPvp = pvp;
        // A full bar, as the menu leaves it once the game has logged in.
        PlayerGlobalSettings.Instance.TimeEnergy = System.DateTime.MaxValue;
        StartMatch(false);
        EndRound(win, false);
        Engine.Step();
    }

    [Theory]
    [InlineData(true, false, false, 100)]
    [InlineData(false, true, true, 200)]
    public void ResultsShowThePointsAndPayTheCoins(bool win, bool pvp, bool twice, int paid)
    {
        LastRound(win, pvp);

        Assert.True(rh.gameOverCanvas.gameObject.activeSelf);
        Assert.Equal("100 金币!", rh.pointsNum.text);
        Assert.Equal(win ? 1 : 0, PlayFabStats.instance.GetStatistic(StatName.wins));
        Assert.Equal(pvp ? 1 : 0, PlayFabStats.instance.GetStatistic(StatName.multiPlay));
        // From a full bar, a win leaves Energy at 5 and a loss takes one away, down to 4. Only a
        // loss raises the roulette's losesCount.
        Assert.Equal(win ? 5 : 4, PlayerGlobalSettings.Instance.Energy);
        Assert.Equal(win ? 0 : 1, ((Ragdoll.Roulette.EnergyData)Get(Ragdoll.Roulette.RouletteModManager.instance, "energyData")).losesCount);
        Assert.False(rh.buttons.activeSelf);
        // The buttons stay hidden until the "gameOverSW" event.
        Messenger.Broadcast("gameOverSW");
        Assert.True(rh.buttons.activeSelf);

        // Claim pays the 100 points once and Claim2 pays double, 200. Within five seconds either
        // one disables the claim button and shows the coin plate.
        if (twice) rh.Claim2(); else rh.Claim();
        Engine.Run(5);

        Assert.Equal(paid, PlayerGlobalSettings.Instance.Points);
        Assert.False(rh.claimButton.interactable);
        Assert.True(rh.coins.activeSelf);
        NoErrors();
    }

    // Ads after a match: a warm-up of 5 matches, then only wins count, PvE and PvP apart.
    [Theory]
    [InlineData(3, true, false, 4, 0)]
    [InlineData(6, true, false, 7, 0)]
    [InlineData(6, false, false, 6, 0)]
    [InlineData(6, true, true, 6, 1)]
    public void TheAdCountersCountFinishedMatches(int before, bool win, bool pvp, int pve, int pvpCount)
    {
        // Traces: a warm-up win takes 3 to 4; a PvE win after warm-up takes 6 to 7; a loss leaves
        // 6 at 6; a PvP win keeps the PvE count at 6 and takes the PvP count from 0 to 1. The
        // banner shows in every row.
        PlayerGlobalSettings.Instance.WinCountForAds = before;
        LastRound(win, pvp);

        Assert.Equal(pve, PlayerGlobalSettings.Instance.WinCountForAds);
        Assert.Equal(pvpCount, PlayerGlobalSettings.Instance.WinCountForAdsPvP);
        Assert.True(AdsModel.Instance.BannerShown);
    }

    [Theory]
    [InlineData(0, false, "Arena")]  // no energy: the energy shop, no next match
    [InlineData(3, false, "Arena")]  // single player: the next level SceneManager picks
    [InlineData(3, true, "Load")]    // a bot match in place of PvP: matchmaking again
    public void NextNeedsEnergy(int energy, bool pvp, string next)
    {
        var loaded = new List<string>();
        LastRound(true, pvp);
        // Energy is set after the round ends, so the outcome of Next depends on it alone.
        PlayerGlobalSettings.Instance.Energy = energy;
        PlayerGlobalSettings.Instance.CustomMenu = 5;
        SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.name);

        rh.Next();
        Engine.Run(1);

        // With energy, exactly one scene loads: the arena for single player, or Load when a bot
        // match replaced PvP. With none, nothing loads and the shop's energy panel opens.
        Assert.Equal(energy > 0 ? new[] { next } : new string[0], loaded);
        // The ?. comparison counts a missing shop as a closed panel.
        Assert.Equal(energy == 0, Object.FindObjectOfType<BuyCoinsEnergy>()?.energyPanel.gameObject.activeSelf == true);
        NoErrors();
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void HomeLeavesForTheMenu(bool online)
    {
        StartMatch(online);
        // ExitGame mid-round goes to Menu and disconnects in both modes.
        rh.ExitGame();
        Engine.Run(1);

        Assert.Equal("Menu", Scene);
        Assert.False(PhotonNetwork.IsConnected);
        NoErrors();
    }

    [Theory]
    [InlineData(true, "I won a ragdoll fight!")]
    [InlineData(false, "I lost a ragdoll fight")]
    public void ShareSharesTheResult(bool win, string text)
    {
        LastRound(win, false);
        // The first Share records nothing. Only the second, after a step, shows the text, which is
        // checked by how it starts.
        rh.Share();
        Assert.Empty(VoxelBusters.NativePlugins.NPBinding.Sharing.Shown);

        rh.Share();
        Engine.Step();

        Assert.StartsWith(text, VoxelBusters.NativePlugins.NPBinding.Sharing.Shown[^1].Text);
        NoErrors();
    }

    // ---- Emotes ----

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AnEmoteShowsOverTheSendersHead(bool online)
    {
        StartMatch(online);
        // The resting height of center. OpenAll lowers it by the emote height of 100 and turns on
        // the buttons' raycasts.
        float top = emotes.center.position.y;
        emotes.OpenAll();
        Engine.Run(0.3f);
        Assert.Equal(top - 100, emotes.center.position.y);
        Assert.True(emotes.buttons[1].im.raycastTarget);

        // Pressing button 1 sends the Angry emote.
        emotes.buttons[1].trigger.OnPointerDown(new PointerEventData(null));
        Engine.Run(0.5f);

        // The sender is the local player on the left, so the left icon shows and the right one
        // stays hidden.
        var icon = emotes.emoteLeft;
        Assert.True(icon.activeSelf);
        Assert.False(emotes.emoteRight.activeSelf);
        Assert.Equal("Angry", icon.GetComponent<SpriteRenderer>().sprite.name);
        // The icon sits at the hero's position plus the bodyOffset (0, 2), at full scale. The
        // panel has risen back to its resting height with raycasts off.
        Assert.Equal(Person.Player.LocalPlayerInstance.transform.position + new Vector3(0, 2, 0), icon.transform.position);
        Assert.Equal(Vector3.one, icon.transform.localScale);
        Assert.Equal(top, emotes.center.position.y);
        Assert.False(emotes.buttons[1].im.raycastTarget);
        // The taunt statistic counts only in the online run.
        Assert.Equal(online ? 1 : 0, PlayFabStats.instance.GetStatistic(StatName.taunt));
        // 1.5 s later the icon, with emoteLiveTime 1, is hidden again.
        Engine.Run(1.5f);
        Assert.False(icon.activeSelf);
        NoErrors();
    }

    // ---- Camera ----

    [Theory]
    [InlineData(false)]  // every fighter joins the group
    [InlineData(true)]   // the rival joins only within the distance
    public void TheCameraFollowsThePlayerAndAddsTheOthers(bool byDistance)
    {
        // Set before StartMatch so that BuildArena picks this camera mode.
        camDistance = byDistance;
        StartMatch(false);
        var group = cam.GetComponent<CinemachineTargetGroup>();

        // The order is the level centre, then the hero's copy, then the bot; the hero gets
        // localPlayerWeight 2.
        Assert.Equal(new[] { "LevelCenter", "Man(Clone)", "Bot" }, System.Array.ConvertAll(group.m_Targets, t => t.target.name));
        Assert.Equal(new[] { 1f, 2f, 1f }, System.Array.ConvertAll(group.m_Targets, t => t.weight));
        if (byDistance)
        {
            // The hero is at x = -5. With the bot at 30 the gap is 35, beyond distance 20, so the
            // bot drops out; back at 5 the gap is 10 and the bot is added again.
            bot.transform.position = new Vector3(30, 0, 0);
            Engine.Step();
            Assert.Equal(new[] { 1f, 2f }, System.Array.ConvertAll(group.m_Targets, t => t.weight));
            bot.transform.position = new Vector3(5, 0, 0);
            Engine.Step();
            Assert.Equal(new[] { 1f, 2f, 1f }, System.Array.ConvertAll(group.m_Targets, t => t.weight));
        }
        NoErrors();
    }

    [Theory]
    [InlineData(0.2f, 6f)]
    [InlineData(1f, 10f)]
    public void SmoothZoomEasesTowardsTheLensSize(float speed, float size)
    {
        // Built outside any scene; the zoom is driven directly through its pipeline callback.
        var vcam = Add<CinemachineVirtualCamera>("Vcam");
        var zoom = vcam.gameObject.AddComponent<CinemachineSmoothZoom>();
        zoom.lerpSpeed = speed;
        var state = new CameraState { Lens = new LensSettings { OrthographicSize = 5 } };
        // With a delta time of -1, the size stays at 5.
        zoom.InvokePostPipelineStageCallback(vcam, CinemachineCore.Stage.Body, ref state, -1);
        Assert.Equal(5f, state.Lens.OrthographicSize);

        state.Lens.OrthographicSize = 10;
        // The Aim stage leaves the lens alone, even after the size jumps to 10.
        zoom.InvokePostPipelineStageCallback(vcam, CinemachineCore.Stage.Aim, ref state, Engine.FrameTime);
        Assert.Equal(10f, state.Lens.OrthographicSize);
        // One Body call with a frame time eases the size from 5 toward 10. Speed 0.2 gives 6, a
        // fifth of the way, and speed 1 reaches 10; targetSize holds the same value.
        zoom.InvokePostPipelineStageCallback(vcam, CinemachineCore.Stage.Body, ref state, Engine.FrameTime);

        Assert.Equal(size, state.Lens.OrthographicSize, 3);
        Assert.Equal(size, zoom.targetSize, 3);
    }
}
