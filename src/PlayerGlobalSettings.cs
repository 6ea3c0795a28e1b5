using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extensions.CharacterStore;

// The player's saved state. GlobalController creates it once; it loads its save when made, and
// SaveToDefaultPath writes it back, so the next start finds the same values.
public class PlayerGlobalSettings : ScriptableObject
{
    public static PlayerGlobalSettings Instance { get; set; }

    const string fileName = "PlayerGlobalSettings";

    [Header("Currencies")]
    public int Points;
    public int Souls;
    public int Energy = 5;
    // DateTime is kept as ticks, since JsonUtility does not save DateTime fields.
    [SerializeField] long timeEnergy;
    public bool Premium;
    [SerializeField] long premiumTime;
    public bool NoAds;

    [Header("Offers")]
    public List<int> OpenedPacks = new List<int>();
    public bool IsStarterShowed;
    public bool IsStarterPurchased;
    public bool IsMasterShowed;
    public bool IsMasterPurchased;
    public bool showMasterBannerFirstTimeOnGO;
    public bool RateFirstTimeShowed;
    public int WinCountForStarterPack;
    public int WinCountForAds;
    public int WinCountForAdsPvP;
    [SerializeField] long starterPackStartTicks;
    [SerializeField] long masterPackStartTicks;
    [SerializeField] long firstPlay;
    public bool FirstPlayDateSaved;

    [Header("Tutorials")]
    public int TutorialsFinished;
    public int CustomMenu;
    public bool Gdpr;

    [Header("Settings")]
    public int ControlsType;
    // Each flag is the state of its settings toggle (SettingButton.IsOn). Sound and Vibro are true
    // while sound effects and vibration are on; Music is true while the music is switched off, as
    // GameSettings toggles it.
    public bool Music;
    public bool Sound = true;
    public bool Vibro = true;
    public List<NotificationSettings> notifications = new List<NotificationSettings>();

    [Header("Match")]
    public int botLevel;
    public bool isFromPvp;
    public string lastLevel;
    public int matchPoints;
    public List<int> pvpPlayedLevels = new List<int>();
    // Round wins per actor in the current match; never saved.
    [NonSerialized] public Dictionary<int, int> matchData = new Dictionary<int, int>();

    [NonSerialized] CharacterObject currentCharacter;

    public DateTime TimeEnergy { get { return new DateTime(timeEnergy); } set { timeEnergy = value.Ticks; } }
    public DateTime PremiumTime { get { return new DateTime(premiumTime); } set { premiumTime = value.Ticks; } }
    public DateTime starterPackStart { get { return new DateTime(starterPackStartTicks); } set { starterPackStartTicks = value.Ticks; } }
    public DateTime masterPackStart { get { return new DateTime(masterPackStartTicks); } set { masterPackStartTicks = value.Ticks; } }
    public DateTime FirstPlay { get { return new DateTime(firstPlay); } set { firstPlay = value.Ticks; } }

    static string SavePath()
    {
        return Application.persistentDataPath + "/Save/";
    }

    void OnEnable()
    {
        LoadManager.Load(this, fileName, SavePath());
        // The first start stamps the date that the master offer counts its 3 days from.
        if (!FirstPlayDateSaved)
        {
            FirstPlay = DateTime.UtcNow;
            FirstPlayDateSaved = true;
            SaveToDefaultPath();
        }
    }

    public void SaveToDefaultPath()
    {
        LoadManager.Save(this, fileName, SavePath());
    }

    // The chosen hero is the one whose save under Save/Characters/ is marked selected; the first
    // hero plays while none is.
    public void LoadSelectedCharacter()
    {
        foreach (HeroType type in Enum.GetValues(typeof(HeroType)))
        {
            var hero = CreateInstance<CharacterObject>();
            hero.characterType = type;
            hero = LoadManager.LoadCharacterData(hero);
            if (hero.isSelected)
            {
                currentCharacter = hero;
                return;
            }
        }
        currentCharacter = CreateInstance<CharacterObject>();
        currentCharacter.characterType = HeroType.Man;
    }

    public CharacterObject GetCurrentObject()
    {
        if (currentCharacter == null)
        {
            LoadSelectedCharacter();
        }
        return currentCharacter;
    }

    public HeroType GetCurrentType()
    {
        return GetCurrentObject().characterType;
    }
}
