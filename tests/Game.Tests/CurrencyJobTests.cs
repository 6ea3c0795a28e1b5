/*
 * Drives the menu's currency code through Engine and checks each balance in three places: the HUD
 * text, PlayerGlobalSettings.Instance, and what a fresh settings instance reads back from the
 * save. Menu writes the start balances, builds the menu scene inside Engine.Build and steps one
 * frame, so every action below runs after the components have started. EnergyShop, Offers and
 * BuyFromTheShop add their own objects through Menu's callbacks. Every test starts with
 * Engine.Reset, so the shared fields always point at the scene the last Menu call built. A refusal
 * for lack of funds shows up as the MiniBank banner becoming active.
 */
using System;
using System.Linq;
using System.Reflection;
using DailyReward;
using GiftsTransitions;
using PlayFab;
using Ragdoll.Settings;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityEngine.UI.Extensions.CharacterStore;
using Xunit;
using Object = UnityEngine.Object;

// Coins, souls, energy, the energy shop, the cheat menu, level packs, the timed offers and the real-money shop.
public class CurrencyJobTests
{
    /// <summary>
    /// Set inside Menu's build callback and replaced on every Menu call, so they always belong to
    /// the current scene.
    /// </summary>
    CoinsHandler coins;
    SoulsHandler souls;
    EnergyHandler energy;
    /// <summary>
    /// The MiniBank banner that is handed to MiniBank below; the tests read its activeSelf to tell
    /// whether a change was refused.
    /// </summary>
    SLayout bank;

    // Sets an inspector field, private ones of a base class too, as the scene file would.
    static void Set(object target, string field, object value)
    {
        // The search climbs through base types because GetField with NonPublic does not return
        // private fields declared on a base class.
        var type = target.GetType();
        while (type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) == null) type = type.BaseType;
        type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>
    /// Each component gets its own GameObject named after its role, so GameObject.Find can locate
    /// it later, as Timer and the shop tests do.
    /// </summary>
    static T Add<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

    static Button Button(string name)
    {
        var button = Add<Button>(name);
        button.gameObject.AddComponent<Text>();
        return button;
    }

    /// <summary>
    /// Calls the Button's pointer-click handler directly; UnityEngine.UI.Button then fires onClick
    /// only when it is active and interactable, so a disabled shop button ignores the click.
    /// </summary>
    static void Click(Button button) => button.OnPointerClick(new PointerEventData(null));

    // What the next start reads back.
    static PlayerGlobalSettings Saved() => ScriptableObject.CreateInstance<PlayerGlobalSettings>();

    // The menu's balances and their handlers, the MiniBank banner, and the energy counter; the start values are saved.
    // PlayFabStats logs in as at the boot: the answer comes with the first frame.
    void Menu(int points = 100, int soulsOwned = 10, int energyOwned = 5, Action<EnergyHandler> energySetup = null, Action more = null)
    {
        // A fresh instance replaces whatever the previous test left in the static singleton;
        // anything a test must change in the settings therefore has to be written after this line,
        // which is why the setup callbacks do it.
        PlayerGlobalSettings.Instance = ScriptableObject.CreateInstance<PlayerGlobalSettings>();
        PlayerGlobalSettings.Instance.CustomMenu = 5;
        PlayerGlobalSettings.Instance.Points = points;
        PlayerGlobalSettings.Instance.Souls = soulsOwned;
        PlayerGlobalSettings.Instance.Energy = energyOwned;
        // The balances are saved before the build so that components reading the save at start see
        // them. It also means Saved() returns the start values when a change is refused.
        PlayerGlobalSettings.Instance.SaveToDefaultPath();
        DailyQuestData.Instance = ScriptableObject.CreateInstance<DailyQuestData>();
        // The scene objects are created inside Engine.Build, and the Engine.Step at the end of
        // Menu gives them their first frame.
        Engine.Build(() =>
        {
            var global = Add<GlobalController>("GlobalController");
            global.gameSettings = ScriptableObject.CreateInstance<LevelSettings>();
            // Both count-ups take 0.5 s. The coin test looks at 0.25 s to catch the count halfway,
            // and again at 0.75 s, after it has ended.
            global.gameSettings.coinAnimationTime = global.gameSettings.soulAnimationTime = 0.5f;
            Add<AudioManager>("AudioManager");
            Add<PlayFabStats>("PlayFabStats");
            coins = Add<CoinsHandler>("Coins");
            coins.coinsText = Add<Text>("CoinsText");
            souls = Add<SoulsHandler>("Souls");
            souls.soulsText = Add<Text>("SoulsText");
            var miniBank = Add<MiniBank>("MiniBank");
            // The same SLayout goes into the field bank and into MiniBank's private banner field,
            // so the test watches the very object MiniBank shows.
            Set(miniBank, "banner", bank = Add<SLayout>("MiniBankBanner"));
            Set(miniBank, "shopButton", Button("ToShop"));
            Set(miniBank, "closeButton", Button("Close"));
            energy = Add<EnergyHandler>("Energy");
            energy.noInternet = new GameObject("NoInternet");
            energy.currentEnergy = new[] { Add<Text>("EnergyText") };
            energy.timeToEnergy = Add<Text>("EnergyTimer");
            energySetup?.Invoke(energy);
            more?.Invoke();
        });
        // One frame lets the components start and, as the comment above says, delivers the PlayFab
        // login answer.
        Engine.Step();
    }

