/*
 * Serializable pairing of a hero type with its bot prefab.
 */
using ArtificialIntelligence;
using UnityEngine;
using UnityEngine.UI.Extensions.CharacterStore;

[System.Serializable]
internal struct BotStruct
{
    [SerializeField]
    internal HeroType heroType;
    [SerializeField]
    internal Bot botPrefab;
}
