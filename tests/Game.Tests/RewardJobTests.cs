using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using DailyReward;
using GiftsTransitions;
using Ragdoll.Menu;
using Ragdoll.Roulette;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions.CharacterStore;
using Xunit;
using Object = UnityEngine.Object;

// The menu scene "Menu" with the daily calendar (7 days), the wheel and its button, built as the scene holds them; a
// launch is a load of that scene. The boot objects (GlobalController, AudioManager, RouletteModManager) stay.
public class RewardJobTests
{
    /// <summary>
    /// Each string follows Group's format; the fifth field, where present, sets both the group's
    /// and the item's max, otherwise Group uses 3.
    /// </summary>
    const string Coins300 = "0,0,0,300", Souls20 = "1,1,0,20", Energy2 = "2,2,0,2", Pack = "5,5,0,1";
    const string Joker = "3,3,0,1", RareSkin = "3,3,1,1", NoCoins = "0,0,0,9000,0", NoSouls = "1,1,0,300,0", Premium = "4,4,0,1";

    /// <summary>
    /// These point at the objects of the latest BuildMenu run, so after a second Launch they refer
    /// to the new scene's copies.
    /// </summary>
    DailyRewardComponent daily;
    Customizer calendar;
    GiftsUITransitions gifts;
    Roulette roulette;
    Menu menu;
    /// <summary>
    /// BuildMenu reads this at each scene load, so a test sets it before Launch; ';' separates
    /// groups, e.g. Energy2 + ";" + NoCoins gives a two-group wheel.
    /// </summary>
    string table = Coins300;
    /// <summary>
    /// The roulette intervals in minutes; after each spin the wheel waits the next one, staying on
    /// the last.
    /// </summary>
    float[] minutes = { 0.5f, 1f, 1.5f };

    public RewardJobTests()
    {
        // Each test starts here, from a fresh engine and save folder.
        Engine.Reset();
        // A fresh settings asset with 100 points, 10 souls and 3 energy; the expected results are
        // computed from these, e.g. claiming day 1's 100 coins gives "200".
        PlayerGlobalSettings.Instance = ScriptableObject.CreateInstance<PlayerGlobalSettings>();
        // The tutorial test changes this to 3 after launch.
        PlayerGlobalSettings.Instance.CustomMenu = 5;
        PlayerGlobalSettings.Instance.Points = 100;
        PlayerGlobalSettings.Instance.Souls = 10;
        PlayerGlobalSettings.Instance.Energy = 3;
        PlayerGlobalSettings.Instance.IsStarterPurchased = true;
        DailyQuestData.Instance = ScriptableObject.CreateInstance<DailyQuestData>();
        // Built before any scene load, so these objects exist when the Menu scene's components
        // start.
        Engine.Build(() =>
        {
            var global = Add<GlobalController>("Global");
            global.gameSettings = ScriptableObject.CreateInstance<LevelSettings>();
            global.gameSettings.coinAnimationTime = global.gameSettings.soulAnimationTime = 0.3f;
            // The reminder test expects exactly this text.
            global.gameSettings.notifications.rouletteReady = "Spin the roulette";
            global.notifications = global.gameObject.AddComponent<NotificationWrapper>();
            Add<AudioManager>("Audio");
            Add<PlayFabStats>("PlayFab");
            Add<RouletteModManager>("RouletteModManager");
        });
        // BuildMenu runs on every LoadScene("Menu"), so each launch gets new components that read
        // the saves again.
        Engine.AddScene("Menu", BuildMenu);
    }

    /// <summary>
    /// GetField returns null for a misspelt or missing name, and the test then fails with a
    /// NullReferenceException.
    /// </summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    static T Add<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

    /// <summary>
    /// Fill matches these declared field types exactly, so a field typed as a subclass or base
    /// class is left alone.
    /// </summary>
    static readonly Type[] ui = { typeof(Image), typeof(Text), typeof(Animator), typeof(SpriteRenderer), typeof(Button), typeof(SLayout), typeof(GameObject) };