    /// <summary>
    /// Any log line containing "Exception" fails the test, which catches errors thrown inside
    /// engine callbacks that would never reach xUnit.
    /// </summary>
    static void NoErrors() => Assert.Empty(Engine.Log.Where(line => line.Contains("Exception")));

    /// <summary>
    /// From 100 coins: +50 gives 150, and −100 lands exactly on 0, which is allowed. −101 would go
    /// below zero, so the balance stays at 100 and the MiniBank opens, whether the change is
    /// animated or plain.
    /// </summary>
    [Theory]
    [InlineData(true, 50, 150, false)]
    [InlineData(false, -100, 0, false)]
    [InlineData(true, -101, 100, true)]
    [InlineData(false, -101, 100, true)]
    public void CoinChangesAreSavedAndCountedOnTheHudOrRefusedBelowZero(bool animated, int change, int expected, bool refused)
    {
        Engine.Reset();
        Menu();

        if (animated) coins.AddCoinsAnimation(change);
        else coins.AddCoins(change);
        Engine.Run(0.25f);
        // The count-up is halfway while the new balance is already saved.
        Assert.Equal(animated && !refused, coins.coinsText.text != expected.ToString());
        // 0.25 + 0.5 = 0.75 s, which is past the 0.5 s coinAnimationTime, so the text has reached
        // its final value.
        Engine.Run(0.5f);

        Assert.Equal(expected.ToString(), coins.coinsText.text);
        Assert.Equal(expected, PlayerGlobalSettings.Instance.Points);
        Assert.Equal(expected, Saved().Points);
        Assert.Equal(refused, bank.gameObject.activeSelf);
        NoErrors();
    }

    /// <summary>
    /// From 10 souls: +200 gives 210, −10 gives 0, and −11 is refused, leaving 10. Unlike coins, a
    /// refused plain change leaves the MiniBank closed.
    /// </summary>
    [Theory]
    [InlineData(true, 200, 210, false)]
    [InlineData(false, -10, 0, false)]
    [InlineData(true, -11, 10, true)]
    [InlineData(false, -11, 10, false)]
    public void SoulChangesAreSavedAndCountedOnTheHudOrRefusedBelowZero(bool animated, int change, int expected, bool bankOpens)
    {
        Engine.Reset();
        Menu();

        if (animated) souls.AddSoulsAnimation(change);
        else souls.AddSouls(change);
        // 1 s is well past the 0.5 s soulAnimationTime.
        Engine.Run(1f);

        Assert.Equal(expected.ToString(), souls.soulsText.text);
        Assert.Equal(expected, Saved().Souls);
        // Only the animated change opens the MiniBank; the plain one just plays the not-enough sound.
        Assert.Equal(bankOpens, bank.gameObject.activeSelf);
        NoErrors();
    }

