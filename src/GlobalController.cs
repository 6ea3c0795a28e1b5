/*
 * A persistent singleton that keeps the first instance alive across scene loads and creates the
 * settings, daily-quest and upgrade data objects when they are missing. Awake also turns on vsync,
 * sets a 60 fps target and keeps the screen awake. The class also deletes saved files and tells
 * whether a player id belongs to the local player.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Photon.Pun;

/// <summary>
/// Unity serializes enums as their integer values, so reordering these members changes the meaning
/// of stored values.
/// </summary>
public enum WeaponType
{
    Pistol,
    Rifle,
    AssaultRifle,
    Shotgun,
    Portal,
    SWord,
    Axe,
    Mace,
    MachineGun,
    LaserGun
}

/// <summary>
/// Serializable so the inspector can edit lists of these: one set of clips per weapon type.
/// </summary>
[System.Serializable]
public class GunAudioFiles
{
    public WeaponType type;
    public AudioClip shootAudio;
    public AudioClip wallImpactAudio;
    public AudioClip obstacleImpactAudio;
    public AudioClip bodyImpactAudio;
}

/// <summary>
/// Persistent singleton that loads player, quest and upgrade data and initializes ads.
/// </summary>
public class GlobalController : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; later copies are destroyed.
    /// </summary>
    public static GlobalController instance;

    public PublishReferences publish;

    public bool useAds;

    public LevelSettings gameSettings;
    public AchievementListData achievements;
    public DailyQuestList dailyQuest;

    public Screenshot screenshot;
	public NotificationWrapper notifications;

    AdsModel ads;

    void Awake()
    {
        SingletoneInit();
        LoadAllData();
        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 60;
        // SleepTimeout.NeverSleep keeps the screen awake.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    /// <summary>
	/// Loads all persistent data and initializes ads
	/// </summary>
	public void LoadAllData()
    {
        LoadGamePrefs();

        LoadDailyQuestData();

        LoadUpgradesData();

        // The saved no-ads setting can only turn ads off; it never turns the inspector value back
        // on.
        if (PlayerGlobalSettings.Instance.NoAds)
        {
            useAds = false;
        }

        InitializeAds();
    }

    void InitializeAds()
    {
        if (ads == null)
        {
            // Created once per controller; later calls keep the existing instance.
            ads = ScriptableObject.CreateInstance("AdsModel") as AdsModel;
        }
    }

    void SingletoneInit()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            if (instance != this)
            {
                // A duplicate controller, for example one from a reloaded scene, is destroyed at
                // once so only the first survives.
                DestroyImmediate(gameObject);
            }
        }
    }

    /// <summary>
    /// Virtual so a subclass can supply its own settings loading.
    /// </summary>
    protected virtual void LoadGamePrefs()
    {
        if (PlayerGlobalSettings.Instance == null)
        {
            PlayerGlobalSettings.Instance = ScriptableObject.CreateInstance("PlayerGlobalSettings") as PlayerGlobalSettings;
        }
    }

    void LoadDailyQuestData()
    {
        if (DailyQuestData.Instance == null)
        {
            DailyQuestData.Instance = ScriptableObject.CreateInstance("DailyQuestData") as DailyQuestData;
        }
    }

    void LoadUpgradesData()
    {
        if (Ragdoll.Upgrades.UpgradesData.Instance == null)
        {
            Ragdoll.Upgrades.UpgradesData.Instance = ScriptableObject.CreateInstance("UpgradesData") as Ragdoll.Upgrades.UpgradesData;
        }
        // Bot upgrades are set only when the active scene is not build index 0.
        if (SceneManager.GetActiveScene().buildIndex != 0)
        {
            Ragdoll.Upgrades.UpgradesData.Instance.SetBotUpgrades();
        }
    }

    public void ClearPersistentData()
    {
        // Deletes every file, and every subdirectory with its contents, under persistentDataPath,
        // and keeps the root folder; data objects already in memory are untouched.
        DirectoryInfo dirInfo = new DirectoryInfo(Application.persistentDataPath);
        FileInfo[] files = dirInfo.GetFiles();
        foreach (FileInfo file in files)
        {
            file.Delete();
        }
        DirectoryInfo[] dirs = dirInfo.GetDirectories();
        foreach (DirectoryInfo dir in dirs)
        {
            dir.Delete(true);
        }
    }

    public bool IsLocal(int id)
    {
        // Online, an id is local when it equals the local Photon ActorNumber; offline, only id 0
        // is local, so IsLocal(0) is true and IsLocal(1) is false.
        if (PhotonNetwork.IsConnected)
        {
            if (id == PhotonNetwork.LocalPlayer.ActorNumber)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            if (id == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
