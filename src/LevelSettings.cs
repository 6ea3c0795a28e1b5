/*
 * Asset grouping tuning values for levels, networking, aim assist, punches, sharing,
 * notifications, specials, layers, upgrades and shield effects, created through the Assets menu
 * and edited in the Inspector. It holds data only. Apart from facebookPostLink it has no logic,
 * and the Header and Tooltip attributes only group and annotate fields in the Inspector.
 */
using UnityEngine;
using Ragdoll.Upgrades;

[CreateAssetMenu]
public class LevelSettings : ScriptableObject
{

    public float energyCheckTime = 5f;
    public float coinAnimationTime = 3f;
    public float soulAnimationTime = 3f;
    public float delayBeforeSceneLoad = 3f;
    public int effectsForScreenshot1 = 5;
    public int effectsForScreenshot2 = 5;
    public float disableGunTime = 2f;
    public float trampolineCooldown = 3f; 

    public GameObject healEffect;
    public GameObject damageEffect;
    public BotLevels botLevels;
    public LevelPack pvpLevels;

    [Header("MultiPlayer setup")]
    public float timeToLoadSingle = 3f;
    public string OverallMultiVersion = "MultyTest";
    public bool changeRate = false;
    public int sendRate = 254;
    public int sendRateOnSerialize = 254;
    public bool showPing = false;
    public float photonTimeOut = 10f;

    [Header("Aim assist")]
    public float distanceToCheck = 8f;
    public float assistAngle = 10f;

    [Header("Aim Setup")]

    public AimSettings aimSettings;

    [Header("Punch")]
    public float punchDamage = 25f;
    public float punchDeathForce = 500f;
    /// <summary>
    /// This tooltip belongs to roundTime, although the field sits under the Punch header.
    /// </summary>
    [Tooltip("The time for the round")]
    public float roundTime = 60f;

    public GameObject punchEffect;

    public float punchForce;

    public Vector2 dropGunForce;

    public float dropChance = 0.5f;
    public float takeCooldown = 0.5f;
    public float knuckleRadius = 0.1f;
    public float meleeCooldown = 0.5f;
    public float charStopTimer = 0.15f;

    [Header("Share")]
    public string facebookLinkText;
    public string instagramText;
    /// <summary>
    /// This value is built on each read from the running app's bundle identifier, so it follows
    /// whatever identifier the build has. It has no backing field and is not serialized.
    /// </summary>
    public string facebookPostLink { get { return "https://play.google.com/store/apps/details?id=" + Application.identifier; } }

    [Header("Notifications")]
    public Notifications notifications;

    [Header("Specials")]
    public SpecialSetup specials;

    [Header("LayerMask setup")]
    public LayerSetup layerMask;

    [Header("Upgrades")]
    public UpgradeSettings upgradeSettings;

    [Header("Shield Effects")]
    public ShieldEffects shieldEffects;
}