    // Back after 17 minutes at one point per 5: three points, the 2 minutes left carry on; a full bar stops the clock.
    // Premium ends once the server time passes its end. Without a network the game's login fails: energy stays.
    [Theory]
    [InlineData(1, 4, -1, false, true)]
    [InlineData(3, 5, 1, true, true)]
    [InlineData(1, 1, 1, true, false)]
    public void OnStartEnergyRegeneratesOnServerTimeAndPremiumExpires(int energyBefore, int energyAfter, int premiumDaysLeft, bool premiumAfter, bool network)
    {
        // Rows: at 1 energy after 17 minutes away, three points bring it to 4 and the expired
        // premium ends. At 3 energy the bar fills at 5 and premium with a day left stays. Offline,
        // the login fails and energy and premium are left as saved. Reachability is set before
        // Menu so that the boot login already sees no network.
        Engine.Reset();
        if (!network) Engine.SetReachability(NetworkReachability.NotReachable);
        // 17 minutes at 5 minutes a point makes 3 whole points, with 2 minutes left over.
        DateTime away = DateTime.Now.AddMinutes(-17);
        Menu(energyOwned: energyBefore, energySetup: e =>
        {
            // The timestamps are written here rather than before Menu, because Menu replaces
            // PlayerGlobalSettings.Instance before the build. checkOnStart makes the handler do
            // the catch-up on its first frame.
            e.checkOnStart = true;
            PlayerGlobalSettings.Instance.TimeEnergy = away;
            PlayerGlobalSettings.Instance.Premium = true;
            PlayerGlobalSettings.Instance.PremiumTime = DateTime.Now.AddDays(premiumDaysLeft);
        });
        // A further frame after the one in Menu, which brought the login answer.
        Engine.Step();

        var saved = Saved();
        Assert.Equal(energyAfter, saved.Energy);
        Assert.Equal(energyAfter.ToString(), energy.currentEnergy[0].text);
        Assert.Equal(network, PlayFabClientAPI.IsClientLoggedIn());
        // Below a full bar the clock moves forward 5 minutes for each point granted: 1 → 4 moves
        // it from away to away + 15 minutes, so the 2 spare minutes keep counting. A full bar
        // parks the clock at DateTime.MaxValue.
        Assert.Equal(energyAfter < 5 ? away.AddMinutes(5 * (energyAfter - energyBefore)) : DateTime.MaxValue, PlayerGlobalSettings.Instance.TimeEnergy);
        Assert.Equal(premiumAfter, PlayerGlobalSettings.Instance.Premium);
    }

    /// <summary>
    /// With energy at 4, a point takes 300 s. After 200.5 s, 99.5 s are left and show as 01:39.
    /// After 300 s the point is added, energy reaches 5, and the full bar shows 00:00.
    /// </summary>
    [Theory]
    [InlineData(200.5, "01:39", 4)]
    [InlineData(300, "00:00", 5)]
    public void TheEnergyCountdownShowsTheTimeLeftAndAddsAPointWhenItEnds(double elapsedSeconds, string shown, int energyAfter)
    {
        Engine.Reset();
        Menu(energyOwned: 4, energySetup: e =>
        {
            // onUpdate makes the handler run its countdown every frame.
            e.onUpdate = true;
            PlayerGlobalSettings.Instance.TimeEnergy = DateTime.Now.AddSeconds(-elapsedSeconds);
        });
        // 0.1 s is enough for the countdown to run without changing the displayed minute and
        // second.
        Engine.Run(0.1f);

        Assert.Equal(shown, energy.timeToEnergy.text);
        Assert.Equal(energyAfter, Saved().Energy);
        Assert.Equal(energyAfter.ToString(), energy.currentEnergy[0].text);
    }

    /// <summary>
    /// Bought energy is clamped at 8: 6 + 5 gives 8, and 8 + 1 stays at 8. Roulette and daily
    /// rewards ignore the cap, so 6 + 5 gives 11.
    /// </summary>
    [Theory]
    [InlineData(false, 6, 5, 8)]
    [InlineData(false, 8, 1, 8)]
    [InlineData(true, 6, 5, 11)]
    public void BoughtEnergyStopsAt8AndRewardsAreUncapped(bool reward, int before, int amount, int after)
    {
        Engine.Reset();
        Menu(energyOwned: before);

        if (reward) energy.AddEnergyRouletteAndDaily(amount);
        else energy.AddEnergyFixed(amount);

        Assert.Equal(after, Saved().Energy);
        Assert.Equal(after.ToString(), energy.currentEnergy[0].text);
    }

