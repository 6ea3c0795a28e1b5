using UnityEngine;

// The impact sounds of a turret's shots, found by the weapon type the turret fires.
[System.Serializable]
public class TurretAudioFiles
{
    public WeaponType type;
    public AudioClip wallImpactAudio;
    public AudioClip obstacleImpactAudio;
    public AudioClip bodyImpactAudio;
}
