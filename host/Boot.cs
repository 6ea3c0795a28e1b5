// The boot scene (build index 0) and the build list, as the game's Unity project would hold them: Boot.Build
// creates the boot scene's objects with their inspector values; the settings assets come from Data/*.json.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AnalyticsModule;
using Ragdoll.Roulette;
using Ragdoll.Upgrades;
using UnityEngine;
using UnityEngine.UI;

public static class Boot
{
    /// <summary>
    /// Each entry's position is its layer number: the first six follow Unity's built-in layers, a
    /// null leaves that number unnamed, and the game's own layers begin at 8 with "body".
    /// </summary>
    public static readonly string[] Layers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
        "body", "enemyBody", "secondBody", "secondEnemyBody", "playerBullet", "enemyBullet", "secondPlayerBullet",
        "secondEnemyBullet", "shield", "Gun", "NodeTrigger", "SecurityPoint", "Ground" };

    // Lists the build scenes: the boot scene first, then every scene the scripts load by name.
    public static void AddScenes(string dataFolder)
    {
        Engine.SetLayers(Layers);
        // The settings are read once here and captured by the Boot builder, so Build receives this
        // same LevelSettings instance each time the boot scene is built.
        var settings = LoadSettings(dataFolder);
        Engine.AddScene("Boot", () => Build(settings, dataFolder));
        var names = new List<string> { "Menu", "Load", "MultiReset", "Tutorial 1", "Tutorial 2", "Tutorial_3.1", "Tutorial_3.2" };
        // Level names come from the loaded settings, so a level added to BotLevels or PvpLevels is
        // listed without changing this method.
        names.AddRange(settings.botLevels.levelNames.Concat(settings.botLevels.easeLevelNames).Concat(settings.pvpLevels.sceneNames));
        // Distinct keeps the first occurrence, so a name found in more than one list is added
        // once; only Boot is given a builder.
        foreach (var name in names.Distinct()) Engine.AddScene(name);
    }

    static T Asset<T>(string dataFolder, string file) where T : ScriptableObject
    {
        var asset = ScriptableObject.CreateInstance<T>();
        asset.name = file;
        // Fields the JSON leaves out keep the values CreateInstance gives them; a missing file
        // makes File.ReadAllText throw.
        JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(dataFolder, file + ".json")), asset);
        return asset;
    }

    public static LevelSettings LoadSettings(string dataFolder)
    {
        var settings = Asset<LevelSettings>(dataFolder, "LevelSettings");
        // The three sub-assets come from their own files and are assigned after LevelSettings is
        // read, so they replace whatever that JSON put in these fields.
        settings.botLevels = Asset<BotLevels>(dataFolder, "BotLevels");
        settings.pvpLevels = Asset<LevelPack>(dataFolder, "PvpLevels");
        settings.upgradeSettings = Asset<UpgradeSettings>(dataFolder, "UpgradeSettings");
        return settings;
    }

    static T Add<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

    /// <summary>
    /// Passing false to SetParent keeps the label's local position and scale rather than its world
    /// ones.
    /// </summary>
    static Text Label(Transform parent) { var t = Add<Text>("Text"); t.transform.SetParent(parent, false); return t; }

    // The boot scene's objects. GlobalController comes first: it wakes before the others, as the game's
    // script execution order has it.
    public static void Build(LevelSettings settings, string dataFolder)
    {
        var global = Add<GlobalController>("GlobalController");
        global.gameSettings = settings;
        // PublishReferences starts with its default values; no JSON is read for it.
        global.publish = ScriptableObject.CreateInstance<PublishReferences>();
        global.achievements = Asset<AchievementListData>(dataFolder, "AchievementListData");
        global.dailyQuest = Asset<DailyQuestList>(dataFolder, "DailyQuestList");
        global.screenshot = global.gameObject.AddComponent<Screenshot>();
        global.notifications = global.gameObject.AddComponent<NotificationWrapper>();

        Add<AudioManager>("AudioManager");
        var stats = Add<PlayFabStats>("PlayFabStats");
        stats.achievements = global.achievements;
        // The JSON is applied after achievements is set, so an achievements value in
        // PlayFabStats.json would replace the shared list.
        JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(dataFolder, "PlayFabStats.json")), stats);
        Add<SDKManager>("SDKManager");
        Add<RouletteModManager>("RouletteModManager");

        var analytics = Add<AnalyticsModuleManager>("AnalyticsModuleManager");
        analytics.devToDev = analytics.gameObject.AddComponent<DevToDevController>();
        analytics.facebook = analytics.gameObject.AddComponent<FacebookController>();
        analytics.appsFlyer = analytics.gameObject.AddComponent<AppsFlyerController>();
        // The object starts inactive, so its controllers do not wake until it is activated.
        analytics.gameObject.SetActive(false);

        var selector = Add<SceneSelector>("SceneSelector");
        var enabler = selector.gameObject.AddComponent<SelectorEnabler>();
        enabler.selector = selector;
        // objects is private, so it is set by reflection; if it were renamed, GetField would
        // return null and SetValue would throw.
        typeof(SelectorEnabler).GetField("objects", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(enabler, new[] { analytics.gameObject });

        var gdpr = Add<GDPR>("GDPR");
        selector.gdpr = gdpr;
        gdpr.selector = selector;
        gdpr.enabler = enabler;
        gdpr.panel = Add<SLayout>("Panel");
        gdpr.panel.gameObject.AddComponent<Image>();
        gdpr.panel.transform.SetParent(gdpr.transform, false);
        gdpr.title = Label(gdpr.panel.transform);
        gdpr.mainText = Label(gdpr.panel.transform);
        // Both buttons are plain Text labels under the panel, like the title and main text.
        gdpr.acceptButton = Label(gdpr.panel.transform);
        gdpr.readButton = Label(gdpr.panel.transform);
    }
}
