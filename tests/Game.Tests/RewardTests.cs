/*
 * Sets up the menu's singletons with 100 coins and 10 souls and checks three money flows. A
 * roulette spin's claimed prize is added to the coin or soul balance it names. The roulette odds
 * are saved and read back by a fresh manager. Spending more coins than the player owns opens the
 * mini bank and leaves the balance unchanged. Inspector fields are filled by reflection, and
 * Engine.Step follows each Build before the test starts calling components.
 */
using System.Collections.Generic;
using System.Reflection;
using Ragdoll.Roulette;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RewardTests
{
    // Sets an inspector field, private ones too, as the scene file would.
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// Each call makes its own GameObject, so every component gets a separate object named after
    /// its role.
    /// </summary>
    static T Add<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

    // The menu's singletons and the two balance handlers, with 100 coins and 10 souls.
    static (CoinsHandler coins, SoulsHandler souls) BuildMenu()
    {
        // The singleton is replaced in every test, so each test starts from the balances set here.
        PlayerGlobalSettings.Instance = ScriptableObject.CreateInstance("PlayerGlobalSettings") as PlayerGlobalSettings;
        PlayerGlobalSettings.Instance.CustomMenu = 5;
        PlayerGlobalSettings.Instance.Points = 100;
        PlayerGlobalSettings.Instance.Souls = 10;
        DailyQuestData.Instance = ScriptableObject.CreateInstance("DailyQuestData") as DailyQuestData;
        CoinsHandler coins = null;
        SoulsHandler souls = null;
        Engine.Build(() =>
        {
            var global = Add<GlobalController>("GlobalController");
            global.gameSettings = ScriptableObject.CreateInstance<LevelSettings>();
            // Coin and soul animations both last 0.5 s.
            global.gameSettings.coinAnimationTime = global.gameSettings.soulAnimationTime = 0.5f;
            Add<AudioManager>("AudioManager");
            Add<PlayFabStats>("PlayFabStats");
            coins = Add<CoinsHandler>("Coins");
            coins.coinsText = coins.gameObject.AddComponent<Text>();
            souls = Add<SoulsHandler>("Souls");
            souls.soulsText = souls.gameObject.AddComponent<Text>();
        });
        Engine.Step();
        return (coins, souls);
    }

    [Fact]
    public void ARoulettePrizeClaimedIsPaidIntoTheBalanceItNames()
    {
        Engine.Reset();
        // A fixed seed makes the pick repeatable. The assertions below still accept either prize.
        Random.InitState(3);
        BuildMenu();
        Roulette roulette = null;
        Button claim = null;
        Text prizeText = null;
        Engine.Build(() =>
        {
            roulette = Add<Roulette>("Roulette");
            // Two groups with one item each: group 0 holds a coin item of 300 and group 1 a souls
            // item of 20, so the spin can pay only one of those two.
            roulette.table = JsonUtility.FromJson<RouletteTable>(@"{""groups"":[
                {""groupType"":0,""length"":5,""max"":3,""k"":1,""itemsInGroup"":[{""length"":5,""type"":0,""itemType"":0,""count"":300,""max"":3,""k"":1}]},
                {""groupType"":1,""length"":5,""max"":3,""k"":1,""itemsInGroup"":[{""length"":5,""type"":1,""itemType"":0,""count"":20,""max"":3,""k"":1}]}]}");
            var cards = new List<Image>();
            for (int i = 0; i < 3; i++) cards.Add(Add<Image>("Card"));
            // The three card images go into the table's own allCards field, not the roulette's.
            Set(roulette.table, "allCards", cards);
            Set(roulette, "content", Add<Animator>("Wheel"));
            Set(roulette, "WinEffect", Add<Animator>("WinEffect"));
            Set(roulette, "prizeBanner", Add<SLayout>("PrizeBanner"));
            Set(roulette, "scaleAnimTime", 0.2f);
            Set(roulette, "prizeImg", Add<Image>("PrizeImage"));
            // Each of these four fields gets an empty GameObject with the same name.
            foreach (var name in new[] { "coin1", "coin2", "souls", "blood" }) Set(roulette, name, new GameObject(name));
            Set(roulette, "prizeAmountText", prizeText = Add<Text>("PrizeText"));
            Set(roulette, "prizeAmountTextSecond", Add<Text>("PrizeTextSecond"));
            Set(roulette, "claimButton", claim = Add<Button>("Claim"));
            Set(roulette, "claimXTwoButton", Add<Button>("ClaimX2"));
        });
        Engine.Step();

        // The roulette button's job: build the table and pick, then spin.
        roulette.table.AwakeTable(roulette);
        // A frame passes between building the table and spinning.
        Engine.Step();
        roulette.Spine();
        // Eleven seconds let the spin finish so that the prize text is written.
        Engine.Run(11f);

        // "300 coins recieved!" or "20 souls recieved!"
        string[] won = prizeText.text.Split(' ');
        // The first word is the amount and the second the currency. int.Parse throws if the text
        // has any other shape, which fails the test.
        int count = int.Parse(won[0]);
        bool coinsWon = won[1] == "coins";
        // The prize text is the failure message, so an unexpected prize shows up in the report.
        Assert.True(coinsWon || won[1] == "souls", prizeText.text);

        // The tap reaches the button through the event system, which logs a failure after it.
        Engine.Later(() => claim.OnPointerClick(null));
        Engine.Run(1f);

        // For example, a 300-coin prize should give 400 points and leave 10 souls, while a 20-soul
        // prize should leave 100 points and give 30 souls.
        Assert.Equal(coinsWon ? 100 + count : 100, PlayerGlobalSettings.Instance.Points);
        Assert.Equal(coinsWon ? 10 : 10 + count, PlayerGlobalSettings.Instance.Souls);
        // The claim counts a try for each group, saved where the next table build looks for it.
        Assert.True(System.IO.File.Exists(Application.persistentDataPath + "/Save/rew/coins"));
    }

    [Fact]
    public void RouletteOddsAreReadBackByTheNextLaunch()
    {
        Engine.Reset();
        var first = Add<RouletteModManager>("RouletteModManager");
        // Five losses in a row should bring the energy chance to 10.
        for (int i = 0; i < 5; i++) first.OnLooseCount(true);
        Assert.Equal(10f, first.EnergyChance());

        // The first manager is destroyed before the second is made, so the second can only report
        // 10 by reading back what the first saved.
        Object.DestroyImmediate(first.gameObject);
        var next = Add<RouletteModManager>("RouletteModManager");

        Assert.Equal(10f, next.EnergyChance());
        // The two enum names must share one value.
        Assert.Equal(ItemType.usual, ItemType.common);
    }

    [Fact]
    public void SpendingMoreCoinsThanOwnedOpensTheMiniBankAndKeepsTheBalance()
    {
        Engine.Reset();
        var (coins, _) = BuildMenu();
        SLayout banner = null;
        Engine.Build(() =>
        {
            var bank = Add<MiniBank>("MiniBank");
            Set(bank, "banner", banner = Add<SLayout>("MiniBankBanner"));
            Set(bank, "shopButton", Add<Button>("ToShop"));
            Set(bank, "closeButton", Add<Button>("Close"));
        });
        Engine.Step();
        // The banner starts hidden, so showing it later can only come from the overspend.
        Assert.False(banner.gameObject.activeSelf);

        // Asking for -500 is more than the 100 coins owned.
        coins.AddCoinsAnimation(-500);
        Engine.Run(0.5f);

        Assert.True(banner.gameObject.activeSelf);
        // After 0.5 s the banner's show animation has reached full scale.
        Assert.Equal(1f, banner.scale, 3);
        // The balance stays at 100: the failed spend takes nothing.
        Assert.Equal(100, PlayerGlobalSettings.Instance.Points);
    }
}