    // Fleeing costs a point unless Premium; leaving a full bar starts the refill clock at server time.
    [Theory]
    [InlineData(false, 5, 4)]
    [InlineData(true, 5, 5)]
    [InlineData(false, 3, 2)]
    public void FleeingCostsEnergyExceptForPremium(bool premium, int before, int after)
    {
        // Rows: without premium, a full 5 drops to 4 and 3 drops to 2; with premium, 5 stays at 5.
        Engine.Reset();
        Menu(energyOwned: before);
        PlayerGlobalSettings.Instance.Premium = premium;
        // Written after Menu so it is not overwritten. MaxValue marks a parked clock, so any other
        // value after fleeing comes from the full-bar rule.
        PlayerGlobalSettings.Instance.TimeEnergy = DateTime.MaxValue;

        energy.SetFleeEnergy();
        // A frame so the change reaches the save.
        Engine.Step();

        Assert.Equal(after, Saved().Energy);
        DateTime clock = PlayerGlobalSettings.Instance.TimeEnergy;
        // Only leaving a full bar restarts the clock, and it restarts at the current time; the 5 s
        // tolerance covers the time spent in between.
        if (before == 5 && after == 4) Assert.True(Math.Abs((DateTime.Now - clock).TotalSeconds) < 5);
        else Assert.Equal(DateTime.MaxValue, clock);
    }

    /// <summary>
    /// Set by EnergyShop's callback. Its buttons keep their settings across Menu calls only within
    /// one test.
    /// </summary>
    BuyCoinsEnergy shop;

    /// <summary>
    /// The menu plus the energy shop, with three offers: 3 energy for 50 coins, 1 for 20 souls, and
    /// 1 for a video. The shop is opened, and 0.5 s passes for its panel to show.
    /// </summary>
    void EnergyShop(int energyOwned, int soulsOwned = 10)
    {
        Menu(soulsOwned: soulsOwned, energyOwned: energyOwned, more: () =>
        {
            shop = Add<BuyCoinsEnergy>("EnergyShop");
            shop.blocker = new GameObject("Blocker");
            shop.energyPanel = Add<SLayout>("EnergyPanel");
            shop.bloodAnim = Add<Animator>("Blood");
            shop.energyAdd = new ParticleSystem[0];
            shop.left = new BuyEnergyButtonSetup { type = BuyEnergyButtonType.coins, priceInt = 50, energyAmountInt = 3, buyButton = Button("ForCoins") };
            shop.middle = new BuyEnergyButtonSetup { type = BuyEnergyButtonType.souls, priceInt = 20, energyAmountInt = 1, buyButton = Button("ForSouls") };
            shop.right = new BuyEnergyButtonSetup { type = BuyEnergyButtonType.video, energyAmountInt = 1, buyButton = Button("ForVideo") };
        });
        shop.OpenEnergy();
        Engine.Run(0.5f);
    }

    /// <summary>
    /// From 2 energy, 100 coins and 10 souls: coins buy 3, giving 5 energy and 50 coins. 20 souls
    /// is more than the 10 owned, so that buy is refused and the MiniBank opens. The video adds 1
    /// for free.
    /// </summary>
    [Theory]
    [InlineData("ForCoins", 5, 50, false)]
    [InlineData("ForSouls", 2, 100, true)]
    [InlineData("ForVideo", 3, 100, false)]
    public void TheEnergyShopButtonsBuyEnergyOrRefuseWhatIsNotAffordable(string button, int energyAfter, int points, bool refused)
    {
        Engine.Reset();
        EnergyShop(2);
        Assert.True(shop.energyPanel.gameObject.activeSelf);
        // With the default reachability the no-internet notice stays hidden.
        Assert.False(energy.noInternet.activeSelf);

        Click(GameObject.Find(button).GetComponent<Button>());
        Engine.Run(1f);

        var saved = Saved();
        Assert.Equal(energyAfter, saved.Energy);
        Assert.Equal(points, saved.Points);
        Assert.Equal(10, saved.Souls);
        Assert.Equal(refused, bank.gameObject.activeSelf);
        // Reaching a full 5 disables the coin button; below 5 it stays clickable.
        Assert.Equal(energyAfter < 5, shop.left.buyButton.interactable);
        NoErrors();
    }

    [Fact]
    public void TheEnergyShopButtonsAreEnabledAgainOnceEnergyDrops()
    {
        Engine.Reset();
        // At 5 energy every buy button starts disabled; 30 souls is enough for the 20-soul offer.
        EnergyShop(5, soulsOwned: 30);
        Assert.False(shop.middle.buyButton.interactable);
        shop.CloseEnergy();

        // Fleeing drops energy to 4. Reopening the shop then enables the buttons again, so the
        // click buys 1 energy (back to 5) for 20 souls (30 → 10).
        energy.SetFleeEnergy();
        shop.OpenEnergy();
        Click(shop.middle.buyButton);
        Engine.Run(1f);

        Assert.Equal(5, Saved().Energy);
        Assert.Equal(10, Saved().Souls);
    }

