/*
 * Checks that upgrade data is kept separately for the local player (true) and the bot (false). The
 * first test checks that a local weapon upgrade survives destroying and recreating the store. The
 * second test checks that a bot gets the upgrade template matching its configured level. Each test
 * first calls Engine.Reset so that no state carries over from the other test.
 */
using System.Collections.Generic;
using Ragdoll.Upgrades;
using UnityEngine;
using Xunit;

public class UpgradesTests
{
    /// <summary>
    /// Creates the store by type name and casts with as, so a failed lookup yields null rather than
    /// throwing.
    /// </summary>
    static UpgradesData Create() => ScriptableObject.CreateInstance("UpgradesData") as UpgradesData;

    [Fact]
    public void LocalUpgradeIsSavedAndLoadedByTheNextUpgradesData()
    {
        Engine.Reset();
        UpgradesData.Instance = Create();
        var pistol = UpgradesData.Instance.GetUpgradeData(WeaponType.Pistol, true);
        pistol.AddValue(WeaponUpgradeField.damage, 5);
        pistol.level = 2;

        // The object goes away as on quitting (OnDisable saves); the next start creates it again.
        Object.DestroyImmediate(UpgradesData.Instance);
        UpgradesData.Instance = Create();

        var loaded = UpgradesData.Instance.GetUpgradeData(WeaponType.Pistol, true);
        Assert.Equal(2, loaded.level);
        Assert.Equal(5f, loaded.Damage);
        // The bot side of the same weapon must stay at level 0, because only the local side was
        // changed.
        Assert.Equal(0, UpgradesData.Instance.GetUpgradeData(WeaponType.Pistol, false).level);
    }

    [Fact]
    public void BotTakesTheTemplateOfItsLevel()
    {
        Engine.Reset();
        UpgradesData.Instance = null;
        var template = new UpgradesList();
        // Damage 3 and level 4 are the values the bot must end up with; the other constructor
        // arguments are zero.
        template.weaponUpgrades.Add(new WeaponUpgradeData(3, 0, 0, 0) { type = WeaponType.Rifle, level = 4 });
        var upgradeSettings = ScriptableObject.CreateInstance<UpgradeSettings>();
        upgradeSettings.botUpgrades = new List<BotUpgradeTemplate> { new BotUpgradeTemplate { level = 2, settings = template } };
        var levelSettings = ScriptableObject.CreateInstance<LevelSettings>();
        levelSettings.upgradeSettings = upgradeSettings;
        Engine.Build(() => new GameObject("GlobalController").AddComponent<GlobalController>().gameSettings = levelSettings);
        // Level 2 matches the only template's level, so that template is the one the bot should
        // get.
        PlayerGlobalSettings.Instance.botLevel = 2;

        // A single-player game starts (Launcher.StartGame).
        UpgradesData.Instance.SetBotUpgrades();

        var bot = UpgradesData.Instance.GetUpgradeData(WeaponType.Rifle, false);
        Assert.Equal(4, bot.level);
        Assert.Equal(3f, bot.Damage);
        // The local side and weapons not in the template must stay at level 0.
        Assert.Equal(0, UpgradesData.Instance.GetUpgradeData(WeaponType.Rifle, true).level);
        Assert.Equal(0, UpgradesData.Instance.GetUpgradeData(WeaponType.Pistol, false).level);
    }
}