    // The scene's UI references of a component: each empty one gets its own object.
    static T Fill<T>(T c) where T : Component
    {
        // Only public or [SerializeField] fields that are still unset are filled, so references
        // wired by hand beforehand are kept; each new object is named after its field.
        foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            if (ui.Contains(f.FieldType) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && f.GetValue(c) as Object == null)
                f.SetValue(c, f.FieldType == typeof(GameObject) ? new GameObject(f.Name) : (object)new GameObject(f.Name).AddComponent(f.FieldType));
        return c;
    }

    /// <summary>
    /// The enum goes into the JSON as its integer, as JsonUtility reads enums.
    /// </summary>
    static DailyRewardAsset Gift(DailyRewardType type, int amount) =>
        JsonUtility.FromJson<DailyRewardAsset>("{\"rewardType\":" + (int)type + ",\"amount\":" + amount + "}");

    // "group,rewardType,itemType,count[,max]": a wheel group holding one prize.
    static string Group(string g)
    {
        // Trace: "0,0,0,300" gives group type 0 and max 3, holding one item of type 0, itemType 0,
        // count 300, max 3; NoCoins' fifth field sets max 0 instead.
        var p = g.Split(',');
        string max = p.Length > 4 ? p[4] : "3";
        return "{\"groupType\":" + p[0] + ",\"max\":" + max + ",\"k\":1,\"itemsInGroup\":[{\"length\":5,\"type\":" + p[1] + ",\"itemType\":" + p[2] +
            ",\"count\":" + p[3] + ",\"max\":" + max + ",\"k\":1}]}";
    }

    void BuildMenu()
    {
        var coins = Add<CoinsHandler>("Coins");
        // The Text shares the handler's object, so it needs no separate Fill.
        coins.coinsText = coins.gameObject.AddComponent<Text>();
        var souls = Add<SoulsHandler>("Souls");
        souls.soulsText = souls.gameObject.AddComponent<Text>();
        Add<EnergyHandler>("Energy").currentEnergy = new Text[0];

        // MenuButtons goes into Menu's private "buttons" field through Set, not through Fill.
        menu = Fill(Add<Menu>("Menu"));
        Set(menu, "buttons", Fill(Add<MenuButtons>("MenuButtons")));
        // Each slide button gets an SLayout on its own object, alongside the SlideButton.
        foreach (var name in new[] { "Settings", "Quests", "Achievements", "characterStoreBackButton" })
        {
            var go = new GameObject(name);
            go.AddComponent<SLayout>();
            Set(menu, name, go.AddComponent<SlideButton>());
        }

        daily = Fill(Add<DailyRewardComponent>("Daily"));
        calendar = Add<Customizer>("Calendar");
        // days[0] to days[6] hold "Day1" to "Day7" and match the indices of the gifts list.
        for (int i = 0; i < 7; i++) calendar.days.Add(Fill(Add<Day>("Day" + (i + 1))));
        Set(calendar, "mainComponent", daily);
        Fill(calendar);
        daily.customizer = calendar;
        // Index i is day i+1's gift; e.g. index 5 is 50 souls, which the claim test reads as "x50"
        // on days[5], and index 6 is 3000 coins.
        daily.gifts = new List<DailyRewardAsset> { Gift(DailyRewardType.Coin, 100), Gift(DailyRewardType.Souls, 20), Gift(DailyRewardType.Energy, 2),
            Gift(DailyRewardType.Skin, 1), Gift(DailyRewardType.Coin, 1500), Gift(DailyRewardType.Souls, 50), Gift(DailyRewardType.Coin, 3000) };
        Set(daily, "avatars", new List<DailyReward.Avatar> { JsonUtility.FromJson<DailyReward.Avatar>("{\"type\":4}") });
        // One reward skin each for dailyRewardType values 0, 1 and 2.
        Set(daily, "rewardSkins", new[] { 0, 1, 2 }.Select(t => JsonUtility.FromJson<RewardSkin>("{\"dailyRewardType\":" + t + "}")).ToList());
        Set(daily, "coinReciever", coins);

        roulette = Fill(Add<Roulette>("Roulette"));
        // Besides the groups, the table carries two heroes to reward and an exchange price of 250;
        // the spin case that starts at 5 energy expects a "250 coins" banner for an energy prize.
        roulette.table = JsonUtility.FromJson<RouletteTable>("{\"groups\":[" + string.Join(",", table.Split(';').Select(Group)) +
            "],\"charsToReward\":[1,2],\"exchangePricing\":{\"PriceForTwoEnergy\":250}}");
        // Three plain images serve as the table's cards.
        Set(roulette.table, "allCards", Enumerable.Range(0, 3).Select(i => Add<Image>("Card")).ToList());
        Set(roulette, "scaleAnimTime", 0.2f);
        Set(roulette, "winCharacter", Add<WinCharacter>("WinCharacter"));

        gifts = Add<GiftsUITransitions>("Gifts");
        // The slide plane is set before Fill, so Fill leaves it alone and it keeps its Animator.
        var plane = new GameObject("SlidePlane");
        plane.AddComponent<Animator>();
        Set(gifts, "slidePlane", plane);
        Fill(gifts);
        // Both wait hidden until a gift is ready or taken.
        RouletteButton.gameObject.SetActive(false);
        daily.adsButton.gameObject.SetActive(false);
        // These links run both ways: the daily component and the roulette both reach back to
        // gifts.
        gifts.mainMenu = menu;
        gifts.packTransition = Add<PackTransition>("Packs");
        gifts.rewardComponent = daily;
        Set(gifts, "roulette", roulette);
        // Invariant culture keeps "0.5" with a dot, so the JSON parses the same under any locale.
        Set(gifts, "times", JsonUtility.FromJson<RouletteTimes>("{\"rouletteTimes\":[" + string.Join(",", minutes.Select(m => "{\"timeInMinutes\":" + m.ToString(CultureInfo.InvariantCulture) + "}")) + "]}"));
        daily.transitions = gifts;
        Set(roulette, "transitions", gifts);
    }