    [Fact]
    public void TheCheatMenuShowsOnlyWhenCheatsAreOnAndAddsSoulsAndRanks()
    {
        Engine.Reset();
        // The flag is static and outlives the test, so it is off before Menu builds the scene, and
        // the assertion expects the cheat button hidden on the first frame.
        StaticSettings.UseCheatForTest = false;
        SoulsCheatButton cheat = null;
        Text stars = null, rank = null;
        Button open = null;
        Menu(more: () =>
        {
            cheat = Add<SoulsCheatButton>("Cheats");
            Set(cheat, "cheatMenu", new GameObject("CheatMenu"));
            Set(cheat, "button", open = Button("OpenCheats"));
            Set(cheat, "rankText", stars = Add<Text>("Stars"));
            Set(cheat, "realRankText", rank = Add<Text>("Rank"));
        });
        Assert.False(open.gameObject.activeSelf);

        StaticSettings.UseCheatForTest = true;
        // The button appears a frame after the flag changes, so the visibility follows the flag
        // while the menu runs.
        Engine.Step();
        Assert.True(open.gameObject.activeSelf);

        cheat.OpenCheatMenu();
        // 10 souls + 200 = 210. Then two rank-ups and one rank-down leave both texts at 1.
        cheat.GetTwoHandredSouls();
        cheat.AddRank();
        cheat.AddRank();
        cheat.DescreaseRank();
        Engine.Run(1f);
        // Turned off again so later tests don't start with cheats on.
        StaticSettings.UseCheatForTest = false;

        Assert.Equal(210, Saved().Souls);
        Assert.Equal("stars 1", stars.text);
        Assert.Equal("rank 1", rank.text);
    }

    /// <summary>
    /// One pack's widgets, each named with the pack type as a prefix. The three sprites are
    /// separate objects, so Assert.Same can tell which one the picker applied.
    /// </summary>
    static ButtonSetup LevelPack(LevelPackType type, int coinsPrice, int soulsPrice) => new ButtonSetup
    {
        type = type, coinsPrice = coinsPrice, soulsPrice = soulsPrice,
        buttonImage = Add<Image>(type + "Image"),
        openSprite = new Sprite(), closedSprite = new Sprite(), selectButtonSprite = new Sprite(),
        buyCoinsButton = Button(type + "ForCoins"), buySoulsButton = Button(type + "ForSouls"),
        selectButton = Button(type + "Select"), selectedText = Add<Text>(type + "Selected"),
        anim = Add<Animator>(type + "Anim"), particles = new GameObject(type + "Particles"),
    };

    // The level-pack picker with its four packs, 80 coins or 5 souls each.
    static PackSelect Picker()
    {
        var picker = Add<PackSelect>("PackSelect");
        picker.blocker = new GameObject("Blocker");
        picker.selectPanel = Add<SLayout>("PackPanel");
        picker.selectButton = Button("LevelPack");
        picker.selectButton.image = Add<Image>("LevelPackImage");
        // All four packs cost 80 coins or 5 souls; the tests use City and Asia.
        picker.asia = LevelPack(LevelPackType.Asia, 80, 5);
        picker.city = LevelPack(LevelPackType.City, 80, 5);
        picker.fantasy = LevelPack(LevelPackType.Fantasy, 80, 5);
        picker.space = LevelPack(LevelPackType.Space, 80, 5);
        return picker;
    }

