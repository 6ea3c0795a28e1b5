/*
 * Boots the game from the test's Data folder and checks the state three simulated seconds after
 * the Boot scene loads: the Menu scene is active, the settings saved beforehand were read back
 * into a new PlayerGlobalSettings, and the global singletons and the PlayFab login exist.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests
{
    [Fact]
    public void BootSceneEndsInTheMenuWithTheSavedSettings()
    {
        Engine.Reset();
        var earlier = ScriptableObject.CreateInstance<PlayerGlobalSettings>();
        earlier.Points = 321;
        earlier.ControlsType = 2;
        earlier.SaveToDefaultPath();
        // Clearing Instance means the boot must load the saved file instead of finding this
        // object, which the NotSame assertion below confirms.
        PlayerGlobalSettings.Instance = null;

        Boot.AddScenes(Path.Combine(AppContext.BaseDirectory, "Data"));
        SceneManager.LoadScene(0);
        Engine.Step();
        Assert.Equal("Boot", SceneManager.GetActiveScene().name);
        Engine.Run(3f);

        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.NotSame(earlier, PlayerGlobalSettings.Instance);
        Assert.Equal(321, PlayerGlobalSettings.Instance.Points);
        Assert.Equal(2, PlayerGlobalSettings.Instance.ControlsType);
        Assert.True(PlayerGlobalSettings.Instance.Gdpr);
        Assert.NotNull(GlobalController.instance);
        Assert.NotNull(DailyQuestData.Instance);
        Assert.NotNull(Ragdoll.Upgrades.UpgradesData.Instance);
        Assert.True(PlayFab.PlayFabClientAPI.IsClientLoggedIn());
    }
}
