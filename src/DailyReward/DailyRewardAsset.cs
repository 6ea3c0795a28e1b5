/*
 * Describes one calendar gift: its type and amount are serialized, while icon and skinPrize are
 * filled at runtime. For Skin gifts, SetSkinReward loads every hero's data, then picks a locked
 * hero as the prize (Thanos for the gift at index 7, Leia for any other), or turns the gift into a
 * single Energy reward when that hero is already unlocked.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI.Extensions.CharacterStore;
using Object = UnityEngine.Object;
using UnityEngine.UI.Extensions.Managers;

//Data for prize
namespace DailyReward
{
    [Serializable]
    class DailyRewardAsset
    {
        [SerializeField]
        DailyRewardType rewardType;
        [SerializeField]
        int amount;
        /// <summary>
        /// Without SerializeField these internal fields are not saved by Unity; SetupGifts and
        /// SetSkinReward assign them.
        /// </summary>
        internal Sprite icon;
        internal CharacterObject skinPrize;

        #region Different methods for getting fields outside
        internal DailyRewardType GetDailyRewardType()
        {
            return rewardType;
        }

        internal int GetAmount()
        {
            return amount;
        }
        /// <summary>
        /// Example: amount 600 gives 1200.
        /// </summary>
        internal int GetDouble()
        {
            return amount * 2;
        }
        #endregion

        internal void SetSkinReward(List<Avatar> skinAvatar)
        {
            var component = Object.FindObjectOfType<DailyRewardComponent>();
            var characters = new List<CharacterObject>();
            // Hero data is loaded before the guard below, so it runs even for non-Skin gifts.
            characters.AddRange(DataSet());

            if (component == null || rewardType != DailyRewardType.Skin)
            {
                return;
            }

            if (component.gifts.IndexOf(this) == 7)
            {
                // Requires a Thanos entry that is still locked; skinAvatar must also contain a
                // Thanos avatar for the icon lookup.
                if (characters.Exists(a => a.characterType == HeroType.Thanos && a.isUnlocked == false))
                {
                    skinPrize = characters.Find(a => a.characterType == HeroType.Thanos);
                    icon = skinAvatar.Find(a => a.GetCharacterType() == HeroType.Thanos).GetSprite();
                }
                else
                {
                    SetEnergyRewardType(component);
                }
            }
            else
            {
                if (characters.Exists(a => a.characterType == HeroType.Leia && a.isUnlocked == false))
                {
                    skinPrize = characters.Find(a => a.characterType == HeroType.Leia);
                    icon = skinAvatar.Find(a => a.GetCharacterType() == HeroType.Leia).GetSprite();
                }
                else
                {
                    SetEnergyRewardType(component);
                }
            }
        }

        private void SetEnergyRewardType(DailyRewardComponent component)
        {
            // Borrows the icon of the first Energy gift, which must exist, and rewrites this gift
            // to 1 Energy for the rest of the session.
            icon = component.gifts.Find(a => a.rewardType == DailyRewardType.Energy).icon;
            rewardType = DailyRewardType.Energy;
            amount = 1;
        }

        private List<CharacterObject> DataSet()
        {
            List<CharacterObject> list = new List<CharacterObject>();

            //Loading resorse by heroType

            string path = PathManager.GetCharacterPath();

            foreach (var heroType in (HeroType[])Enum.GetValues(typeof(HeroType)))
            {
                string fileName = heroType.ToString();

                // One fresh CharacterObject per HeroType, tagged with its type, is passed to
                // LoadManager.Load with the hero name as file name; the returned object goes into
                // the list.
                CharacterObject characterObject = ScriptableObject.CreateInstance<CharacterObject>();
                characterObject.characterType = heroType;

                list.Add(LoadManager.Load(characterObject, fileName, path));
                characterObject.hideFlags = HideFlags.HideAndDontSave;
            }
            return list;
        }
    }
}
