/*
 * Drives the menu flows through the simulated engine. Boot resets the engine, registers the Menu,
 * Load and Level builders and the boot globals, lets a test adjust PlayerGlobalSettings and saves
 * it; each test then loads a scene and clicks buttons. The scene builders store what they create
 * in static fields, so each load refreshes those fields for the test that follows. What a click
 * saved is read back through a fresh PlayerGlobalSettings or DailyQuestData instance, or through
 * LoadManager. The upgrade tests use either the shipped catalogue or the one Catalogue builds, and
 * check prices, shop values and bot upgrades.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Photon.Pun;
using Ragdoll.Boosts;
using Ragdoll.Menu;
using Ragdoll.Upgrades;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.UI.Extensions.CharacterStore;
using UnityEngine.UI.Extensions.Managers;
using Xunit;
using Object = UnityEngine.Object;

// The menu's jobs from their entries: the play buttons, the hero store, the settings panel, the
// achievement and quest panels, and the upgrade prices and bot upgrades they rest on.
public class MenuJobTests : IDisposable
{
    /// <summary>
    /// Static so the static scene builders can set them. Each scene load overwrites the fields it
    /// builds and leaves the rest as they were.
    /// </summary>
    static GameSettingsMenu gsm;
    static GameSettings gs;
    static MenuButtons buttons;
    static StoreCharacters store;
    static Launcher launcher;
    static InputSelector selector;
    static ResultsHandler results;

    /// <summary>
    /// Sets a field by reflection, public or not, to wire private serialized references.
    /// </summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(target, value);

    /// <summary>
    /// A bare object, optionally parented; Ui&lt;T&gt; adds one component to it.
    /// </summary>
    static GameObject Ui(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent);
        return go;
    }

    static T Ui<T>(string name, Transform parent = null) where T : Component => Ui(name, parent).AddComponent<T>();
    static Sprite Sprite() => UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
    /// <summary>
    /// Goes through Button.OnPointerClick, which ignores the click unless the button is active and
    /// interactable.
    /// </summary>
    static void Click(Button button) => button.OnPointerClick(new PointerEventData(null));

    // Engine.Reset runs no OnDestroy: the static events let go of this test's menu, store and Launcher.
    public void Dispose() => ClearEvents();

    /// <summary>
    /// Both are static events: onPlayGame, and the private static OnIndexChange of
    /// ScrollPositionController, which is set to null by reflection.
    /// </summary>
    static void ClearEvents()
    {
        LevelManager.onPlayGame = null;
        typeof(ScrollPositionController).GetField("OnIndexChange", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    // The boot scene's globals: GlobalController with its assets, the audio and the stats.
    static void Boot(Action<PlayerGlobalSettings> player = null, Func<LevelSettings> settings = null)
    {
        // The engine is reset and the events cleared first, so no scene or handler from an earlier
        // test survives; the scenes are registered before the globals are built.
        Engine.Reset();
        ClearEvents();
        Engine.AddScene("Boot");
        Engine.AddScene("Menu", MenuScene);
        Engine.AddScene("Load", LoadScene);
        Engine.AddScene("Level", LevelScene);
        var achievements = ScriptableObject.CreateInstance<AchievementListData>();
        Engine.Build(() =>
        {
            var global = Ui<GlobalController>("Global");
            // When given, the settings factory replaces the shipped settings; Upgrades uses it to
            // swap in a different catalogue.
            global.gameSettings = settings?.Invoke() ?? Settings();
            global.achievements = achievements;
            global.dailyQuest = ScriptableObject.CreateInstance<DailyQuestList>();
            Ui<AudioManager>("Audio");
            Ui<PlayFabStats>("Stats").achievements = achievements;
        });
        // The player hook runs on the fresh settings, and the result is then saved to the default
        // path.
        player?.Invoke(PlayerGlobalSettings.Instance);
        PlayerGlobalSettings.Instance.SaveToDefaultPath();
    }

    // The settings the boot loads from host/Data.
    static LevelSettings Settings() => global::Boot.LoadSettings(Path.Combine(AppContext.BaseDirectory, "Data"));

    /// <summary>
    /// One step after the load lets the new scene begin before the test acts.
    /// </summary>
    static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Engine.Step();
    }

    /// <summary>
    /// Builds the menu, keeps its MenuButtons and store in the statics, and builds the fader and
    /// the settings panels alongside.
    /// </summary>
    static void MenuScene()
    {
        var menu = Ui<Menu>("Menu");
        buttons = Ui<MenuButtons>("MenuButtons");
        buttons.playSingle = Ui<Button>("PlaySingle");
        buttons.playOnline = Ui<Button>("PlayOnline");
        buttons.openStore = Ui<Button>("OpenStore");
        buttons.closeStore = Ui<Button>("CloseStore");
        buttons.bonus = Ui<Button>("Bonus");
        menu.Settings = Slide("SettingsButton");
        menu.Quests = Slide("QuestsButton");
        menu.Achievements = Slide("AchievementsButton");
        menu.characterStoreBackButton = Slide("StoreBack");
        // buttons, bonusPanel and energyUI are private on Menu, hence Set.
        Set(menu, "buttons", buttons);
        Set(menu, "bonusPanel", Ui("BonusPanel"));
        Set(menu, "energyUI", Ui("EnergyUI"));
        Fader();
        Ui<CoinsHandler>("Coins").coinsText = Ui<Text>("CoinsText");
        Ui<SoulsHandler>("Souls").soulsText = Ui<Text>("SoulsText");
        menu.store = store = Store();
        Panels();
    }

    static SlideButton Slide(string name)
    {
        var go = Ui(name);
        go.AddComponent<SLayout>();
        return go.AddComponent<SlideButton>();
    }

    /// <summary>
    /// The fade image carries an SLayout next to its Image.
    /// </summary>
    static FaderToLevel Fader()
    {
        var fader = Ui<FaderToLevel>("Fader");
        fader.gameObject.AddComponent<Canvas>();
        fader.raycaster = Ui<GraphicRaycaster>("Raycaster");
        fader.image = Ui("FadeImage");
        fader.image.AddComponent<Image>();
        fader.image.AddComponent<SLayout>();
        fader.fill = Ui<Image>("Fill");
        return fader;
    }

    // The "Load" scene: Launcher with its view, and the avatars.
    static void LoadScene()
    {
        var go = Ui("Launcher");
        go.AddComponent<PhotonView>();
        launcher = go.AddComponent<Launcher>();
        launcher.settings = ScriptableObject.CreateInstance<ServerSettings>();
        var avatars = Ui<PhotonView>("Avatars").gameObject.AddComponent<AvatarManager>();
        Set(avatars, "leftAvatar", Ui<Image>("Left"));
        Set(avatars, "rightAvatar", Ui<Image>("Right"));
    }

    // An offline level's settings, controls and results (only the part the settings use).
    static void LevelScene()
    {
        // One panel per InputType, in enum order, so a panel's index equals the control type's
        // value.
        selector = Ui<InputSelector>("Input");
        selector.panels = Enum.GetValues(typeof(InputType)).Cast<InputType>().Select(t => Ui(t + "Panel")).ToArray();
        var energy = Ui<EnergyHandler>("Energy");
        energy.currentEnergy = new Text[0];
        energy.noInternet = Ui("EnergyNoInternet");
        var go = Ui("Results");
        results = go.AddComponent<ResultsHandler>();
        // Disabled, with only its fader wired.
        results.enabled = false;
        results.fader = Fader();
        Panels();
    }

    // The hero store: Man (owned, chosen), Joker (owned), Thanos (50 souls, epic), Leia (2 videos),
    // Rick (a Facebook visit).
    static StoreCharacters Store()
    {
        // The cell prefab for CellMaker, with the Image it shows a hero in.
        var cell = Engine.Prefab("Cell").AddComponent<CharacterCell>();
        cell.img = cell.gameObject.AddComponent<Image>();
        var content = Ui<RectTransform>("Content");
        var scroll = Ui<ScrollRect>("Scroll");
        scroll.content = content;
        scroll.vertical = false;
        // The controller moves the horizontal scroll. The store tests drive it either by moving
        // the content or through SetScrollPosition.
        Ui<ScrollPositionController>("ScrollController").scroll = scroll;
        var maker = Ui<CellMaker>("Cells");
        maker.cellPrefab = cell;
        maker.content = content;
        // The order of the list fixes each hero's index from 0 to 4, and the store tests pick
        // heroes by that index.
        maker.all.Add(Hero(HeroType.Man, true, true));
        maker.all.Add(Hero(HeroType.Joker, true, false));
        maker.all.Add(Hero(HeroType.Thanos, false, false, h => { h.storeData.souls = 50; h.data.isSpecial = true; }));
        maker.all.Add(Hero(HeroType.Leia, false, false, h => h.storeData.ads = 2));
        maker.all.Add(Hero(HeroType.Rick, false, false, h => { h.storeData.forFacebook = true; h.storeData.link = "http://localhost/rick"; }));

        var s = Ui<StoreCharacters>("Store");
        s.maker = maker;
        s.buttonPoints = Ui<Button>("Points");
        s.buttonsSouls = Ui<Button>("Souls");
        s.buttonAds = Ui<Button>("Ads");
        s.buttonFacebook = Ui<Button>("Facebook");
        s.buttonInstagram = Ui<Button>("Instagram");
        s.buttonPlay = Ui<Button>("Play");
        s.buttonPointText = Ui<Text>("PointsPrice");
        s.buttonSoulsText = Ui<Text>("SoulsPrice");
        s.WinInRoulette = Ui<Image>("Roulette");
        s.GetInDailyGift = Ui<Image>("Gift");
        // animatedCharacters, logos, adsButtonText and filedBarForAdsButton are private, so they
        // are set by reflection; the tests read logos and adsButtonText back the same way.
        Set(s, "animatedCharacters", Ui("Heroes"));
        Set(s, "logos", new CharNames { Logo = Ui<Image>("Logo"), LogoTitle = Ui<Text>("LogoTitle"), epic = Sprite(), normal = Sprite(), logoSprite = Sprite() });
        Set(s, "adsButtonText", Ui<Text>("AdsText"));
        Set(s, "filedBarForAdsButton", Ui<Image>("AdsFill"));
        return s;
    }

    /// <summary>
    /// owned and chosen seed isUnlocked and isSelected, and sale sets the hero's store price or
    /// requirement.
    /// </summary>
    static Character Hero(HeroType type, bool owned, bool chosen, Action<Character> sale = null)
    {
        var data = ScriptableObject.CreateInstance<CharacterObject>();
        data.characterType = type;
        data.isUnlocked = owned;
        data.isSelected = chosen;
        var hero = new Character { data = data, current = Ui(type + "Model") };
        hero.storeData.CharacterName = type.ToString();
        sale?.Invoke(hero);
        return hero;
    }

    /// <summary>
    /// Reads a hero's saved record, keyed by characterType alone.
    /// </summary>
    static CharacterObject Saved(HeroType type)
    {
        var key = ScriptableObject.CreateInstance<CharacterObject>();
        key.characterType = type;
        return LoadManager.LoadCharacterData(key);
    }

    // The settings panel, the achievements and quests panels and their menu buttons.
    static void Panels()
    {
        // Built in both the Menu and Level scenes; each build replaces gs and gsm.
        gs = Ui<GameSettings>("GameSettings");
        gs.sSettings = Ui<SLayout>("SettingsLayout");
        // One toggle per setting, each with on and off sprites that the toggle test checks after a
        // click.
        gs.buttons = new[] { SettingType.music, SettingType.sound, SettingType.vibration }
            .Select(t => new SettingButton { type = t, button = Ui<Button>(t + "Toggle"), image = Ui<Image>(t + "Image"), onSprite = Sprite(), offSprite = Sprite() }).ToArray();
        gs.info = Ui<Button>("Info");
        gs.flee = Ui<Button>("Flee");
        gs.infoBG = Ui<SLayout>("InfoBG");
        gs.infoBG.gameObject.AddComponent<Image>();
        gs.infoBanner = Ui<SLayout>("InfoBanner", gs.infoBG.transform);
        gs.infoText = Ui<Text>("InfoText");
        gs.restoreButton = Ui("Restore");
        gs.normalBG = Sprite();
        gs.selectedBG = Sprite();
        // One input button per InputType. The selected one takes selectedBG and the others take
        // normalBG.
        gs.inputButtons = Enum.GetValues(typeof(InputType)).Cast<InputType>()
            .Select(t => new InputSelectButton { type = t, button = Ui<Button>(t + "Button"), anim = Ui<Animator>(t + "Anim"), image = Ui<Image>(t + "Image") }).ToArray();

        var go = Ui("SettingsMenu");
        // The pooler supplies achievement panels under achPanelsParent.
        var pool = go.AddComponent<UIPooler>();
        gsm = go.AddComponent<GameSettingsMenu>();
        gsm.settings = gs;
        gsm.redButton = Ui("AchRed");
        gsm.questRedButton = Ui("QuestRed");
        gsm.blocker = Ui<SLayout>("Blocker");
        gsm.buttonsToHide = new[] { Ui<SLayout>("HideSettings"), Ui<SLayout>("HideQuests") };
        gsm.hideAnimTime = gsm.scaleAnimTime = 0.2f;
        gsm.settingsBanner = Ui<SLayout>("SettingsBanner");
        // A height of 300: the settings test expects the open banner to rest this far below where
        // it was built.
        gsm.settingsBanner.height = 300;
        gsm.achievementsBanner = Ui<SLayout>("AchBanner");
        gsm.achButton = Ui<Button>("AchButton");
        gsm.questsBaner = Ui<SLayout>("QuestBanner");
        gsm.questButton = Ui<Button>("QuestButton");
        gsm.noInternetBanner = Ui<SLayout>("NoInternet");
        gsm.noInternetInner = Ui<SLayout>("NoInternetInner", gsm.noInternetBanner.transform);
        gsm.closeNoInternet = Ui<Button>("CloseNoInternet");
        gsm.achPanelsParent = Ui<RectTransform>("AchList");
        gsm.scroll = Ui<ScrollRect>("AchScroll");
        gsm.scroll.content = Ui<RectTransform>("AchContent");
        gsm.questPanelParent = Ui("QuestList").transform;

        var ach = Engine.Prefab("AchievementPanel").AddComponent<AchievementConstruct>();
        ach.stars = new[] { Ui<Image>("Star1", ach.transform), Ui<Image>("Star2", ach.transform), Ui<Image>("Star3", ach.transform) };
        ach.fill = Ui<Image>("Fill", ach.transform);
        ach.claimButton = Ui<Button>("Claim", ach.transform);
        ach.claimX2Button = Ui<Button>("ClaimX2", ach.transform);
        // The reward per tier is 100, 200 or 300 coins. The achievement test claims tier 1 only,
        // so each panel pays 100.
        ach.coins = new[] { 100, 200, 300 };
        ach.souls = new[] { 0, 0, 5 };
        gsm.achievementPanel = ach.gameObject;
        pool.itemsToPool = new List<UIPoolItem> { new UIPoolItem { pooledObject = ach.gameObject, parent = gsm.achPanelsParent } };

        var quest = Engine.Prefab("QuestPanel").AddComponent<QuestConstruct>();
        quest.description = Ui<Text>("Description", quest.transform);
        quest.progressText = Ui<Text>("Progress", quest.transform);
        quest.fill = Ui<Image>("Fill", quest.transform);
        quest.claimButton = Ui<Button>("Claim", quest.transform);
        quest.claimMoreButton = Ui<Button>("ClaimMore", quest.transform);
        // Claim and ClaimMore each pay 50, which makes 100 in the quest test.
        quest.coinsReward = 50;
        gsm.questPanel = quest.gameObject;
    }

    // ---- start a match from the menu ----

    [Theory]
    [InlineData(false, false)]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void PlayButtonLoadsLoadAndHandsTheModeToLauncher(bool online, bool afterPvpMatch)
    {
        // A WinCountForAdsPvP of 3 shows whether the launch reset the counter.
        Boot(p => { p.isFromPvp = afterPvpMatch; p.WinCountForAdsPvP = 3; });
        Load("Menu");

        Click(online ? buttons.playOnline : buttons.playSingle);
        // One second gets from the click to the Load scene, and 2.1 more let the launcher start
        // the game.
        Engine.Run(1f);
        Assert.Equal("Load", SceneManager.GetActiveScene().name);
        Assert.NotNull(LevelManager.onPlayGame);

        Engine.Run(2.1f);

        // Launcher.StartGame ran with the mode: online it connects, a single match takes the bot's upgrades.
        Assert.Equal(online, PhotonNetwork.IsConnected);
        // Online, the launch clears the PvP ad counter and connects. Single player keeps the count
        // at 3, clears isFromPvp and gives the bot the shipped pistol damage of 2.
        Assert.Equal(online ? 0 : 3, PlayerGlobalSettings.Instance.WinCountForAdsPvP);
        Assert.True(online || !PlayerGlobalSettings.Instance.isFromPvp);
        Assert.Equal(online ? 0f : 2f, UpgradesData.Instance.GetUpgradeData(WeaponType.Pistol, false).Damage);
        // No LevelManager remains after the launch.
        Assert.Null(Object.FindObjectOfType<LevelManager>());
        Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));
    }

    [Fact]
    public void PlayWithoutEnergyLoadsNothing()
    {
        // With no energy, the menu is still the active scene 3.5 s after the click, and no
        // LevelManager exists.
        Boot(p => p.Energy = 0);
        Load("Menu");

        Click(buttons.playSingle);
        Engine.Run(3.5f);

        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.Null(Object.FindObjectOfType<LevelManager>());
        Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));
    }

    // ---- the hero store ----

    [Theory]
    [InlineData(1, "play")]
    [InlineData(2, "souls")]
    [InlineData(3, "ads")]
    [InlineData(4, "facebook")]
    public void StoreButtonsActOnTheHeroShown(int shown, string button)
    {
        Boot(p => p.Souls = 80);
        Load("Menu");
        // shown is the hero's index in the store list: 1 is Joker, 2 Thanos, 3 Leia and 4 Rick.
        var hero = store.maker.all[shown];
        var type = hero.data.characterType;

        Click(buttons.openStore);
        // The player drags the scroll to the hero's cell.
        store.maker.content.GetComponent<RectTransform>().anchoredPosition = new Vector2(-100 * shown, 0);
        Engine.Step();

        var logos = (CharNames)typeof(StoreCharacters).GetField("logos", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(store);
        Assert.Equal(type.ToString(), logos.LogoTitle.text);
        // Thanos, the only isSpecial hero, shows the epic logo; every other hero shows the normal
        // one.
        Assert.Same(hero.data.isSpecial ? logos.epic : logos.normal, logos.Logo.sprite);
        Assert.Equal(Vector3.zero, hero.current.transform.localPosition);
        Assert.Equal(new Vector3(0, 100, 0), store.maker.all[0].current.transform.localPosition);
        switch (button)
        {
            case "play": Click(store.buttonPlay); break;
            case "souls":
                // Thanos costs 50 souls, so from 80 the purchase leaves 30.
                Assert.Equal("50", store.buttonSoulsText.text);
                Click(store.buttonsSouls);
                break;
            case "ads":
                Click(store.buttonAds);
                Engine.Step();
                // After one ad of two, the label reads 1/2 and adsShowed 1 is saved while the hero
                // stays locked; the second ad unlocks it.
                Assert.Equal("1/2", ((Text)typeof(StoreCharacters).GetField("adsButtonText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(store)).text);
                Assert.Equal(1, Saved(type).adsShowed);
                Assert.False(Saved(type).isUnlocked);
                Click(store.buttonAds);
                break;
            case "facebook": Click(store.buttonFacebook); break;
        }
        Engine.Step();

        // Whatever the route, the hero ends saved as unlocked and selected and is the current
        // type, Man is deselected, and Play is shown.
        Assert.True(Saved(type).isUnlocked && Saved(type).isSelected);
        Assert.False(Saved(HeroType.Man).isSelected);
        Assert.Equal(type, PlayerGlobalSettings.Instance.GetCurrentType());
        Assert.True(store.buttonPlay.gameObject.activeSelf);
        Assert.Equal(button == "souls" ? 30 : 80, ScriptableObject.CreateInstance<PlayerGlobalSettings>().Souls);
        // Only the buttonFacebook route opens its link, which the engine log records.
        Assert.Equal(button == "facebook", Engine.Log.Contains("Application.OpenURL: http://localhost/rick"));
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));
    }

    [Fact]
    public void ScrollingOnRewiresTheButtonsForTheNextHero()
    {
        // 20 souls fall short of Thanos's 50.
        Boot(p => p.Souls = 20);
        Load("Menu");
        Click(buttons.openStore);
        var scroll = Object.FindObjectOfType<ScrollPositionController>();

        // Position 2 shows Thanos, who is priced in souls.
        scroll.SetScrollPosition(2);
        Assert.True(store.buttonsSouls.gameObject.activeSelf);
        // Too few souls: Thanos stays locked.
        Click(store.buttonsSouls);
        Assert.False(Saved(HeroType.Thanos).isUnlocked);

        // At Leia only the ads button shows; Play is hidden for a hero that is not owned.
        scroll.SetScrollPosition(3);
        Assert.False(store.buttonsSouls.gameObject.activeSelf);
        Assert.True(store.buttonAds.gameObject.activeSelf);
        Assert.False(store.buttonPlay.gameObject.activeSelf);

        // Back on an owned hero, Play chooses it, not the last one shown.
        scroll.SetScrollPosition(1);
        Click(store.buttonPlay);
        Assert.Equal(HeroType.Joker, PlayerGlobalSettings.Instance.GetCurrentType());
        // The failed purchase kept the 20 souls, and no ad was counted for Leia.
        Assert.Equal(20, PlayerGlobalSettings.Instance.Souls);
        Assert.Equal(0, Saved(HeroType.Leia).adsShowed);
    }

    // ---- settings ----

    [Theory]
    [InlineData("Menu", InputType.moveAndShoot)]
    [InlineData("Level", InputType.joyAndButs)]
    public void SettingsOpenSaveTheControlsAndClose(string scene, InputType controls)
    {
        Boot();
        Load(scene);
        // The open banner's resting y: its built position less its height of 300.
        float restingY = gsm.settingsBanner.position.y - gsm.settingsBanner.height;

        if (scene == "Menu") gsm.OpenSettings(); else gsm.OpenSettingsFromGame();
        Engine.Run(0.5f);
        Assert.True(gsm.settingsBanner.gameObject.activeSelf);
        Assert.Equal(restingY, gsm.settingsBanner.position.y);
        // Opening from a level pauses time and shows the flee button. Opening from the menu leaves
        // time running and flee hidden.
        Assert.Equal(scene == "Menu" ? 1f : 0f, Time.timeScale);
        Assert.Equal(scene != "Menu", gs.flee.gameObject.activeSelf);

        var button = gs.inputButtons.First(b => b.type == controls);
        Click(button.button);
        // A click saves the control type's enum value at once, and a fresh instance reads that
        // value back.
        Assert.Equal((int)controls, ScriptableObject.CreateInstance<PlayerGlobalSettings>().ControlsType);
        Assert.Same(gs.selectedBG, button.image.sprite);
        Assert.All(gs.inputButtons.Where(b => b != button), b => Assert.Same(gs.normalBG, b.image.sprite));
        // In a level, only the chosen control's panel stays active.
        if (selector != null)
            Assert.Equal(new[] { (int)controls }, Enumerable.Range(0, 4).Where(i => selector.panels[i].activeSelf));

        // Escape closes the settings and restores time scale 1.
        Engine.PressKey(KeyCode.Escape);
        Engine.Run(0.5f);
        Assert.False(gsm.settingsBanner.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        // In the menu row, closing records the "flee video" ad; in the level row it does not.
        Assert.Equal(scene == "Menu", AdsModel.Shown.Contains("flee video"));
        Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));
    }

    [Theory]
    [InlineData(SettingType.music)]
    [InlineData(SettingType.sound)]
    [InlineData(SettingType.vibration)]
    public void SettingTogglesSaveTheirFlagAndTheAudioFollows(SettingType type)
    {
        Boot();
        Load("Menu");
        gsm.OpenSettings();
        var toggle = gs.buttons.First(b => b.type == type);
        var audio = AudioManager.instance;
        bool before = toggle.IsOn;

        // The first click flips the flag and the second brings it back. Each click saves the flag
        // and swaps the sprite.
        for (int i = 1; i <= 2; i++)
        {
            Click(toggle.button);
            bool on = i == 1 ? !before : before;
            var saved = ScriptableObject.CreateInstance<PlayerGlobalSettings>();
            Assert.Equal(on, type == SettingType.music ? saved.Music : type == SettingType.sound ? saved.Sound : saved.Vibro);
            Assert.Same(on ? toggle.onSprite : toggle.offSprite, toggle.image.sprite);
            // Music is true while muted; sound and vibration are true while on.
            Assert.Equal(PlayerGlobalSettings.Instance.Music, audio.bgSource.mute);
            // While music is on, the background source keeps playing. With sound off, the UI,
            // effects and shoot sources are all muted.
            if (!PlayerGlobalSettings.Instance.Music)
                Assert.True(audio.bgSource.isPlaying);
            if (!PlayerGlobalSettings.Instance.Sound)
                Assert.True(audio.uiSource.mute && audio.effectsSource.mute && audio.shootSource.mute);
        }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void CreditsOpenAndBackClosesOneLayerAtATime(bool escape)
    {
        Boot();
        Load("Menu");
        gsm.OpenSettings();
        // Info opens the credits over the settings, at full scale, with the app version in its
        // text.
        Click(gs.info);
        Engine.Run(0.3f);
        Assert.True(gs.infoBG.gameObject.activeSelf);
        Assert.Equal(1f, gs.infoBanner.scale);
        Assert.Contains("Version : " + Application.version, gs.infoText.text);

        // Escape and ClosePanels give the same results: each back closes only the topmost layer.
        Action back = escape ? () => Engine.PressKey(KeyCode.Escape) : (Action)gsm.ClosePanels;
        back();
        Engine.Run(0.3f);
        Assert.False(gs.infoBG.gameObject.activeSelf);
        Assert.True(gsm.settingsBanner.gameObject.activeSelf);

        back();
        Engine.Run(0.5f);
        Assert.False(gsm.settingsBanner.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(false, false)]
    [InlineData(true, true)]
    public void FleeAfterTheAdCostsEnergyAndLeaves(bool pvp, bool premium)
    {
        // Fleeing costs one energy, 5 down to 4, but a premium player keeps 5.
        Boot(p => { p.isFromPvp = pvp; p.Premium = premium; });
        Load("Level");
        if (pvp)
        {
            // When connected first, the PvP row's flee disconnects and stays in Level, while the
            // offline row returns to Menu.
            PhotonNetwork.ConnectUsingSettings();
            Engine.Step();
        }
        gsm.OpenSettingsFromGame();
        Engine.Run(0.3f);

        Click(gs.flee);
        Engine.Run(1f);

        Assert.Equal(premium ? 5 : 4, ScriptableObject.CreateInstance<PlayerGlobalSettings>().Energy);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(PhotonNetwork.IsConnected);
        Assert.Equal(pvp ? "Level" : "Menu", SceneManager.GetActiveScene().name);
        Assert.Contains("flee video", AdsModel.Shown);
        Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));
    }

    [Theory]
    [InlineData("Level", false, true)]
    [InlineData("Level", true, false)]
    [InlineData("Menu", false, false)]
    public void LosingFocusOfflineInALevelPauses(string scene, bool online, bool pauses)
    {
        Boot();
        Load(scene);
        if (online)
        {
            PhotonNetwork.ConnectUsingSettings();
            Engine.Step();
        }

        // Delivers the focus loss to every script on the settings object.
        gsm.gameObject.SendMessage("OnApplicationFocus", false);

        // The game pauses and opens the settings only when offline in a level. Online or in the
        // menu, time keeps running.
        Assert.Equal(pauses ? 0f : 1f, Time.timeScale);
        Assert.Equal(pauses, gsm.settingsBanner.gameObject.activeSelf);
    }

    // ---- achievements and daily quests ----

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AchievementsListSortedClaimedLastAndEachClaimPaysOnce(bool doubled)
    {
        // Four states: reached has no tiers but has tier 1; started is tiered with tier 1 reached;
        // none has nothing; done has every tier reached and claimed.
        var reached = new AchievementInfo { t1got = true };
        var started = new AchievementInfo { hasTiers = true, t1got = true };
        var none = new AchievementInfo { hasTiers = true };
        var done = new AchievementInfo { hasTiers = true, t1got = true, t2got = true, t3got = true, t1claimed = true, t2claimed = true, t3claimed = true };
        Boot();
        GlobalController.instance.achievements.achievements.AddRange(new[] { done, none, started, reached });
        Load("Menu");
        // Unclaimed tiers light the red button as soon as the menu loads.
        Assert.True(gsm.redButton.activeSelf);

        gsm.OpenAchievements();
        Engine.Run(0.3f);
        var panels = Enumerable.Range(0, gsm.achPanelsParent.childCount).Select(i => gsm.achPanelsParent.GetChild(i).GetComponent<AchievementConstruct>()).ToList();
        // The claimable entries come first and done comes last, and only the first two claim
        // buttons are interactable.
        Assert.Equal(new[] { reached, started, none, done }, panels.Select(p => p.currentInfo));
        Assert.Equal(new[] { true, true, false, false }, panels.Select(p => p.claimButton.interactable));

        // Each claimable panel is clicked twice but pays once: 2 × 100 = 200, or 400 with the
        // doubled button.
        foreach (var panel in panels.Take(2))
            for (int i = 0; i < 2; i++)
            {
                Click(doubled ? panel.claimX2Button : panel.claimButton);
                Engine.Step();
            }
        Engine.Run(1f);

        Assert.Equal(doubled ? 400 : 200, ScriptableObject.CreateInstance<PlayerGlobalSettings>().Points);
        // Only tier 1 is claimed; started's tier 2 stays open.
        Assert.True(reached.t1claimed && started.t1claimed && !started.t2claimed);
        var saved = ScriptableObject.CreateInstance<AchievementListData>();
        // The claims are saved under "Achievements" in the Save folder. Index 3 is reached, the
        // one added last.
        LoadManager.Load(saved, "Achievements", Application.persistentDataPath + "/Save/");
        Assert.True(saved.achievements[3].t1claimed);
        gsm.CloseAchievements();
        Engine.Run(0.3f);
        // With nothing left to claim the red button goes out, and the banner closes to scale 0.
        Assert.False(gsm.redButton.activeSelf);
        Assert.Equal(0f, gsm.achievementsBanner.scale);
        Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));
    }

    [Fact]
    public void ClosingTheAchievementsBringsTheAchievementAndQuestButtonsBack()
    {
        Boot();
        GlobalController.instance.achievements.achievements.Add(new AchievementInfo { hasTiers = true });
        Load("Menu");

        gsm.OpenAchievements();
        Engine.Run(0.3f);
        // Both buttons hide while the achievements are open, and both come back active and
        // interactable on close.
        Assert.False(gsm.achButton.gameObject.activeSelf || gsm.questButton.gameObject.activeSelf);
        gsm.CloseAchievements();
        Engine.Run(0.3f);

        Assert.True(gsm.achButton.gameObject.activeSelf && gsm.achButton.interactable);
        Assert.True(gsm.questButton.gameObject.activeSelf && gsm.questButton.interactable);
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    public void QuestPanelWaitsForTheTutorialThenListsTodaysQuestsAndPaysOnce(int tutorialsFinished)
    {
        // With fewer than two finished tutorials, the quest panel stays closed and empty.
        Boot(p => { p.TutorialsFinished = tutorialsFinished; p.CustomMenu = 5; });
        GlobalController.instance.dailyQuest.questList.AddRange(new[]
        {
            new QuestInfo { index = 0, stat = DailyStatName.watchAds, count = 3 },
            new QuestInfo { index = 1, stat = DailyStatName.buyChar, count = 2 },
            new QuestInfo { index = 2, stat = DailyStatName.watchAds, count = 1 },
        });
        var quests = DailyQuestData.Instance;
        // questsDay is private, so the test stamps it with today's date through Set.
        Set(quests, "questsDay", DateTime.Now.Date.Ticks);
        // Quest 0 is complete at 3/3 and quest 1 stands at 1/2; quest 2 is not among today's
        // quests.
        quests.todaysQuests = new List<int> { 0, 1 };
        quests.statusList = new List<QuestStatus>
        {
            new QuestStatus { questIndex = 0, stat = DailyStatName.watchAds, needed = 3, progress = 3 },
            new QuestStatus { questIndex = 1, stat = DailyStatName.buyChar, needed = 2, progress = 1 },
        };
        Load("Menu");
        // A finished, unclaimed quest lights the red button.
        Assert.True(gsm.questRedButton.activeSelf);

        gsm.OpenQuests();
        Engine.Run(0.3f);
        var panels = gsm.questPanelParent.GetComponentsInChildren<QuestConstruct>();
        if (tutorialsFinished < 2)
        {
            Assert.False(gsm.questsBaner.gameObject.activeSelf);
            Assert.Empty(panels);
            return;
        }
        Assert.Equal(new[] { "3/3", "1/2" }, panels.Select(p => p.progressText.text));
        Assert.Equal(new[] { true, false }, panels.Select(p => p.claimButton.interactable));

        // Claim twice, then ClaimMore twice: each pays once. The red button stays lit after the
        // first close, while ClaimMore is still open, and goes out after both claims.
        Click(panels[0].claimButton);
        Click(panels[0].claimButton);
        gsm.CloseQuests();
        Assert.True(gsm.questRedButton.activeSelf);
        Click(panels[0].claimMoreButton);
        Engine.Step();
        Click(panels[0].claimMoreButton);
        Engine.Step();
        gsm.CloseQuests();
        Engine.Run(1f);

        Assert.Equal(100, ScriptableObject.CreateInstance<PlayerGlobalSettings>().Points);
        Assert.False(gsm.questRedButton.activeSelf);
        var saved = ScriptableObject.CreateInstance<DailyQuestData>();
        // Both claim flags of quest 0 are saved.
        Assert.True(saved.statusList[0].claimed && saved.statusList[0].claimedMore);
        Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AnEmptyListShowsNoInternetWhichClosesItself(bool achievements)
    {
        // With no achievements or quests listed, opening either one shows the no-internet banner
        // at full scale; the achievement banner stays at scale 0 and the quest banner stays
        // hidden.
        Boot(p => { p.TutorialsFinished = 2; p.CustomMenu = 5; });
        Load("Menu");

        if (achievements) gsm.OpenAchievements(); else gsm.OpenQuests();
        Engine.Run(0.5f);
        Assert.True(gsm.noInternetBanner.gameObject.activeSelf);
        Assert.Equal(1f, gsm.noInternetInner.scale);
        Assert.Equal(0f, gsm.achievementsBanner.scale);
        Assert.False(gsm.questsBaner.gameObject.activeSelf);

        // Two more seconds and the banner has closed itself.
        Engine.Run(2f);
        Assert.False(gsm.noInternetBanner.gameObject.activeSelf);
    }

    // ---- upgrades ----

    static UpgradeSettings Catalogue()
    {
        // A pistol with fire rate 0.5 and a basic shield of 100 hp are the bases the tier fields
        // add to.
        var gun = ScriptableObject.CreateInstance<GunObject>();
        gun.fireRate = 0.5f;
        var bdata = ScriptableObject.CreateInstance<BoostData>();
        bdata.BasicShield.hp = 100;
        var catalogue = ScriptableObject.CreateInstance<UpgradeSettings>();
        // Weapon and shield tiers last 5 levels each. The pistol's rate tiers are -0.1, -0.1 and
        // -0.05, with 5 damage each; the shield's hp tiers are 20, 30 and 50; the jet pack's times
        // are 2, 3 and 4.
        WeaponUpgradeTier WeaponTier(float rate, float damage) => new WeaponUpgradeTier { levelsToEndTier = 5, fields = new List<WeaponUpgradeFieldData> { new WeaponUpgradeFieldData { field = WeaponUpgradeField.rate, value = rate }, new WeaponUpgradeFieldData { field = WeaponUpgradeField.damage, value = damage } } };
        ShieldUpgradeTier ShieldTier(float hp) => new ShieldUpgradeTier { levelsToEndTier = 5, fields = new List<ShieldUpgradeFieldData> { new ShieldUpgradeFieldData { field = ShieldUpgradeField.hp, value = hp } } };
        BonusUpgradeTier BonusTier(float time) => new BonusUpgradeTier { fields = new List<BonusUpgradeFieldData> { new BonusUpgradeFieldData { field = BonusUpgradeField.time, value = time } } };
        // Weapon and shield share the 200-coin, 10-soul info, and the bot list is empty.
        var info = new UpgradeMenuInfo { coinPrice = 200, soulsPrice = 10 };
        catalogue.weaponUpgrades = new[] { new WeaponUpgradeSetting { type = WeaponType.Pistol, properties = new WeaponStartProperties { gunAsset = gun }, tier1 = WeaponTier(-0.1f, 5), tier2 = WeaponTier(-0.1f, 5), tier3 = WeaponTier(-0.05f, 5), info = info } };
        catalogue.shieldUpgrades = new[] { new ShieldUpgradeSetting { type = ShieldType.basic, bdata = bdata, tier1 = ShieldTier(20), tier2 = ShieldTier(30), tier3 = ShieldTier(50), info = info } };
        catalogue.bonusUpgrades = new[] { new BonusUpgradeSetting { type = BonusType.jetPack, tier1 = BonusTier(2), tier2 = BonusTier(3), tier3 = BonusTier(4) } };
        catalogue.botUpgrades = new List<BotUpgradeTemplate>();
        return catalogue;
    }

    // The catalogue the boot ships, or the one given.
    static UpgradeSettings Upgrades(Func<UpgradeSettings> catalogue = null)
    {
        // Boots with the shipped settings, swapping in the given catalogue when there is one, and
        // returns the catalogue GlobalController holds.
        Boot(settings: () =>
        {
            var settings = Settings();
            if (catalogue != null) settings.upgradeSettings = catalogue();
            return settings;
        });
        return GlobalController.instance.gameSettings.upgradeSettings;
    }

    /// <summary>
    /// Builds data from JSON text; here it makes shield records with a given type, tier, level or
    /// hp.
    /// </summary>
    static T Json<T>(string json) => JsonConvert.DeserializeObject<T>(json);

    // Each weapon and shield of the shipped catalogue has a price; levels and tiers bought add to it.
    [Theory]
    [InlineData(0, 2, 300, 15)]
    [InlineData(1, 1, 700, 30)]
    [InlineData(2, 0, 1100, 30)]
    [InlineData(3, 0, int.MaxValue, 30)]
    public void UpgradePricesGrowWithTheTierAndAMaxedOneStaysOutOfReach(int tier, int level, int coins, int souls)
    {
        // Every weapon and shield type in the shipped catalogue must have both prices above 0.
        var catalogue = Upgrades();
        foreach (WeaponType type in Enum.GetValues(typeof(WeaponType)))
            Assert.True(catalogue.GetUpgradeSettings(type).GetCoinPrice() > 0 && catalogue.GetUpgradeSettings(type).GetSoulsPrice() > 0, type + " has no price");
        foreach (ShieldType type in Enum.GetValues(typeof(ShieldType)))
            Assert.True(catalogue.GetUpgradeSettings(type).GetCoinPrice() > 0 && catalogue.GetUpgradeSettings(type).GetSoulsPrice() > 0, type + " has no price");
        var weapon = UpgradesData.Instance.GetUpgradeData(WeaponType.Pistol, true);
        weapon.currentTier = tier;
        weapon.level = level;
        var shields = UpgradesData.Instance.localPlayer.shieldUpgrades;
        // The basic shield's record is replaced by one with the same tier and level as the pistol.
        shields[shields.FindIndex(x => x.type == ShieldType.basic)] = Json<ShieldUpgradeData>($"{{\"type\":{(int)ShieldType.basic},\"currentTier\":{tier},\"level\":{level}}}");

        // Pistol traces: tier 0 level 2 costs 300 coins and 15 souls; tier 1 level 1 costs 700 and
        // 30; tier 2 level 0 costs 1100 and 30; tier 3 is maxed at int.MaxValue coins.
        Assert.Equal(coins, catalogue.GetUpgradeSettings(WeaponType.Pistol).GetCoinPrice());
        Assert.Equal(souls, catalogue.GetUpgradeSettings(WeaponType.Pistol).GetSoulsPrice());
        // The shield starts 200 coins and 10 souls above the pistol.
        Assert.Equal(tier < 3 ? coins + 200 : coins, catalogue.GetUpgradeSettings(ShieldType.basic).GetCoinPrice());
        // A maxed shield shares the pistol's int.MaxValue and does not add 200, while its souls
        // stay 10 above the pistol's in every row.
        Assert.Equal(souls + 10, catalogue.GetUpgradeSettings(ShieldType.basic).GetSoulsPrice());
    }

    [Theory]
    [InlineData(-0.05f, 2f, 0.5f, true)]
    [InlineData(-0.1f, 2.5f, 1f, false)]
    public void ShopShowsTheTierValueItsFillAndWhetherTheTierIsFull(float rateBought, float shownRate, float fill, bool canUpgrade)
    {
        var catalogue = Upgrades(Catalogue);
        var weapon = UpgradesData.Instance.GetUpgradeData(WeaponType.Pistol, true);
        // A bought rate of -0.05 is half of tier 1's -0.1, so the fill is 0.5. A rate of -0.1
        // fills the tier, and a full tier takes no more rate.
        weapon.Rate = rateBought;
        var shields = UpgradesData.Instance.localPlayer.shieldUpgrades;
        // The shield is at tier index 1, whose hp field adds 30. An hp of 35 is 15 past tier 1's
        // 20, a fill of 0.5; an hp of 50 fills it.
        shields[shields.FindIndex(x => x.type == ShieldType.basic)] = Json<ShieldUpgradeData>($"{{\"type\":{(int)ShieldType.basic},\"hp\":{(canUpgrade ? 35 : 50)},\"currentTier\":1}}");

        var rate = catalogue.GetUpgradeSettings(WeaponType.Pistol).GetShopUpgradeValue(WeaponUpgradeField.rate, 0);
        Assert.Equal(shownRate, rate.value, 3);
        Assert.Equal(fill, rate.targetLevel, 3);
        Assert.Equal(canUpgrade, weapon.CanUpgradeField(WeaponUpgradeField.rate));
        var hp = catalogue.GetUpgradeSettings(ShieldType.basic).GetShopUpgradeValue(ShieldUpgradeField.hp, 1);
        Assert.Equal(canUpgrade ? 120f : 150f, hp.value, 3);
        Assert.Equal(fill, hp.targetLevel, 3);
        // For the jet pack, the end value of tier index 1 is its second tier's 3. Anti-gravity is
        // absent from the catalogue, so it gives 0.
        Assert.Equal(3f, catalogue.GetTierEndValue(BonusType.jetPack, BonusUpgradeField.time, 1));
        Assert.Equal(0f, catalogue.GetTierEndValue(BonusType.antiGrav, BonusUpgradeField.time, 1));
    }

    // A new player's bots (level 0) take the shipped template; a level without one leaves the bot none.
    [Theory]
    [InlineData(0, 2f, 20f)]
    [InlineData(7, 0f, 0f)]
    public void BotUpgradesAreTheTemplateOfItsLevelOrNone(int botLevel, float pistolDamage, float shieldHp)
    {
        Upgrades();
        // SetBotUpgrades runs once at the default level and again after botLevel changes, so the
        // values asserted come from the second call.
        UpgradesData.Instance.SetBotUpgrades();
        PlayerGlobalSettings.Instance.botLevel = botLevel;

        UpgradesData.Instance.SetBotUpgrades();

        // Level 0 gives pistol damage 2 and shield hp 20. Level 7 has no template, so both are 0.
        Assert.Equal(pistolDamage, UpgradesData.Instance.GetUpgradeData(WeaponType.Pistol, false).Damage);
        Assert.Equal(shieldHp, UpgradesData.Instance.GetUpgradeData(ShieldType.basic, false).Hp);
        // The local player's shield stays at 0 hp.
        Assert.Equal(0f, UpgradesData.Instance.GetUpgradeData(ShieldType.basic, true).Hp);
        // The bot keeps one shield record for each ShieldType.
        Assert.Equal(Enum.GetValues(typeof(ShieldType)).Length, UpgradesData.Instance.otherPlayer.shieldUpgrades.Count);
    }
}
