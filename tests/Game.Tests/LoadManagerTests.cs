/*
 * Round-trips save data through LoadManager into a test folder under the persistent data path: a
 * JSON save and load, a binary save that keeps its text unreadable, the missing-file case, and one
 * file per hero keyed by HeroType. Every test starts from Engine.Reset, which the constructor
 * calls.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI.Extensions.CharacterStore;
using UnityEngine.UI.Extensions.Managers;
using Xunit;

public class LoadManagerTests
{
    /// <summary>
    /// Serializable with public fields, so one save carries both a number and a string, and the
    /// tests check that both come back.
    /// </summary>
    [Serializable]
    public class Data
    {
        public int coins;
        public string hero;
    }

    public LoadManagerTests() => Engine.Reset();

    /// <summary>
    /// Every save here goes to this folder. The JSON save adds ".json" to the name, while the
    /// binary save keeps the bare name, as the paths checked below show.
    /// </summary>
    static string Folder => Application.persistentDataPath + "/Save/Test/";

    [Fact]
    public void SaveWritesJsonFileAndLoadReadsItBack()
    {
        LoadManager.Save(new Data { coins = 120, hero = "Joker" }, "wallet", Folder);

        Assert.True(File.Exists(Folder + "wallet.json"));
        // Load fills the object it is given and returns it, so a fresh Data with coins 0 and hero
        // null comes back holding 120 and Joker.
        var loaded = LoadManager.Load(new Data(), "wallet", Folder);
        Assert.Equal(120, loaded.coins);
        Assert.Equal("Joker", loaded.hero);
    }

    [Fact]
    public void LoadingAMissingFileGivesTheObjectBackUnchanged()
    {
        var data = new Data { coins = 7 };

        // With no file, both loaders hand back the same instance untouched: coins stays 7 and is
        // not reset to 0.
        Assert.Same(data, LoadManager.Load(data, "absent", Folder));
        Assert.Equal(7, data.coins);
        Assert.Equal(7, LoadManager.LoadBinary(data, "absent", Folder).coins);
    }

    [Fact]
    public void BinarySaveIsEncryptedAndReadsBack()
    {
        LoadManager.SaveBinary(new Data { coins = 55, hero = "Leia" }, "secret", Folder);

        var raw = File.ReadAllText(Folder + "secret");
        // The stored text must not hold the hero's name in plain form, yet LoadBinary still
        // recovers it.
        Assert.DoesNotContain("Leia", raw);
        var loaded = LoadManager.LoadBinary(new Data(), "secret", Folder);
        Assert.Equal(55, loaded.coins);
        Assert.Equal("Leia", loaded.hero);
    }

    [Fact]
    public void TwoHeroesAreSavedUnderCharactersAndLoadBack()
    {
        var joker = ScriptableObject.CreateInstance<CharacterObject>();
        joker.characterType = HeroType.Joker;
        joker.isUnlocked = true;
        joker.adsShowed = 2;
        var leia = ScriptableObject.CreateInstance<CharacterObject>();
        leia.characterType = HeroType.Leia;
        leia.isSelected = true;
        leia.isGirl = true;

        LoadManager.SaveCharacterData(joker);
        LoadManager.SaveCharacterData(leia);

        Assert.True(File.Exists(PathManager.GetCharacterPath() + "Joker.json"));
        Assert.True(File.Exists(PathManager.GetCharacterPath() + "Leia.json"));
        // LoadCharacterData looks a hero up by characterType alone, so Key builds a bare object
        // with only that field set.
        var jokerBack = LoadManager.LoadCharacterData(Key(HeroType.Joker));
        var leiaBack = LoadManager.LoadCharacterData(Key(HeroType.Leia));
        Assert.True(jokerBack.isUnlocked);
        Assert.Equal(2, jokerBack.adsShowed);
        // Flags never set on Joker come back false, so the two hero files do not leak into each
        // other.
        Assert.False(jokerBack.isSelected);
        Assert.True(leiaBack.isSelected && leiaBack.isGirl && !leiaBack.isUnlocked);
    }

    static CharacterObject Key(HeroType type)
    {
        var key = ScriptableObject.CreateInstance<CharacterObject>();
        key.characterType = type;
        return key;
    }
}
