/*
 * Holds upgrade configuration as a Unity ScriptableObject asset and answers lookups against it.
 * Callers pass a weapon, shield or bonus type and get back one of three things: its settings, one
 * of its three tiers, or the value of one field inside a tier. Image and description lookups take
 * a field kind instead. Every lookup is a linear scan that compares the type of each entry.
 * SetBotSettings is the one method here that writes outside the asset: it copies the current bot
 * level's template entries over the matching entries in UpgradesData.Instance.otherPlayer.
 * UpgradesList is a separate JSON-serializable container of per-category upgrade data.
 */
using Ragdoll.Upgrades;
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Ragdoll.Upgrades
{
   
    /// <summary>
    /// The attribute adds an entry to the Unity Assets/Create menu, so instances are made as asset
    /// files, not in code.
    /// </summary>
    [CreateAssetMenuAttribute(fileName = "UpgradeSettings", menuName = "UpgradeSettings")]
    public class UpgradeSettings : ScriptableObject
    {
        /// <summary>
        /// The three settings arrays are searched by their entries' type field, and the first match
        /// wins.
        /// </summary>
        public WeaponUpgradeSetting[] weaponUpgrades;
        public BonusUpgradeSetting[] bonusUpgrades;
        public ShieldUpgradeSetting[] shieldUpgrades;
       
        /// <summary>
        /// Each template is picked by comparing its level with
        /// PlayerGlobalSettings.Instance.botLevel in SetBotSettings.
        /// </summary>
        [Header("Bot Templates")]
        public List<BotUpgradeTemplate> botUpgrades;
   
       
        /// <summary>
        /// These lists map a field kind to its sprite and description, for the GetTypeImage and
        /// GetTypeDesc overloads.
        /// </summary>
        [Header("Weapon Type Images")]
        public List<WeaponFieldImage> weaponFieldImages;
        public List<BonusFieldImage> bonusFieldImages;
        public List<ShieldFieldImage> shieldFieldImages;

        /// <summary>
        /// Overwrites the opponent's upgrade entries with those of the template for the current bot
        /// level, one category at a time.
        /// </summary>
        public void SetBotSettings()
        {
            // List.Find returns the element type's default value when no template has this level.
            var template = botUpgrades.Find(x => x.level == PlayerGlobalSettings.Instance.botLevel);
            // Without template settings, otherPlayer keeps the entries it already has.
            if (template.settings == null)
                return;
            // For every template entry, every otherPlayer entry with the same type is replaced,
            // not only the first one. Template types that otherPlayer lacks are not added.
            // OtherPlayer types that the template lacks keep their old values.
            for (int i = 0; i < template.settings.weaponUpgrades.Count; i++)
            {
                for (int j = 0; j < UpgradesData.Instance.otherPlayer.weaponUpgrades.Count; j++)
                {
                    if (template.settings.weaponUpgrades[i].type == UpgradesData.Instance.otherPlayer.weaponUpgrades[j].type)
                    {
                        UpgradesData.Instance.otherPlayer.weaponUpgrades[j] = template.settings.weaponUpgrades[i];
                    }
                }
               
            }

            // Shields follow the same replace-by-type rule as weapons.
            for (int i = 0; i < template.settings.shieldUpgrades.Count; i++)
            {
                for (int j = 0; j < UpgradesData.Instance.otherPlayer.shieldUpgrades.Count; j++)
                {
                    if (template.settings.shieldUpgrades[i].type == UpgradesData.Instance.otherPlayer.shieldUpgrades[j].type)
                    {
                        UpgradesData.Instance.otherPlayer.shieldUpgrades[j] = template.settings.shieldUpgrades[i];
                    }
                }

            }
            // Bonuses follow the same replace-by-type rule, and the three categories do not depend
            // on one another.
            for (int i = 0; i < template.settings.bonusUpgrades.Count; i++)
            {
                for (int j = 0; j < UpgradesData.Instance.otherPlayer.bonusUpgrades.Count; j++)
                {
                    if (template.settings.bonusUpgrades[i].type == UpgradesData.Instance.otherPlayer.bonusUpgrades[j].type)
                    {
                        UpgradesData.Instance.otherPlayer.bonusUpgrades[j] = template.settings.bonusUpgrades[i];
                    }
                }

            }

        }
        /// <summary>
        /// Finds the first image entry for this field kind and returns its sprite.
        /// </summary>
        public Sprite GetTypeImage(WeaponUpgradeField type)
        {
         return   weaponFieldImages.Find(x => x.type == type).image;
        }

        public Sprite GetTypeImage(BonusUpgradeField type)
        {
            return bonusFieldImages.Find(x => x.type == type).image;
        }

        public Sprite GetTypeImage(ShieldUpgradeField type)
        {
            return shieldFieldImages.Find(x => x.type == type).image;
        }

        /// <summary>
        /// The description comes from GetDesc on the same entry that GetTypeImage uses.
        /// </summary>
        public string GetTypeDesc(WeaponUpgradeField type)
        {
            return weaponFieldImages.Find(x => x.type == type).GetDesc();
        }

        public string GetTypeDesc(BonusUpgradeField type)
        {
            return bonusFieldImages.Find(x => x.type == type).GetDesc();
        }

        public string GetTypeDesc(ShieldUpgradeField type)
        {
            return shieldFieldImages.Find(x => x.type == type).GetDesc();
        }

        /// <summary>
        /// Returns the first weapon entry whose type matches.
        /// </summary>
        public WeaponUpgradeSetting GetUpgradeSettings(WeaponType type)
        {
            for (int i = 0; i < weaponUpgrades.Length; i++)
            {
                if (weaponUpgrades[i].type == type)
                {
                    return weaponUpgrades[i];
                }
            }
            // With no match, the caller gets a new default object that is not stored in
            // weaponUpgrades.
            return new WeaponUpgradeSetting();
        }

        public BonusUpgradeSetting GetUpgradeSettings(BonusType type)
        {
            for (int i = 0; i < bonusUpgrades.Length; i++)
            {
                if (bonusUpgrades[i].type == type)
                {
                    return bonusUpgrades[i];
                }
            }
            return new BonusUpgradeSetting();
        }

        public ShieldUpgradeSetting GetUpgradeSettings(ShieldType type)
        {
            for (int i = 0; i < shieldUpgrades.Length; i++)
            {
                if (shieldUpgrades[i].type == type)
                {
                    return shieldUpgrades[i];
                }
            }
            return new ShieldUpgradeSetting();
        }

        /// <summary>
        /// Tier is zero-based: 0 reads tier1, 1 reads tier2 and 2 reads tier3. For example, tier 1
        /// returns the value of the field entry in tier2 that matches field.
        /// </summary>
        public float GetTierEndValue(WeaponType type, WeaponUpgradeField field, int tier)
        {
            for (int i = 0; i < weaponUpgrades.Length; i++)
            {
                if (weaponUpgrades[i].type == type)
                {
                    switch (tier)
                    {
                        case 0: return weaponUpgrades[i].tier1.fields.Find(x => x.field == field).value;
                           
                        case 1:  return weaponUpgrades[i].tier2.fields.Find(x => x.field == field).value;
                           
                        case 2: return weaponUpgrades[i].tier3.fields.Find(x => x.field == field).value;
                           
                    }
                }
            }
            // Returns 0 when no entry has this type or when tier is outside 0 to 2.
            return 0;
        }

        /// <summary>
        /// Uses the same zero-based mapping as GetTierEndValue, but returns the whole tier object.
        /// </summary>
        public WeaponUpgradeTier GetTierData(WeaponType type, int currentTier)
        {
            for (int i = 0; i < weaponUpgrades.Length; i++)
            {
                if (weaponUpgrades[i].type == type)
                {
                    switch (currentTier)
                    {
                        case 0: return weaponUpgrades[i].tier1;

                        case 1: return weaponUpgrades[i].tier2;

                        case 2: return weaponUpgrades[i].tier3;

                    }
                }
            }
            // The fallback is a fresh tier object, so a missing type or an out-of-range tier does
            // not return null.
            return new WeaponUpgradeTier();
        }

        /// <summary>
        /// Same tier mapping for shields, with 0 as the result when nothing matches.
        /// </summary>
        public float GetTierEndValue(ShieldType type, ShieldUpgradeField field, int tier)
        {
            for (int i = 0; i < shieldUpgrades.Length; i++)
            {
                if (shieldUpgrades[i].type == type)
                {
                    switch (tier)
                    {
                        case 0: return shieldUpgrades[i].tier1.fields.Find(x => x.field == field).value;

                        case 1: return shieldUpgrades[i].tier2.fields.Find(x => x.field == field).value;

                        case 2: return shieldUpgrades[i].tier3.fields.Find(x => x.field == field).value;

                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns tier1, tier2 or tier3 for currentTier 0, 1 or 2, or else a new
        /// ShieldUpgradeTier.
        /// </summary>
        public ShieldUpgradeTier GetTierData(ShieldType type, int currentTier)
        {
            for (int i = 0; i < shieldUpgrades.Length; i++)
            {
                if (shieldUpgrades[i].type == type)
                {
                    switch (currentTier)
                    {
                        case 0: return shieldUpgrades[i].tier1;

                        case 1: return shieldUpgrades[i].tier2;

                        case 2: return shieldUpgrades[i].tier3;

                    }
                }
            }
            return new ShieldUpgradeTier();
        }

        /// <summary>
        /// Same tier mapping for bonuses, with 0 as the result when nothing matches.
        /// </summary>
        public float GetTierEndValue(BonusType type, BonusUpgradeField field, int tier)
        {
            for (int i = 0; i < bonusUpgrades.Length; i++)
            {
                if (bonusUpgrades[i].type == type)
                {
                    switch (tier)
                    {
                        case 0: return bonusUpgrades[i].tier1.fields.Find(x => x.field == field).value;

                        case 1: return bonusUpgrades[i].tier2.fields.Find(x => x.field == field).value;

                        case 2: return bonusUpgrades[i].tier3.fields.Find(x => x.field == field).value;

                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns tier1, tier2 or tier3 for currentTier 0, 1 or 2, or else a new BonusUpgradeTier.
        /// </summary>
        public BonusUpgradeTier GetTierData(BonusType type, int currentTier)
        {
            for (int i = 0; i < bonusUpgrades.Length; i++)
            {
                if (bonusUpgrades[i].type == type)
                {
                    switch (currentTier)
                    {
                        case 0: return bonusUpgrades[i].tier1;

                        case 1: return bonusUpgrades[i].tier2;

                        case 2: return bonusUpgrades[i].tier3;

                    }
                }
            }
            return new BonusUpgradeTier();
        }
    }


    

    
    /// <summary>
    /// Marked Serializable for Unity, and each list is marked JsonProperty for Newtonsoft.Json.
    /// </summary>
    [Serializable]
    public class UpgradesList
    {
        /// <summary>
        /// Each list starts empty, so a new instance has no null lists.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public List<WeaponUpgradeData> weaponUpgrades = new List<WeaponUpgradeData>();
        [Newtonsoft.Json.JsonProperty]
        public List<ShieldUpgradeData> shieldUpgrades = new List<ShieldUpgradeData>();
        [Newtonsoft.Json.JsonProperty]
        public List<BonusUpgradeData> bonusUpgrades = new List<BonusUpgradeData>();
    }
}