    // Bought for coins or souls, or owned from an earlier start: selected, and still owned after the panel closes and
    // the menu starts again.
    [Theory]
    [InlineData("ForCoins", 20, 10)]
    [InlineData("ForSouls", 100, 5)]
    [InlineData("", 100, 10)]
    public void ALevelPackIsBoughtSelectedAndStaysOwned(string buy, int points, int soulsLeft)
    {
        // From 100 coins and 10 souls: buying with coins leaves 20, buying with souls leaves 5. An
        // empty buy means City is already owned and nothing is spent.
        Engine.Reset();
        PackSelect picker = null;
        Menu(more: () =>
        {
            picker = Picker();
            // Written inside the build, after Menu replaced the settings, so the picker's first
            // frame sees City as owned.
            if (buy == "") PlayerGlobalSettings.Instance.OpenedPacks.Add((int)LevelPackType.City);
        });

        picker.ShowPanel();
        if (buy != "") Click(buy == "ForCoins" ? picker.city.buyCoinsButton : picker.city.buySoulsButton);
        Click(picker.city.selectButton);
        // Selecting a pack copies its selectButtonSprite onto the picker's LevelPack button.
        Assert.Same(picker.city.selectButtonSprite, picker.selectButton.image.sprite);
        picker.ClosePanel();
        Engine.Run(1f);

        Assert.Equal(points, Saved().Points);
        Assert.Equal(soulsLeft, Saved().Souls);
        // The save path is captured before Reset and restored after it. Instance is then rebuilt
        // from the save, so the new picker sees only what was persisted.
        string save = Application.persistentDataPath;
        Engine.Reset();
        Engine.SetDataPath(save);
        PlayerGlobalSettings.Instance = Saved();
        Engine.Build(() => picker = Picker());
        Engine.Step();
        // Exactly one entry: buying City and then selecting it, or selecting a pack already owned,
        // adds City only once.
        Assert.Equal(new[] { (int)LevelPackType.City }, PlayerGlobalSettings.Instance.OpenedPacks);
        Assert.Same(picker.city.openSprite, picker.city.buttonImage.sprite);
        Assert.False(picker.city.buyCoinsButton.gameObject.activeSelf);
        // Asia was never bought, so its buy button is still shown, which shows the state is kept
        // per pack.
        Assert.True(picker.asia.buyCoinsButton.gameObject.activeSelf);
    }

    [Fact]
    public void ALevelPackDearerThanTheBalanceStaysClosed()
    {
        Engine.Reset();
        PackSelect picker = null;
        // 79 coins and 4 souls are each one short of the 80-coin and 5-soul prices, so both clicks
        // are refused and no pack is stored.
        Menu(points: 79, soulsOwned: 4, more: () => picker = Picker());
        picker.ShowPanel();
        Click(picker.asia.buyCoinsButton);
        Click(picker.asia.buySoulsButton);
        Engine.Run(1f);

        Assert.Empty(Saved().OpenedPacks);
        Assert.Equal(79, Saved().Points);
        Assert.True(picker.asia.buyCoinsButton.gameObject.activeSelf);
    }

    static CharacterObject Hero(HeroType type)
    {
        var hero = ScriptableObject.CreateInstance<CharacterObject>();
        hero.characterType = type;
        return hero;
    }

    /// <summary>
    /// Reads the hero's save through LoadManager, not the new CharacterObject, so it reports what a
    /// purchase persisted.
    /// </summary>
    static bool Unlocked(HeroType type) => LoadManager.LoadCharacterData(Hero(type)).isUnlocked;

    /// <summary>
    /// A consumable whose payout quantity is the number of souls the shop should grant; the id also
    /// serves as the store id and builds the receipt id.
    /// </summary>
    static Product Product(string id, double quantity) =>
        new Product(new ProductDefinition(id, id, ProductType.Consumable, true, new PayoutDefinition(quantity)), new ProductMetadata("$1", id, "", "USD", 1m), "T-" + id);

    GiftsUITransitions gifts;
    StarterPack starter;
    MasterPack master;
    PackTransition offers;

    // The menu's two offers, each with its store button and the IAP button of its banner, and the gifts panel that
    // listens for the end of an offer.
    void Offers(Action before = null)
    {
        // onBuyPack is static; clearing it drops listeners left by earlier scenes, so its
        // invocation list holds only this menu's.
        Pack.onBuyPack = null;
        Engine.SetReachability(NetworkReachability.NotReachable);
        Menu(more: () =>
        {
            // before runs first in the build, after Menu replaced the settings, so the shown flags
            // and start times it writes are what the packs read.
            before?.Invoke();
            var time = ScriptableObject.CreateInstance<PackTimeAsset>();
            var starterReward = ScriptableObject.CreateInstance<StarterAsset>();
            // Starter pays 50 souls, 500 coins and Joker. Master pays 300 souls, 3000 coins,
            // Thanos and Leia.
            Set(starterReward, "SoulsToBuy", 50);
            Set(starterReward, "CoinsToBuy", 500);
            Set(starterReward, "HeroToBuy", Hero(HeroType.Joker));
            var masterReward = ScriptableObject.CreateInstance<MasterAsset>();
            Set(masterReward, "SoulsToBuy", 300);
            Set(masterReward, "CoinsToBuy", 3000);
            masterReward.Heros().Add(Hero(HeroType.Thanos));
            masterReward.Heros().Add(Hero(HeroType.Leia));
            starter = Offer<StarterPack>("Starter", PackType.Starter, time, starterReward);
            master = Offer<MasterPack>("Master", PackType.Master, time, masterReward);
            offers = Add<PackTransition>("PackTransition");
            Set(offers, "starter", starter);
            Set(offers, "master", master);
            gifts = Add<GiftsUITransitions>("Gifts");
            Set(gifts, "slidePlane", Add<Animator>("SlidePlane").gameObject);
            gifts.rewardComponent = Add<DailyRewardComponent>("DailyReward");
        });
    }

