using UnityEngine;

// The sound a trap makes when it hurts a fighter.
[System.Serializable]
public class TrapAudioFiles
{
    public TrapsType type;
    public AudioClip damageClip;
}