    void Launch()
    {
        // A launch loads the scene and runs half a second, so the components' start-up and the
        // first countdown frames have run before a test looks.
        SceneManager.LoadScene("Menu");
        Engine.Run(0.5f);
    }

    /// <summary>
    /// The click passes null event data.
    /// </summary>
    static void Click(Button button) => button.OnPointerClick(null);

    static DailyGiftSave SavedDay(int next = 0, double hoursAgo = 0)
    {
        // The asset's name is the save's file name; the claim test checks that name's .json file
        // under Save/DailyGift.
        var data = ScriptableObject.CreateInstance<DailyGiftSave>();
        data.name = "LastDailyRewardGiftAsset";
        // With hoursAgo 0 the call only reads the current save and returns it, so "claimed just
        // now" can't be written through this helper.
        if (hoursAgo == 0) return DailyReward.SaveAndLoad.LoadGiftScript(data);
        data.nextGiftID = next;
        // Stored as UTC ticks; e.g. SavedDay(3, 30) makes day index 3 due, since more than 24
        // hours have passed.
        data.lastGiftTime = (ulong)DateTime.UtcNow.AddHours(-hoursAgo).Ticks;
        return DailyReward.SaveAndLoad.SaveGiftScript(data);
    }

    static RoulletteTimeAsset SavedWheel(int id = -1, double secondsAgo = 0)
    {
        var data = ScriptableObject.CreateInstance<RoulletteTimeAsset>();
        data.name = "LastRoulleteGiftAsset";
        // A negative id only reads the save back; otherwise the next interval and the one in use
        // are both set to id.
        if (id < 0) return GiftsTransitions.SaveAndLoad.LoadGiftScript(data);
        data.nextID = data.currentUsedTimeID = id;
        data.lastGiftTime = (ulong)DateTime.UtcNow.AddSeconds(-secondsAgo).Ticks;
        return GiftsTransitions.SaveAndLoad.SaveGiftScript(data);
    }

    static CharacterObject Hero(HeroType type)
    {
        var hero = ScriptableObject.CreateInstance<CharacterObject>();
        hero.characterType = type;
        // Returns the hero's saved data, which Result reads for its unlocked flag.
        return LoadManager.LoadCharacterData(hero);
    }

    static void SaveHero(HeroType type, bool unlocked, bool special)
    {
        var hero = ScriptableObject.CreateInstance<CharacterObject>();
        hero.characterType = type;
        hero.isUnlocked = unlocked;
        hero.isSpecial = special;
        // Written before Launch, so the wheel's table sees these flags when it builds.
        LoadManager.SaveCharacterData(hero);
    }