    /// <summary>
    /// Fills an offer's private fields and wires the banner's IAPButton so that a completed
    /// purchase calls the pack's BuyPack. The type test picks the concrete class's BuyPack.
    /// </summary>
    static T Offer<T>(string name, PackType type, PackTimeAsset time, ScriptableObject reward) where T : Pack
    {
        var pack = Add<T>(name);
        Set(pack, "type", type);
        Set(pack, "asset", time);
        Set(pack, "timerText", Add<Text>(name + "Timer"));
        Set(pack, "reward", reward);
        pack.panel = new GameObject(name + "Panel");
        pack.packButton = Button(name + "Button");
        pack.banner = new GameObject(name + "Banner");
        var iap = pack.banner.AddComponent<IAPButton>();
        if (pack is StarterPack s) iap.onPurchaseComplete.AddListener(s.BuyPack);
        if (pack is MasterPack m) iap.onPurchaseComplete.AddListener(m.BuyPack);
        return pack;
    }

    /// <summary>
    /// Finds the timer text by the name Offer gave it.
    /// </summary>
    static string Timer(Pack pack) => GameObject.Find(pack.name + "Timer").GetComponent<Text>().text;

    // The starter offer shown for the first time, the master offer first shown 23 hours ago: each counts down its
    // 24 hours from the first showing, and its purchase pays its souls, coins and heroes and ends the offer.
    [Theory]
    [InlineData(PackType.Starter, 600, 60, "23:59:5", new[] { HeroType.Joker })]
    [InlineData(PackType.Master, 3100, 310, "00:59:5", new[] { HeroType.Thanos, HeroType.Leia })]
    public void AnOfferCountsDownFromItsFirstShowingAndItsPurchasePaysItsContents(PackType type, int points, int soulsAfter, string timer, HeroType[] heroes)
    {
        // Starter: 100 + 500 = 600 coins and 10 + 50 = 60 souls; shown for the first time now, so
        // about 23:59:5x is left. Master: 100 + 3000 = 3100 and 10 + 300 = 310; first shown 23
        // hours ago, so 00:59:5x is left. The prefix match leaves room for the seconds that pass.
        Engine.Reset();
        Offers(() =>
        {
            // Only the master is marked as shown before; the starter's countdown begins when
            // ShowStarterBanner first runs.
            PlayerGlobalSettings.Instance.IsMasterShowed = true;
            PlayerGlobalSettings.Instance.masterPackStart = DateTime.UtcNow.AddHours(-23);
        });
        Pack pack = type == PackType.Starter ? starter : master;

        if (type == PackType.Starter) offers.ShowStarterBanner(true);
        else offers.ShowMasterBanner(true);
        Engine.Step();
        Assert.StartsWith(timer, Timer(pack));
        Assert.True(pack.banner.activeSelf);
        // The banner is hidden and then the store button is clicked, which must bring it back.
        pack.banner.SetActive(false);
        Click(pack.packButton);
        Assert.True(pack.banner.activeSelf);
        // The gifts panel must be listening to onBuyPack while it exists; its delegate's Target
        // identifies it.
        Assert.Contains(Pack.onBuyPack.GetInvocationList(), d => d.Target == gifts);

        // ProcessPurchase raises onPurchaseComplete, which Offer wired to BuyPack.
        pack.banner.GetComponent<IAPButton>().ProcessPurchase(new PurchaseEventArgs(Product(type + "Pack", 1)));
        Engine.Run(1f);

        var saved = Saved();
        Assert.Equal(points, saved.Points);
        Assert.Equal(soulsAfter, saved.Souls);
        Assert.True(type == PackType.Starter ? saved.IsStarterPurchased : saved.IsMasterPurchased);
        Assert.All(heroes, hero => Assert.True(Unlocked(hero)));
        Assert.False(pack.banner.activeSelf);
        Assert.False(pack.packButton.gameObject.activeSelf);
        Assert.False(pack.IsPackAvalable());
        NoErrors();

        // A menu that is gone no longer hears of offers ending.
        Object.DestroyImmediate(gifts.gameObject);
        Assert.Null(Pack.onBuyPack);
    }

