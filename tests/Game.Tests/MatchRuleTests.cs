using System.Reflection;
using Ragdoll.Offers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The results screen's rules that need the level's offers (CustomOffer) and the menus Escape looks at.
// The match is the one MatchJobTests builds; each arena load here also gets the objects the level holds
// besides: the offers' canvas and banners, the upgrades menu with its shop and the settings blocker.
public class MatchRuleTests : System.IDisposable
{
    readonly MatchJobTests match;
    CustomOffer offer;

    const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    static void Set(object target, string field, object value) => target.GetType().GetField(field, All).SetValue(target, value);

    public MatchRuleTests()
    {
        match = new MatchJobTests();  // Engine.Reset, the globals, the build list; Messenger and onPlayGame cleared
        SceneManager.sceneLoaded += (scene, mode) => { if (scene.name == "Arena") Engine.Build(LevelExtras); };
    }

    public void Dispose() => match.Dispose();

    ResultsHandler Rh => (ResultsHandler)typeof(MatchJobTests).GetField("rh", All).GetValue(match);

    void LastRound(bool win, bool pvp) => typeof(MatchJobTests).GetMethod("LastRound", All).Invoke(match, new object[] { win, pvp });

    static SLayout Layout(string name, bool active = true)
    {
        var go = new GameObject(name);
        go.SetActive(active);
        return go.AddComponent<SLayout>();
    }

    static OfferProperty Banner(string name) => new OfferProperty
        { banner = new GameObject(name), yes = new GameObject(name + "Yes").AddComponent<Button>(), no = new GameObject(name + "No").AddComponent<Button>() };

    void LevelExtras()
    {
        offer = new GameObject("Offers").AddComponent<CustomOffer>();
        offer.current = offer.gameObject.AddComponent<Canvas>();
        offer.moreChanceProperty = Banner("MoreChance");
        offer.rateGameProperty = Banner("Rate");
        offer.characterRentProperty = Banner("Rent");
        offer.heroesToRent = new UnityEngine.UI.Extensions.CharacterStore.HeroType[0];
        offer.winsToRate = winsToRate;

        var rh = Object.FindObjectOfType<ResultsHandler>();
        var upgrades = new GameObject("Upgrades").AddComponent<UpgradesMenu>();
        upgrades.menuS = Layout("UpgradesPanel");
        upgrades.energyBanner = Object.FindObjectOfType<BuyCoinsEnergy>();
        upgrades.shop = new GameObject("Shop").AddComponent<RealMoneyShop>();
        upgrades.shop.panelS = Layout("ShopPanel");
        Set(rh, "upgrades", upgrades);
        rh.settingsScript.blocker = Layout("SettingsBlocker", false);
        Set(rh, "gameSettingsMenu", rh.settingsScript);
    }

    int winsToRate = 3;

    static string Scene => SceneManager.GetActiveScene().name;

    // Escape first claims the single reward while Claim is open, then, once the chest has closed,
    // goes home unless an offer banner (here the rating asked after the first win) is open.
    [Theory]
    [InlineData(3, "Menu")]
    [InlineData(1, "Arena")]
    public void EscapeClaimsThenGoesHome(int rateAfter, string scene)
    {
        winsToRate = rateAfter;
        LastRound(true, false);
        Messenger.Broadcast("gameOverSW");

        Engine.PressKey(KeyCode.Escape);
        Engine.Run(2);
        Assert.Equal(100, PlayerGlobalSettings.Instance.Points);
        Assert.False(Rh.claimButton.interactable);
        Assert.Equal(rateAfter == 1, offer.rateGameProperty.banner.activeSelf);

        Engine.PressKey(KeyCode.Escape);
        Engine.Run(1);

        Assert.Equal(scene, Scene);
        Assert.Empty(Engine.Log.FindAll(l => l.Contains("Exception")));
    }

    // A PvE win at a count of 8 or a PvP win at a PvP count of 4 plays the win video; after it the
    // counters start again (PvE from 5). An offer waiting on this screen holds the video back.
    [Theory]
    [InlineData(false, 7, 0, 3, true, 5, 0)]
    [InlineData(true, 7, 3, 3, true, 5, 0)]
    [InlineData(false, 7, 0, 0, false, 8, 0)]
    [InlineData(false, 6, 0, 3, false, 7, 0)]
    public void AWinVideoAfterEnoughWins(bool pvp, int pve, int pvpCount, int rateAfter, bool video, int pveAfter, int pvpAfter)
    {
        winsToRate = rateAfter;
        PlayerGlobalSettings.Instance.WinCountForAds = pve;
        PlayerGlobalSettings.Instance.WinCountForAdsPvP = pvpCount;
        LastRound(true, pvp);
        Engine.Step();

        Assert.Equal(video, AdsModel.Shown.Contains("win video"));
        Assert.False(Rh.showingAds);
        Assert.Equal(pveAfter, PlayerGlobalSettings.Instance.WinCountForAds);
        Assert.Equal(pvpAfter, PlayerGlobalSettings.Instance.WinCountForAdsPvP);
    }

    // The match's stats: a win raises wins and the win streak, a loss neither.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void OnlyAWinRaisesTheWinStreak(bool win)
    {
        LastRound(win, false);

        Assert.Equal(win ? 1 : 0, PlayFabStats.instance.GetStatistic(StatName.winStreak));
        Assert.Equal(win ? 1 : 0, PlayFabStats.instance.GetStatistic(StatName.wins));
    }
}