    /// <summary>
    /// activeInHierarchy, so an object under a hidden parent counts as hidden.
    /// </summary>
    static bool Shown(Component c) => c.gameObject.activeInHierarchy;

    // The wheel button spins; after the wheel stops, the banner's claim (or x2 for a video) is tapped.
    string Spin(bool doubled = false)
    {
        Assert.True(Shown(RouletteButton));
        Click(RouletteButton);
        // The wheel gets 11.5 seconds to spin and stop before its banner text is read.
        Engine.Run(11.5f);
        // The banner text is read before the claim, so the returned text is the one the banner
        // showed for the prize.
        string text = ((Text)typeof(Roulette).GetField("prizeAmountText", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(roulette)).text;
        Click((Button)typeof(Roulette).GetField(doubled ? "claimXTwoButton" : "claimButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(roulette));
        // One more second after the claim lets the coin and soul animations (0.3 s each) finish
        // paying.
        Engine.Run(1f);
        return text;
    }

    /// <summary>
    /// Both read private fields of the current scene's gifts, so they follow each new launch.
    /// </summary>
    Button RouletteButton => (Button)typeof(GiftsUITransitions).GetField("rouletteButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(gifts);
    Text Timer => (Text)typeof(GiftsUITransitions).GetField("timer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(gifts);

    static string Result(string name)
    {
        var s = PlayerGlobalSettings.Instance;
        // Trace: the Premium prize doubled reads "True 2", premium on and two whole days left; a
        // name not listed here must be a HeroType, or Enum.Parse throws.
        return name switch
        {
            "Points" => s.Points.ToString(),
            "Souls" => s.Souls.ToString(),
            "Energy" => s.Energy.ToString(),
            "Packs" => string.Join(",", s.OpenedPacks),
            // Whole days of premium left, on the clock that grants them.
            "Premium" => s.Premium + " " + Math.Round((s.PremiumTime - Server.Time.TimeManager.NtpTime()).TotalDays),
            _ => Hero(Enum.Parse<HeroType>(name)).isUnlocked.ToString(),
        };
    }

    // ---- The daily reward calendar ----

    [Theory]
    [InlineData(0, "x100", "Points", "200", 1)]
    [InlineData(1, "x20", "Souls", "30", 2)]
    [InlineData(2, "x2", "Energy", "5", 3)]
    [InlineData(3, "x1", "Leia", "True", 4)]
    [InlineData(6, "x3000", "Points", "3100", 0)]
    public void TheDueGiftIsShownAndItsClaimPaysItAndSavesTheNextDay(int day, string amount, string paid, string expected, int next)
    {
        // Trace for day 3: the save sets index 3 as due 30 hours after the last claim, the
        // calendar shows "DAY 4" and "x1", and the claim unlocks Leia and saves 4 as next. Day 6
        // wraps the next day to 0.
        if (day > 0) SavedDay(day, 30);
        Launch();

        Assert.Equal("DAY " + (day + 1), calendar.days[day].daySelected.text);
        Assert.Equal(amount, calendar.days[day].rewardAmountSelected.text);
        Assert.Equal("x50", calendar.days[5].rewardAmountNormal.text);
        Assert.True(Shown(daily.bonusButtonGameObject.transform));
        // The button is clicked twice, a second apart, and the test still expects a single
        // payment, e.g. 200 points and not 300 on day 0.
        Click(daily.button);
        Engine.Run(1f);
        Click(daily.button);
        Engine.Run(1f);

        Assert.Equal(expected, Result(paid));
        var saved = SavedDay();
        Assert.Equal(next, saved.nextGiftID);
        // The saved claim time must lie within one minute of now.
        Assert.InRange(Math.Abs(DateTime.UtcNow.Ticks - (long)saved.lastGiftTime), 0, TimeSpan.TicksPerMinute);
        Assert.True(File.Exists(Application.persistentDataPath + "/Save/DailyGift/LastDailyRewardGiftAsset.json"));
    }

    // A gift is due 24 hours after the last one; until then the bonus stays closed and the wheel shows instead.
    [Theory]
    [InlineData(1, false)]
    [InlineData(23.9, false)]
    [InlineData(24.1, true)]
    public void TheNextGiftIsDueADayAfterTheLastClaim(double hoursAgo, bool due)
    {
        // Day index 1 is 20 souls, so a due gift takes souls from 10 to 30 and saves 2 as next;
        // otherwise both stay as they were.
        SavedDay(1, hoursAgo);
        Launch();

        Assert.Equal(due, Shown(daily.bonusButtonGameObject.transform));
        Assert.Equal(!due, Shown(RouletteButton));
        if (due) Click(daily.button);
        Engine.Run(1f);
        Assert.Equal(due ? 30 : 10, PlayerGlobalSettings.Instance.Souls);
        Assert.Equal(due ? 2 : 1, SavedDay().nextGiftID);
    }

    [Theory]
    [InlineData(0, "Points", "300")]
    [InlineData(1, "Souls", "50")]
    [InlineData(3, "Leia", "False")]
    public void TheDoubleButtonPaysTwiceTheGiftAfterAVideo(int day, string paid, string expected)
    {
        // Trace: day 0's 100 coins doubled take points from 100 to 300; on day 3 nothing changes,
        // next stays 3 and no video is counted.
        if (day > 0) SavedDay(day, 30);
        Launch();

        Click(daily.doubleButton);
        Engine.Run(1f);

        // A hero can't be doubled: the button is hidden there.
        Assert.Equal(expected, Result(paid));
        Assert.Equal(day == 3 ? day : day + 1, SavedDay().nextGiftID);
        Assert.Equal(day == 3 ? 0 : 1, AdsModel.Shown.Count(s => s == "rewarded video"));
    }

    [Theory]
    [InlineData(0, 100 + 100, 10 + 20, 2)]
    [InlineData(6, 100 + 3000 + 100, 10, 1)]
    public void AfterTheClaimAVideoGivesTheNextDaysGiftToo(int day, int points, int souls, int next)
    {
        // Trace for day 6: the claim pays 3000, then the video pays index 0's 100 coins, giving
        // 3200 with next 1; day 0 pays 100 coins and then 20 souls, giving 200 and 30 with next 2.
        if (day > 0) SavedDay(day, 30);
        Launch();
        Click(daily.button);
        Engine.Run(1f);

        Assert.True(Shown(daily.adsButton));
        Click(daily.adsButton);
        Engine.Run(1f);

        Assert.Equal(points, PlayerGlobalSettings.Instance.Points);
        Assert.Equal(souls, PlayerGlobalSettings.Instance.Souls);
        Assert.Equal(next, SavedDay().nextGiftID);
    }

    // At the last slots too, every claimed day before the last claimed one is greyed when the calendar opens.
    [Theory]
    [InlineData(30)]
    [InlineData(1)]
    public void EveryEarlierClaimedDayIsGreyedWhenTheCalendarOpens(double hoursAgo)
    {
        // Day index 6 is saved both as due (30 h) and not due (1 h); days 0 to 4 must be greyed
        // either way.
        SavedDay(6, hoursAgo);
        Launch();

        for (int i = 0; i < 5; i++)
        {
            Assert.Equal(Color.gray, calendar.days[i].rewardNormalIcon.color);
            Assert.False(calendar.days[i].dayNormal.gameObject.activeSelf);
        }
    }

    // Closing the calendar during a claimed day's flash (1.32 s) ends the flash; the next one plays again.
    [Fact]
    public void AFlashCutShortByClosingTheCalendarEndsAndPlaysAgain()
    {
        Launch();
        Engine.Run(1.5f);
        var day = calendar.days[1];
        var flash = day.ClaimedSelectedAnimator.gameObject;
        Click(daily.button);
        // The routine is started directly, so it is still running when the calendar and the day go
        // inactive just after.
        day.StartRoutine();
        calendar.gameObject.SetActive(false);
        day.gameObject.SetActive(false);
        Engine.Step();
        Assert.False(flash.activeSelf);

        calendar.gameObject.SetActive(true);
        day.gameObject.SetActive(true);
        day.StartRoutine();
        Assert.True(flash.activeSelf);
        Engine.Run(1.5f);
        Assert.False(flash.activeSelf);
        var next = calendar.days[2].ClaimedSelectedAnimator.gameObject;
        // The next day's flash is switched off first, so the assertion sees it being turned on by
        // the video's claim.
        next.SetActive(false);
        Click(daily.adsButton);
        Engine.Run(0.2f);
        Assert.True(next.activeSelf);
    }

    // ---- The roulette spin and claim ----

    [Theory]
    [InlineData(Coins300, false, 3, "300 coins recieved!", "Points", "400")]
    [InlineData(Coins300, true, 3, "300 coins recieved!", "Points", "700")]
    [InlineData(Souls20, false, 3, "20 souls recieved!", "Souls", "30")]
    [InlineData(Energy2 + ";" + NoCoins, false, 3, "2 energy recieved!", "Energy", "5")]
    [InlineData(Energy2 + ";" + NoCoins, false, 5, "250 coins recieved!", "Points", "350")]
    [InlineData(Pack, false, 3, "1 epickSkinsAndLevelPacks recieved!", "Packs", "0")]
    [InlineData(Joker, false, 3, "1 skins recieved!", "Joker", "True")]
    [InlineData(Premium, false, 3, "1 premium recieved!", "Premium", "True 1")]
    [InlineData(Premium, true, 3, "1 premium recieved!", "Premium", "True 2")]
    public void TheWheelButtonSpinsAndTheClaimPaysThePrize(string prizes, bool doubled, int energy, string banner, string paid, string expected)
    {
        table = prizes;
        PlayerGlobalSettings.Instance.Energy = energy;
        // Day index 1 claimed an hour ago keeps the daily gift closed, so the wheel's button is
        // up.
        SavedDay(1, 1);
        Launch();

        Assert.Equal(banner, Spin(doubled));

        Assert.Equal(expected, Result(paid));
        Assert.False(Shown(RouletteButton));
        Assert.Equal(1, SavedWheel().currentUsedTimeID);
        // The prize file's name comes from the first group: the folder for its group type, then
        // the count, a space and the reward type's name, e.g. Coins300 gives "300 " plus the name
        // of RewardType 0.
        var p = prizes.Split(';')[0].Split(',');
        Assert.True(File.Exists(PathsAndNames.RewardFolderWithType((GroupType)int.Parse(p[0])) + p[3] + " " + (RewardType)int.Parse(p[1])));
    }

    // A second tap on the banner's button after the claim pays nothing more.
    [Theory]
    [InlineData(false, "400")]
    [InlineData(true, "700")]
    public void ASecondTapOnTheClaimedBannerPaysNothing(bool doubled, string points)
    {
        // Expected points: 100 plus 300 for a claim, or 100 plus 600 for a doubled claim.
        SavedDay(1, 1);
        Launch();

        Spin(doubled);
        Click((Button)typeof(Roulette).GetField(doubled ? "claimXTwoButton" : "claimButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(roulette));
        Engine.Run(1f);

        Assert.Equal(points, Result("Points"));
    }

    // The tutorial's energy step gives the top energy prize plus one at each spin; the table's prize keeps its count.
    [Fact]
    public void TheTutorialEnergyPrizeLeavesTheTablesCountAsItIs()
    {
        table = Energy2 + ";" + NoCoins;
        SavedDay(1, 1);
        Launch();
        // Set after launch; the table is built again below so that it reads this value.
        PlayerGlobalSettings.Instance.CustomMenu = 3;

        roulette.table.AwakeTable(roulette);
        Engine.Run(0.1f);

        // Energy2's count of 2 becomes a picked count of 3, while the group's item still holds 2.
        Assert.Equal(3, roulette.table.pickedItem.count);
        Assert.Equal(3, roulette.table.PickItem().count);
        Assert.Equal(2, roulette.table.groups[0].itemsInGroup[0].count);
    }

    // After each spin the wheel waits the next of the roulette times (0.5, 1, 1.5 minutes), then its button shows again.
    [Fact]
    public void EachSpinWaitsTheNextRouletteTimeUpToTheLast()
    {
        // The first spin uses interval 1 (one minute), so the waits are minutes[1], minutes[2] and
        // minutes[2] again, in seconds, and the saved index ends at 2.
        SavedDay(1, 1);
        Launch();

        foreach (float wait in new[] { 60f, 90f, 90f })
        {
            float spun = Time.time;
            Spin();
            // The timer's text is read as a TimeSpan and must lie close to the wait minus the time
            // the spin took.
            Assert.InRange(TimeSpan.Parse(Timer.text).TotalSeconds, wait - (Time.time - spun) - 1.5, wait - (Time.time - spun) + 0.5);
            // Runs until about a second before the wheel is due, when its button must still be
            // hidden.
            Engine.Run(wait - (Time.time - spun) - 1f);
            Assert.False(Shown(RouletteButton));
            // Each second of the countdown ends on a frame, so it may run a little late.
            Engine.Run(4f);
            Assert.True(Shown(RouletteButton));
        }
        Assert.Equal(2, SavedWheel().currentUsedTimeID);
    }

    // At launch the saved spin time decides: the button, or the pack/countdown holder with the time left.
    [Theory]
    [InlineData(50, false)]
    [InlineData(70, true)]
    public void AtLaunchTheWheelIsReadyOnceItsIntervalHasPassed(int secondsAgo, bool ready)
    {
        SavedDay(1, 1);
        // Interval 1 is 60 seconds: 50 seconds ago leaves about 10 to wait, while 70 seconds ago
        // makes the wheel ready.
        SavedWheel(1, secondsAgo);
        Launch();

        Assert.Equal(ready, Shown(RouletteButton));
        Assert.Equal(!ready, Shown((Image)typeof(GiftsUITransitions).GetField("rouletteTimerHolder", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(gifts)));
        if (!ready) Assert.InRange(TimeSpan.Parse(Timer.text).TotalSeconds, 8, 10);
    }

    // The countdown started at launch queues the wheel's reminder for when the interval ends; losing focus schedules it.
    [Fact]
    public void TheWheelsReminderIsScheduledWhenTheGameLosesFocus()
    {
        SavedDay(1, 1);
        // Interval 2 is 90 seconds and 30 have passed, so the reminder should fire 58 to 60
        // seconds from now.
        SavedWheel(2, 30);
        Launch();

        // Losing focus is sent as the engine message to the notification wrapper.
        GlobalController.instance.notifications.SendMessage("OnApplicationFocus", false);

        var reminder = Unity.Notifications.Android.AndroidNotificationCenter.Scheduled.Single().notification;
        Assert.Equal("Spin the roulette", reminder.Text);
        Assert.InRange((reminder.FireTime - DateTime.Now).TotalSeconds, 58, 60);
    }

    // A new daily gift hides the wheel and starts its intervals over, so the next spin waits the first interval again.
    [Fact]
    public void ANewDayStartsTheRouletteTimesOver()
    {
        // With no daily save the gift is due, so the wheel hides and its next interval index
        // resets to 0.
        SavedWheel(2, 10);
        Launch();

        Assert.False(Shown(RouletteButton));
        Assert.Equal(0, SavedWheel().nextID);
        // The gift is taken, and the menu opened again an hour later.
        SavedDay(1, 1);
        Launch();
        Spin();

        Assert.Equal(1, SavedWheel().currentUsedTimeID);
    }

    // A locked hero prize the player can't win is swapped (2700 coins); a winnable special hero is kept.
    [Theory]
    [InlineData(RareSkin, false, true, "Points", "2800")]
    [InlineData(RareSkin, true, false, "HarleyQueen", "True")]
    [InlineData(Joker, true, false, "Points", "2800")]
    public void AHeroPrizeIsSwappedOnlyWhenNoneOfItsKindIsLocked(string prize, bool jokerOwned, bool harleyOwned, string paid, string expected)
    {
        // Trace: with Joker locked the rare-skin prize turns into 2700 coins, giving 100 + 2700 =
        // "2800".
        table = prize + ";" + NoCoins.Replace("9000", "2700") + ";" + NoSouls;
        SaveHero(HeroType.Joker, jokerOwned, false);
        SaveHero(HeroType.HarleyQueen, harleyOwned, true);
        SavedDay(1, 1);
        Launch();

        Spin();

        Assert.Equal(expected, Result(paid));
        Assert.DoesNotContain(Engine.Log, l => l.Contains("NullReference"));
    }

    // Every claim counts a try for each prize, saved and read back by the next launch's table.
    [Fact]
    public void PrizeCountersAreReadBackByTheNextLaunch()
    {
        table = Coins300 + ";" + Souls20;
        SavedDay(1, 1);
        Launch();
        Spin();
        // An hour later the wheel is ready again for the second launch's spin.
        SavedWheel(0, 3600);
        Launch();
        Spin();

        foreach (var (group, name) in new[] { (GroupType.coins, "300 coins"), (GroupType.souls, "20 souls") })
        {
            var counter = ScriptableObject.CreateInstance<RouletteReward>();
            counter.name = name;
            // Each counter is loaded by prize name and group; each of the two spins counts a try
            // for both prizes.
            Assert.Equal(2, Ragdoll.Roulette.SaveAndLoad.LoadRewardAsset(counter, group).tries);
        }
    }

    // ---- The odds modifiers ----

    // Losses (10 per 5), ads (1 each, rare prizes) and days without online play widen a prize's share of the wheel; the
    // win of that prize takes its bonus back.
    [Theory]
    [InlineData(Energy2, 5, 0, 10f)]
    [InlineData(Energy2, 4, 0, 0f)]
    [InlineData("0,0,1,300", 0, 3, 3f)]
    [InlineData(Pack, 0, 0, -1f)]
    public void OddsModifiersWidenThePrizeUntilItIsWon(string prize, int losses, int ads, float bonus)
    {
        // The bonus comes in steps of 10 per 5 losses, so 5 losses give 10 and 4 give 0; three ads
        // give 3 to the itemType-1 prize.
        table = prize + ";" + NoCoins;
        var mods = RouletteModManager.instance;
        for (int i = 0; i < losses; i++) mods.OnLooseCount(true);
        for (int i = 0; i < ads; i++) mods.OnAdsShowed();
        // -1: 4 per 14 days since the online play date, never set, so counted from 1 January.
        if (bonus < 0) bonus = 4 * ((DateTime.UtcNow.DayOfYear - 1) / 14);
        SavedDay(1, 1);
        Launch();
        roulette.table.AwakeTable(roulette);
        Engine.Run(0.1f);

        Item item = roulette.table.groups[0].itemsInGroup[0];
        // The item's range width must equal its chance plus the bonus (to 3 decimals); after the
        // prize is won and the table rebuilt, the bonus is gone.
        Assert.Equal(item.Chance() + bonus, item.rangeTo - item.rangeFrom, 3);
        Spin();
        roulette.table.AwakeTable(roulette);
        Engine.Run(0.1f);
        Assert.Equal(item.Chance(), item.rangeTo - item.rangeFrom, 3);
        // The souls group's ads bonus still equals the number of ads shown.
        Assert.Equal(ads, mods.AddShowedAdsChanceToRare(GroupType.souls));
    }

    // Each launch's premium check counts one entry a day in the game week (days 1 to 7 after its start) and in the game
    // month, across a new year too; the day is driven through the manager's launch date.
    [Theory]
    [InlineData("2026-06-10", "2026-06-12", 3, 2)]
    [InlineData("2026-06-10", "2026-06-17", 1, 7)]
    [InlineData("2026-12-29", "2027-01-02", 1, 4)]
    public void PremiumStreaksCountOneEntryADay(string start, string today, int launches, int day)
    {
        var mods = RouletteModManager.instance;
        // The private premium data is changed in place, so the manager's own checks see these
        // dates.
        var data = (PremiumAccountData)typeof(RouletteModManager).GetField("premiumAccountData", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(mods);
        data.firstDayOfGameWeek = data.firstDayOfGameMonth = DateTime.Parse(start, CultureInfo.InvariantCulture);
        Set(mods, "currentDate", DateTime.Parse(today, CultureInfo.InvariantCulture));
        // Several launches on the same date still count one entry.
        for (int i = 0; i < launches; i++)
            typeof(RouletteModManager).GetMethod("OnCheckPremium", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(mods, null);

        Assert.Equal((1, 1), (data.timesPlayerEnteringTheGameInWeek, data.timesPlayerEnteringTheGameInMonth));
        // Trace: 10 June to 12 June is day 2, to 17 June is day 7, and 29 December to 2 January is
        // day 4 across the new year.
        Assert.Equal((day, day), (data.lastDayNumberOfEnteringGameWeek, data.lastDayNumberOfEnteringGameMonth));
        Assert.Equal(0f, mods.PremiumChance());
    }
}
