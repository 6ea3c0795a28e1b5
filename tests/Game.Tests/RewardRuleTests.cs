using System.Reflection;
using Ragdoll.Roulette;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions.CharacterStore;
using Xunit;

// The roulette's ad odds fed from a real ad in play: the store's "buy for videos" button of a hero.
public class RewardRuleTests
{
    static T Add<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

    static object Record(string field) =>
        typeof(RouletteModManager).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(RouletteModManager.instance);

    // The boot's odds manager and one locked hero the store sells for 3 videos, its ads button wired.
    static Button StoreAdsButton()
    {
        PlayerGlobalSettings.Instance = ScriptableObject.CreateInstance<PlayerGlobalSettings>();
        DailyQuestData.Instance = ScriptableObject.CreateInstance<DailyQuestData>();
        Engine.Build(() => Add<RouletteModManager>("RouletteModManager"));
        var hero = new Character { data = ScriptableObject.CreateInstance<CharacterObject>() };
        hero.data.characterType = HeroType.Leia;
        hero.storeData.ads = 3;
        hero.Init();
        var ads = Add<Button>("Ads");
        hero.SetupButtonAds(ads, Add<Button>("Play"), 0, () => { }, Add<Image>("Cell"), Add<Text>("AdsText"), Add<Image>("Fill"));
        return ads;
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    public void EachStoreVideoWatchedRaisesTheRareOddsOfEveryGroup(int videos)
    {
        Engine.Reset();
        var ads = StoreAdsButton();

        for (int i = 0; i < videos; i++) { ads.onClick.Invoke(); Engine.Step(); }

        foreach (GroupType group in new[] { GroupType.coins, GroupType.souls, GroupType.skins, GroupType.energy, GroupType.epickSkinsAndLevelPacks, GroupType.premium })
            Assert.Equal(videos, RouletteModManager.instance.AddShowedAdsChanceToRare(group));
    }

    // A won group starts its ad bonus again; the others keep theirs, also at the next launch.
    [Fact]
    public void AWonGroupDropsItsAdBonusAndTheRestIsSavedForTheNextLaunch()
    {
        Engine.Reset();
        var ads = StoreAdsButton();
        ads.onClick.Invoke(); Engine.Step();
        ads.onClick.Invoke(); Engine.Step();

        RouletteModManager.instance.DecreaseShowedAdsChance(GroupType.coins);
        Object.Destroy(RouletteModManager.instance.gameObject);
        Engine.Step();
        Engine.Build(() => Add<RouletteModManager>("RouletteModManager"));

        Assert.Equal(0, RouletteModManager.instance.AddShowedAdsChanceToRare(GroupType.coins));
        Assert.Equal(2, RouletteModManager.instance.AddShowedAdsChanceToRare(GroupType.souls));
        Assert.Equal(2, ((SoulsData)Record("soulsData")).ShowedAds);
    }
}
