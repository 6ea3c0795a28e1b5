/*
 * Drives the hero store through its buttons and its scroll controller in a scene built by hand. It
 * checks a purchase against the coins, the saved character files and which buttons are shown.
 * BuildStore sets the settings singletons, adds the managers the store reaches and two heroes,
 * then steps once so their startup runs. Each test then clicks or scrolls and steps. It inspects
 * the saved data, the coin totals and button visibility, checks that the log holds no exceptions,
 * and destroys the store.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.UI.Extensions.CharacterStore;
using UnityEngine.UI.Extensions.Managers;
using Xunit;

public class StoreTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test starts from a reset engine.
    /// </summary>
    public StoreTests() => Engine.Reset();

    /// <summary>
    /// Assigned inside the Build callback, so it can only be read after BuildStore returns.
    /// </summary>
    StoreCharacters store;

    // The menu's hero store as the scene holds it: Joker (300 coins, locked) in the first cell,
    // Man (owned and chosen) in the second, and the coin and soul counters.
    void BuildStore(int coins)
    {
        PlayerGlobalSettings.Instance = ScriptableObject.CreateInstance<PlayerGlobalSettings>();
        PlayerGlobalSettings.Instance.Points = coins;
        DailyQuestData.Instance = ScriptableObject.CreateInstance<DailyQuestData>();
        // The cell template is made outside Build and handed to CellMaker, with its img set
        // beforehand.
        var cell = Engine.Prefab("Cell").AddComponent<CharacterCell>();
        cell.img = cell.gameObject.AddComponent<Image>();
        Engine.Build(() =>
        {
            new GameObject("Global").AddComponent<GlobalController>().gameSettings = ScriptableObject.CreateInstance<LevelSettings>();
            new GameObject("Audio").AddComponent<AudioManager>();
            new GameObject("Coins").AddComponent<CoinsHandler>().coinsText = new GameObject("CoinsText").AddComponent<Text>();
            new GameObject("Souls").AddComponent<SoulsHandler>();
            var content = new GameObject("Content").AddComponent<RectTransform>();
            var scrollRect = new GameObject("Scroll").AddComponent<ScrollRect>();
            scrollRect.content = content;
            scrollRect.gameObject.AddComponent<ScrollPositionController>().scroll = scrollRect;

            var maker = new GameObject("Cells").AddComponent<CellMaker>();
            maker.cellPrefab = cell;
            maker.content = content;
            // The order of the list is the scroll order: index 0 is the locked Joker, which the
            // store shows first, and index 1 is Man.
            maker.all.Add(Hero(HeroType.Joker, 300, false));
            maker.all.Add(Hero(HeroType.Man, 0, true));

            store = new GameObject("Store").AddComponent<StoreCharacters>();
            store.maker = maker;
            store.buttonPoints = Button("Points");
            store.buttonsSouls = Button("Souls");
            store.buttonAds = Button("Ads");
            store.buttonFacebook = Button("Facebook");
            store.buttonInstagram = Button("Instagram");
            store.buttonPlay = Button("Play");
            store.buttonPointText = new GameObject("PointsPrice").AddComponent<Text>();
            store.buttonSoulsText = new GameObject("SoulsPrice").AddComponent<Text>();
            store.WinInRoulette = new GameObject("Roulette").AddComponent<Image>();
            store.GetInDailyGift = new GameObject("Gift").AddComponent<Image>();
            // animatedCharacters is private, so it is set by reflection to an empty parent object.
            typeof(StoreCharacters).GetField("animatedCharacters", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(store, new GameObject("Heroes"));
        });
        Engine.Step();
    }

    /// <summary>
    /// An owned hero is both unlocked and selected, so Man starts as the chosen hero. The price
    /// goes into storeData.points, which the store shows as the button text.
    /// </summary>
    static Character Hero(HeroType type, int price, bool owned)
    {
        var data = ScriptableObject.CreateInstance<CharacterObject>();
        data.characterType = type;
        data.isUnlocked = owned;
        data.isSelected = owned;
        var hero = new Character { data = data, current = new GameObject(type + "Model") };
        hero.storeData.CharacterName = type.ToString();
        hero.storeData.points = price;
        return hero;
    }

    static Button Button(string name) => new GameObject(name).AddComponent<Button>();

    /// <summary>
    /// Calls the button's pointer handler directly, with an event data built on no EventSystem.
    /// </summary>
    static void Click(Button button) => button.OnPointerClick(new PointerEventData(null));

    /// <summary>
    /// The key is a bare CharacterObject with only its type set, and LoadManager.LoadCharacterData
    /// returns the stored state for that type.
    /// </summary>
    static CharacterObject Saved(HeroType type)
    {
        var key = ScriptableObject.CreateInstance<CharacterObject>();
        key.characterType = type;
        return LoadManager.LoadCharacterData(key);
    }

    [Fact]
    public void HeroBoughtForCoinsIsUnlockedSavedAndPaid()
    {
        BuildStore(500);
        Assert.True(store.buttonPoints.gameObject.activeSelf);
        // Joker's price of 300 is shown because the store opens on cell 0.
        Assert.Equal("300", store.buttonPointText.text);

        Click(store.buttonPoints);
        Engine.Step();

        Assert.True(File.Exists(PathManager.GetCharacterPath() + "Joker.json"));
        Assert.True(Saved(HeroType.Joker).isUnlocked && Saved(HeroType.Joker).isSelected);
        Assert.False(Saved(HeroType.Man).isSelected);
        // 500 − 300 leaves 200. The next line checks that a newly created settings object also
        // reads 200, so the new total outlives this instance.
        Assert.Equal(200, PlayerGlobalSettings.Instance.Points);
        Assert.Equal(200, ScriptableObject.CreateInstance<PlayerGlobalSettings>().Points);
        Assert.True(store.buttonPlay.gameObject.activeSelf);
        Assert.False(store.buttonPoints.gameObject.activeSelf);
        Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));
        // DestroyImmediate removes the store at once instead of at the end of a frame.
        Object.DestroyImmediate(store.gameObject);
    }

    [Fact]
    public void HeroDearerThanTheCoinsStaysLockedAndTheCoinsStay()
    {
        BuildStore(100);

        Click(store.buttonPoints);
        Engine.Step();

        // 100 coins is less than the price of 300, so nothing is saved as unlocked and no coins
        // are taken.
        Assert.False(Saved(HeroType.Joker).isUnlocked);
        Assert.Equal(100, PlayerGlobalSettings.Instance.Points);
        Assert.False(store.buttonPlay.gameObject.activeSelf);
        Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));
        Object.DestroyImmediate(store.gameObject);
    }

    [Fact]
    public void ScrollingToAnOwnedHeroShowsPlayAndNoPrice()
    {
        BuildStore(500);

        // Position 1 is Man's cell. His model is expected at the origin and Joker's at (0, 100,
        // 0).
        Object.FindObjectOfType<ScrollPositionController>().SetScrollPosition(1);

        Assert.True(store.buttonPlay.gameObject.activeSelf);
        Assert.False(store.buttonPoints.gameObject.activeSelf);
        Assert.Equal(Vector3.zero, store.maker.all[1].current.transform.localPosition);
        Assert.Equal(new Vector3(0, 100, 0), store.maker.all[0].current.transform.localPosition);
        Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));
        Object.DestroyImmediate(store.gameObject);
    }
}