    [Fact]
    public void AnOfferWhoseCountdownEndsHidesItsButtonAndCannotBeOpened()
    {
        Engine.Reset();
        Offers(() =>
        {
            PlayerGlobalSettings.Instance.IsStarterShowed = true;
            // The starter started 24 hours minus 2 s ago, so its countdown runs out within the 3 s
            // below.
            PlayerGlobalSettings.Instance.starterPackStart = DateTime.UtcNow.AddHours(-24).AddSeconds(2);
        });
        offers.ShowStarterBanner(true);
        Assert.True(starter.packButton.gameObject.activeSelf);

        Engine.Run(3f);

        Assert.False(starter.packButton.gameObject.activeSelf);
        Assert.False(starter.banner.activeSelf);
        Assert.False(starter.IsPackAvalable());
        // Cleared so this scene's listeners don't carry into later tests.
        Pack.onBuyPack = null;
    }

    // The IAP buttons of the shop: souls alone, with no-ads, with a week of premium from now, and a month more on top
    // of premium already running. Bought in Tokyo, premium ends in local time, as the premium check reads it.
    [Theory]
    [InlineData("BuySouls", 100, false, 0, 0)]
    [InlineData("BuySoulsAndNoAds", 300, true, 0, 0)]
    [InlineData("BuySoulsNoAdsPremiumWeek", 600, true, 0, 7)]
    [InlineData("BuySoulsNoAdsPremiumMonth", 1500, true, 10, 40)]
    public void ARealMoneyPurchaseGrantsSoulsNoAdsAndPremium(string callback, int bought, bool noAds, int premiumDaysBefore, int premiumDaysAfter)
    {
        // Each row gives the callback name, the souls bought, the no-ads flag, and the premium
        // days before and after. The month row adds 30 days to 10 already running, so premium ends
        // 40 days from now.
        Engine.Reset();
        // TZ is switched away from the runner's zone and restored in finally. ClearCachedData
        // makes TimeZoneInfo.Local reread it both times.
        string zone = Environment.GetEnvironmentVariable("TZ");
        Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
        TimeZoneInfo.ClearCachedData();
        try { BuyFromTheShop(callback, bought, noAds, premiumDaysBefore, premiumDaysAfter); }
        finally
        {
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
        }
    }

    void BuyFromTheShop(string callback, int bought, bool noAds, int premiumDaysBefore, int premiumDaysAfter)
    {
        RealMoneyShop shop = null;
        IAPButton iap = null;
        // Taken before the build; the expected end adds the days bought to this moment.
        DateTime premiumEnd = DateTime.Now.AddDays(premiumDaysBefore);
        Menu(more: () =>
        {
            // Premium is on only when days were already left.
            PlayerGlobalSettings.Instance.Premium = premiumDaysBefore > 0;
            PlayerGlobalSettings.Instance.PremiumTime = premiumEnd;
            shop = Add<RealMoneyShop>("Shop");
            shop.panelS = Add<SLayout>("ShopPanel");
            iap = Add<IAPButton>(callback);
            // The RealMoneyShop method named by the callback string becomes the listener, so each
            // row runs a different shop method. CreateDelegate throws if no such method takes a
            // Product.
            var method = (Action<Product>)Delegate.CreateDelegate(typeof(Action<Product>), shop, callback);
            iap.onPurchaseComplete.AddListener(p => method(p));
        });

        // The product's payout quantity equals the souls expected on top of the 10 owned.
        iap.ProcessPurchase(new PurchaseEventArgs(Product(callback, bought)));
        Engine.Run(1f);

        var saved = Saved();
        Assert.Equal(10 + bought, saved.Souls);
        Assert.Equal(noAds, saved.NoAds);
        Assert.Equal(premiumDaysAfter > 0, saved.Premium);
        if (premiumDaysAfter > 0)
            Assert.True(Math.Abs((saved.PremiumTime - premiumEnd.AddDays(premiumDaysAfter - premiumDaysBefore)).TotalMinutes) < 1);
        NoErrors();
    }
}
