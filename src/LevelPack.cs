/*
 * Asset holding a list of scene names and a random flag, created from the Assets menu.
 */
using UnityEngine;

[CreateAssetMenu]
public class LevelPack : ScriptableObject
{
    public bool random = false;
    public string[] sceneNames;
}
