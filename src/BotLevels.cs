/*
 * Asset holding bot level names, an easier level list and a random flag.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "BotLevels")]
public class BotLevels : ScriptableObject
{
    public bool random;
    public List<string> levelNames;
    public List<string> easeLevelNames;
}
