/*
 * Asset of every clip AudioManager plays, grouped by fighters, match and UI, with per-type lists
 * for guns, turrets and traps. The three lookups search those lists by type.
 */
using System.Collections.Generic;
using UnityEngine;

// Every clip the game plays through AudioManager.
[CreateAssetMenu]
public class AudioFiles : ScriptableObject
{
    [Header("Fighters")]
    public AudioClip jumpAudio;
    public AudioClip damageAudio;
    public AudioClip deathAudio;
    /// <summary>
    /// Several punch clips can be set.
    /// </summary>
    public AudioClip[] punchAudio;
    public AudioClip takeGunAudio;
    public AudioClip laserOverload;
    public AudioClip shellAudio;
    public AudioClip firstAidPickUp;
    public AudioClip shieldPickUp;
    /// <summary>
    /// Each entry is matched by its type field; with two entries of one type, the first one listed
    /// wins.
    /// </summary>
    public List<GunAudioFiles> gunAudio = new List<GunAudioFiles>();
    public List<TurretAudioFiles> turretAudio = new List<TurretAudioFiles>();
    public List<TrapAudioFiles> trapAudio = new List<TrapAudioFiles>();

    [Header("Match")]
    public AudioClip waitCharacters;
    public AudioClip startTimerSecond;
    public AudioClip startTimerEnd;
    public AudioClip fightButton;
    public AudioClip firstBlood;
    public AudioClip flawless;
    public AudioClip winAudio;
    public AudioClip loseAudio;
    public AudioClip endSiren;
    public AudioClip endDrums;
    // Seconds from the siren to the drums when sudden death starts.
    public float sirenDrumsDelay = 1f;
    public AudioClip gameOverChestOpenWin;
    public AudioClip gameOverChestOpenLose;
    public AudioClip homeButton;

    [Header("UI")]
    public AudioClip click;
    public AudioClip backButton;
    public AudioClip menuButton;
    public AudioClip select;
    public AudioClip scrolling;
    public AudioClip slidePlane;
    public AudioClip addCoins;
    public AudioClip removeCoins;
    public AudioClip notEnoughCoins;
    public AudioClip addSouls;
    public AudioClip removeSouls;
    public AudioClip notEnoughSouls;
    public AudioClip addEnergy;
    public AudioClip roulettePrizeAudio;
    public AudioClip rouletteCellAudio;

    // Null when no sound is set for the type.
    public GunAudioFiles GetAudioByEnum(WeaponType type)
    {
        return gunAudio.Find(a => a.type == type);
    }

    /// <summary>
    /// Returns the first entry whose type matches, or the element type's default when none does.
    /// </summary>
    public TurretAudioFiles GetTurretAudioByEnum(WeaponType type)
    {
        return turretAudio.Find(a => a.type == type);
    }

    /// <summary>
    /// Same rule as the turret lookup, keyed by trap type.
    /// </summary>
    public TrapAudioFiles GetTrapAudioByEnum(TrapsType type)
    {
        return trapAudio.Find(a => a.type == type);
    }
}
