/*
 * Pairs a hero type with its sprite as one serializable entry that can be edited in the Unity
 * inspector and read through two getters.
 */
using UnityEngine;

namespace DailyReward
{
    [System.Serializable]
    class Avatar
    {
        [SerializeField] UnityEngine.UI.Extensions.CharacterStore.HeroType type;
        [SerializeField] Sprite sprite;

        internal UnityEngine.UI.Extensions.CharacterStore.HeroType GetCharacterType()
        {
            return type;
        }
        internal Sprite GetSprite()
        {
            return sprite;
        }
    }
}
