/*
 * Keeps each weapon's bought upgrade amounts and reads the tier tables that bound them and set
 * their prices. WeaponUpgradeData stores per-field deltas with the current tier and level, and
 * CanUpgradeField checks a delta against the tier ends held in the global game settings.
 * ShieldUpgradeSetting and WeaponUpgradeSetting each hold a base price, start values and three
 * tiers of per-field increments. They read the player's stored data through UpgradesData.Instance
 * on every call to work out prices and shop values, and cache nothing. The remaining structs pair
 * field enums with sprites and text, and swap a menu title between two sprites.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Newtonsoft.Json;
using Ragdoll.Boosts;

namespace Ragdoll.Upgrades
{
    /// <summary>
    /// Holds one weapon's accumulated upgrade amounts as deltas on top of its start values, plus
    /// the tier and level reached. The JsonProperty fields are what gets serialized, and the
    /// JsonIgnore properties expose the same fields without writing them twice.
    /// </summary>
    [Serializable]
    public class WeaponUpgradeData
    {
        [JsonProperty]
        public WeaponType type;
        [JsonProperty]
        [SerializeField]
        private float damage;
        [JsonProperty]
        [SerializeField]
        private float spread;
        [JsonProperty]
        [SerializeField]
        private float rate;
        [JsonProperty]
        [SerializeField]
        private float distance;
        [JsonProperty]
        [SerializeField]
        private float extraShot;
        [JsonProperty]
        [SerializeField]
        private float bulletLifeTime;
        [JsonProperty]
        [SerializeField]
        private float cooldown;
        [JsonProperty]
        [SerializeField]
        private float extraBurst;
        [JsonProperty]
        [SerializeField]
        private float crabSpeed;
        /// <summary>
        /// The pricing code in both setting structs adds this after the full level counts of the
        /// tiers before currentTier.
        /// </summary>
        [JsonProperty]
        internal int level;
        /// <summary>
        /// CheckValue treats any value of 2 or more like 2, while the pricing treats values above 2
        /// as maxed.
        /// </summary>
        [JsonProperty]
        internal int currentTier;

        [JsonIgnore]
        public float Damage { get => damage; set => damage = value; }
        [JsonIgnore]
        public float Spread { get => spread; set => spread = value; }
        [JsonIgnore]
        public float Rate { get => rate; set => rate = value; }
        [JsonIgnore]
        public float Distance { get => distance; set => distance = value; }
        [JsonIgnore]
        public float ExtraShot { get => extraShot; set => extraShot = value; }
        [JsonIgnore]
        public float BulletLifeTime { get => bulletLifeTime; set => bulletLifeTime = value; }
        [JsonIgnore]
        public float Cooldown { get => cooldown; set => cooldown = value; }
        [JsonIgnore]
        public float ExtraBurst { get => extraBurst; set => extraBurst = value; }
        [JsonIgnore]
        public float CrabSpeed { get => crabSpeed; set => crabSpeed = value; }

        /// <summary>
        /// Adds value to the matching field; a field not listed leaves the data unchanged and
        /// raises no error.
        /// </summary>
        internal void AddValue(WeaponUpgradeField field, float value)
        {
            switch (field)
            {
                case WeaponUpgradeField.distance: distance += value; break;
                case WeaponUpgradeField.rate: rate += value; break;
                case WeaponUpgradeField.damage: damage += value; break;
                case WeaponUpgradeField.spread: spread += value; break;
                case WeaponUpgradeField.extraShot: extraShot += value; break;
                case WeaponUpgradeField.bulletLifeTime: bulletLifeTime += value; break;
                case WeaponUpgradeField.cooldown: cooldown += value; break;
                case WeaponUpgradeField.extraBurst: extraBurst += value; break;
                case WeaponUpgradeField.crabSpeed: crabSpeed += value; break;
            }
        }

        /// <summary>
        /// Unlisted fields read as 0, the same as a cleared field.
        /// </summary>
        internal float GetValue(WeaponUpgradeField field)
        {
            switch (field)
            {
                case WeaponUpgradeField.distance: return distance;
                case WeaponUpgradeField.rate: return rate;
                case WeaponUpgradeField.damage: return damage;
                case WeaponUpgradeField.spread: return spread;
                case WeaponUpgradeField.extraShot: return extraShot;
                case WeaponUpgradeField.bulletLifeTime: return bulletLifeTime;
                case WeaponUpgradeField.cooldown: return cooldown;
                case WeaponUpgradeField.extraBurst: return extraBurst;
                case WeaponUpgradeField.crabSpeed: return crabSpeed;
                default: return 0;
            }
        }

        internal void SetValue(WeaponUpgradeField field, float value)
        {
            switch (field)
            {
                case WeaponUpgradeField.distance: distance = value; break;
                case WeaponUpgradeField.rate: rate = value; break;
                case WeaponUpgradeField.damage: damage = value; break;
                case WeaponUpgradeField.spread: spread = value; break;
                case WeaponUpgradeField.extraShot: extraShot = value; break;
                case WeaponUpgradeField.bulletLifeTime: bulletLifeTime = value; break;
                case WeaponUpgradeField.cooldown: cooldown = value; break;
                case WeaponUpgradeField.extraBurst: extraBurst = value; break;
                case WeaponUpgradeField.crabSpeed: crabSpeed = value; break;
            }
        }

        /// <summary>
        /// Resets every amount and both counters but keeps type, so the data still belongs to the
        /// same weapon.
        /// </summary>
        internal void ClearAll()
        {
            distance = 0;
            rate = 0;
            damage = 0;
            spread = 0;
            extraShot = 0;
            bulletLifeTime = 0;
            cooldown = 0;
            extraBurst = 0;
            crabSpeed = 0;
            currentTier = 0;
            level = 0;
        }

        /// <summary>
        /// True while the field's delta has not yet landed on the cumulative end of the current
        /// tier.
        /// </summary>
        internal bool CanUpgradeField(WeaponUpgradeField field)
        {
            // Needs GlobalController.instance and its gameSettings to exist. Indices 0 to 2 select
            // tiers 1 to 3. All three are read before the switch, so an unlisted field still runs
            // the lookups and then returns false.
            var tier1 = GlobalController.instance.gameSettings.upgradeSettings.GetTierEndValue(type, field, 0);
            var tier2 = GlobalController.instance.gameSettings.upgradeSettings.GetTierEndValue(type, field, 1);
            var tier3 = GlobalController.instance.gameSettings.upgradeSettings.GetTierEndValue(type, field, 2);
            switch (field)
            {
                case WeaponUpgradeField.distance:
                    return CheckValue(distance, tier1, tier2, tier3);
                case WeaponUpgradeField.rate:
                    return CheckValue(rate, tier1, tier2, tier3);
                case WeaponUpgradeField.damage:
                    return CheckValue(damage, tier1, tier2, tier3);
                case WeaponUpgradeField.spread:
                    return CheckValue(spread, tier1, tier2, tier3);
                case WeaponUpgradeField.extraShot:
                    return CheckValue(extraShot, tier1, tier2, tier3);
                case WeaponUpgradeField.bulletLifeTime:
                    return CheckValue(bulletLifeTime, tier1, tier2, tier3);
                case WeaponUpgradeField.cooldown:
                    return CheckValue(cooldown, tier1, tier2, tier3);
                case WeaponUpgradeField.extraBurst:
                    return CheckValue(extraBurst, tier1, tier2, tier3);
                case WeaponUpgradeField.crabSpeed:
                    return CheckValue(crabSpeed, tier1, tier2, tier3);
            }
            return false;
        }

        /// <summary>
        /// Compares magnitudes only, so a field whose tier values are negative is judged like a
        /// positive one. Example: currentTier 1, tier1 -0.2, tier2 -0.3, leftSide -0.4 gives |0.4 -
        /// 0.5| = 0.1 &gt; 0.0001, so upgrading is still allowed. At -0.5 it returns false.
        /// </summary>
        private bool CheckValue(float leftSide, float tier1, float tier2, float tier3)
        {
            if(currentTier == 0)
            {
                // Sums built from many float additions rarely equal the tier end exactly, so the
                // 0.0001 tolerance treats a near hit as reaching it.
                if (Mathf.Abs(Mathf.Abs(leftSide) - Mathf.Abs(tier1)) > 0.0001f)
                    return true;
                else
                    return false;
            }
            else if(currentTier == 1)
            {
                if (Mathf.Abs(Mathf.Abs(leftSide) - Mathf.Abs((tier1 + tier2))) > 0.0001f)
                    return true;
                else
                    return false;
            }
            else
            {
                // Any currentTier above 1 lands here and compares against the total of all three
                // tiers.
                if (Mathf.Abs(Mathf.Abs(leftSide) - Mathf.Abs((tier1 + tier2 + tier3))) > 0.0001f)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Only these four amounts are set. The other amounts, level and currentTier start at zero,
        /// and type takes its default enum value.
        /// </summary>
        public WeaponUpgradeData(float damage, float distance, float rate, float spread)
        {
            this.damage = damage;
            this.distance = distance;
            this.rate = rate;
            this.spread = spread;
        }

        /// <summary>
        /// Sums only damage, distance, rate and spread through the four-value constructor. The
        /// result's other amounts, type, level and currentTier are defaults and are not taken from
        /// either operand.
        /// </summary>
        public static WeaponUpgradeData operator +(WeaponUpgradeData x, WeaponUpgradeData y)
        {
            return new WeaponUpgradeData(x.damage + y.damage, 
                                    x.distance + y.distance,
                                    x.rate + y.rate, 
                                    x.spread + y.spread);
        }
    }

    /// <summary>
    /// Pairs a shield field with the sprite and description shown for it. desc is serialized for
    /// the Inspector but private, and is read through GetDesc.
    /// </summary>
    [Serializable]
    public struct ShieldFieldImage
    {
        public ShieldUpgradeField type;
        public Sprite image;
        [SerializeField]
        private string desc;

        internal string GetDesc() => desc;
    }

    /// <summary>
    /// Shop configuration for one shield: base prices, start values in bdata, and three tiers of
    /// per-field increments. Each price or value call fetches the player's current data again, so
    /// results always follow that data.
    /// </summary>
    [Serializable]
    public struct ShieldUpgradeSetting
    {
        internal int index;
        
        public ShieldType type;

        [SerializeField]
        internal BoostData bdata;
        public ShieldUpgradeTier tier1;
        public ShieldUpgradeTier tier2;
        public ShieldUpgradeTier tier3;
        public UpgradeMenuInfo info;

        /// <summary>
        /// Shows price for copper with level upgrades 
        /// </summary>
        internal int GetCoinPrice() => info.coinPrice + ExtraPrice(100);
        /// <summary>
        /// Shows price for gold with level upgrades 
        /// </summary>
        internal int GetSoulsPrice() => info.soulsPrice + ExtraSouls(5);

        /// <summary>
        /// With i = 100, as GetCoinPrice passes it, each bought level adds 100 and each completed
        /// tier counts in full. Example: coinPrice 500, tier1.levelsToEndTier 5, currentTier 1,
        /// level 2 gives 500 + 5*100 + 2*100 = 1200.
        /// </summary>
        private int ExtraPrice(int i)
        {
            var curData = UpgradesData.Instance.GetUpgradeData(type, true);
            //level + max copper from tier (or gold)
            if (curData.currentTier == 0)
            {
                return curData.level * i;
            }
            else if (curData.currentTier == 1)
            {
                return tier1.levelsToEndTier * i + curData.level * i;
            }
            else if (curData.currentTier == 2)
            {
                return tier1.levelsToEndTier * i + tier2.levelsToEndTier * i + curData.level * i;
            }
            else
                // A maxed upgrade costs int.MaxValue in all, which no balance reaches; more would wrap negative.
                return int.MaxValue - info.coinPrice;
            //i is a multiplier for price normalizing and keep the progression simple
        }
        /// <summary>
        /// Unlike the coin price, level only counts in tier 0. From tier 1 on, the extra is fixed
        /// at tier1.levelsToEndTier * i and tier2 is never added. Example with i = 5, soulsPrice 20
        /// and tier1.levelsToEndTier 5: every tier above 0 costs 45.
        /// </summary>
        private int ExtraSouls(int i)
        {
            var curData = UpgradesData.Instance.GetUpgradeData(type, true);
            //level + max gold from prev tier
            if (curData.currentTier == 0)
            {
                return curData.level * i;
            }
            else
                return tier1.levelsToEndTier * i;
            //i is a multiplier for price normalizing and keep the progression simple
        }

        /// <summary>
        /// Tier 2 and tier 3 values are running totals that include every earlier tier's increment
        /// for the field.
        /// </summary>
        internal float GetTier1UpgradeValue(ShieldUpgradeField field) => tier1.GetFieldValue(field);
        internal float GetTier2UpgradeValue(ShieldUpgradeField field) => tier1.GetFieldValue(field) + tier2.GetFieldValue(field);
        internal float GetTier3UpgradeValue(ShieldUpgradeField field) => tier1.GetFieldValue(field) + tier2.GetFieldValue(field) + tier3.GetFieldValue(field);
        /// <summary>
        /// Maps field and shield type to the matching start value in bdata. Pairs not listed, such
        /// as distance on a basic shield, break out of the switch, log an error and return 0.
        /// </summary>
        internal float GetStartValue(ShieldUpgradeField field)
        {
            switch (field)
            {
                case ShieldUpgradeField.damage:
                    if (type == ShieldType.thorns) return bdata.SpinesShield.damage;
                    else if (type == ShieldType.shock) return bdata.LightningShield.damage;
                    break;     
                case ShieldUpgradeField.distance:
                    if (type == ShieldType.thorns) return bdata.SpinesShield.distance;
                    break;
                case ShieldUpgradeField.hp:
                    if (type == ShieldType.basic) return bdata.BasicShield.hp;
                    else if (type == ShieldType.mirror) return bdata.MirrorShield.hp;
                    else if (type == ShieldType.shock) return bdata.LightningShield.hp;
                    else if (type == ShieldType.thorns) return bdata.SpinesShield.hp;
                    break;
                case ShieldUpgradeField.reflect:
                    if (type == ShieldType.mirror) return bdata.MirrorShield.reflection;
                    break;
                case ShieldUpgradeField.resistance:
                    if (type == ShieldType.basic) return bdata.BasicShield.absorb;
                    else if (type == ShieldType.mirror) return bdata.MirrorShield.absorb;
                    else if (type == ShieldType.shock) return bdata.LightningShield.absorb;
                    else if (type == ShieldType.thorns) return bdata.SpinesShield.absorb;
                    break;
            }
            MonoDebug.LogError("No properties for upgrade found. Return 0", true);
            return 0;
        }

        /// <summary>
        /// Returns the value to show for a tier and how far the stored delta has got through that
        /// tier. value stays at the previous tier's end until the delta reaches this tier's end
        /// within 1e-05, then jumps to this tier's end. Example: start 100, tier1 20, delta 10,
        /// tier 0 gives value 100 and targetLevel 0.5; delta 20 gives 120 and 1.
        /// </summary>
        internal (float value, float targetLevel) GetShopUpgradeValue(ShieldUpgradeField field, int tier)
        {
            var curData = UpgradesData.Instance.GetUpgradeData(type, true);
            //Current value, Target Level, Current value which we need to upgrade
            float value = 0;
            float targetLevel = 0;
            //Base start value
            float curValue = GetStartValue(field);
            //Value of current state
            float stateValue = curData.GetValue(field);
            //All possible tier levels
            float tier1Value = tier1.GetFieldValue(field);
            float tier2Value = tier2.GetFieldValue(field);
            float tier3Value = tier3.GetFieldValue(field);

            // Only 0 and 1 are matched explicitly; any other number, negatives included, is
            // handled as tier 3.
            switch (tier)
            {
                case 0: //Tier 1
                    // Unlike CheckValue, this comparison is signed and uses 1e-05 rather than
                    // 0.0001.
                    value = Mathf.Abs(stateValue - tier1Value) >= 1e-05f ? curValue : curValue + tier1Value;
                    // If this tier's increment for the field is 0, the float division gives
                    // Infinity or NaN instead of throwing.
                    targetLevel = stateValue / tier1Value;
                    break;
                case 1: //Tier 2
                    value = Mathf.Abs(stateValue - (tier1Value + tier2Value)) >= 1e-05f ? curValue + tier1Value : curValue + tier1Value + tier2Value;
                    // Subtracting the earlier tiers' increments leaves only the progress made
                    // inside tier 2.
                    targetLevel = (stateValue - tier1Value) / tier2Value;
                    break;
                default:
                    value = Mathf.Abs(stateValue - (tier1Value + tier2Value + tier3Value)) >= 1e-05f ? curValue + tier1Value + tier2Value : curValue + tier1Value + tier2Value + tier3Value;
                    targetLevel = (stateValue - tier1Value - tier2Value) / tier3Value;
                    break;
            }

            return (value, targetLevel);
        }
    }

    /// <summary>
    /// One tier of a shield upgrade: how many levels it spans and the increment each listed field
    /// gets across it.
    /// </summary>
    [Serializable]
    public struct ShieldUpgradeTier
    {
        public int levelsToEndTier;
        public List<ShieldUpgradeFieldData> fields;

        /// <summary>
        /// Returns the first entry whose field matches; later duplicates are ignored.
        /// </summary>
        internal float GetFieldValue(ShieldUpgradeField field) => fields.Find(x => x.field == field).value;
        /// <summary>
        /// The test is an exact comparison with 0, so any nonzero increment counts, however small
        /// or negative.
        /// </summary>
        internal bool ValueNotNull(ShieldUpgradeField field)
        {
            if (GetFieldValue(field) != 0)
                return true;
            return false;    
        }
        internal bool AllValuesNull()
        {
            // TrueForAll returns true for an empty list, so a tier with no fields counts as all
            // zero.
            if (fields.TrueForAll(x => x.value == 0))
                return true;
            return false;
        }
    }

    /// <summary>
    /// Shop display data shared by weapons and shields. The setting structs add their level-based
    /// extras to coinPrice and soulsPrice.
    /// </summary>
    [Serializable]
    public struct UpgradeMenuInfo
    {
        public int coinPrice;
        public int soulsPrice;
        [SerializeField]
        private string shopName;
        public Sprite icon;
        /// <summary>
        /// Disabled = not for sale + not for display in shop
        /// </summary>
        [SerializeField]
        internal bool disabled;

        internal string GetShopName() => shopName;
    }
    /// <summary>
    /// UI references for one upgrade menu tab.
    /// </summary>
    [Serializable]
    public struct UpgradeMenuItem
    {
        public Image titleImage;
        public EventTrigger titleButton;
        public Sprite activeSprite;
        public Sprite inactiveSprite;
        public RectTransform groupRect;

        /// <summary>
        /// true shows activeSprite and false shows inactiveSprite; nothing else in the group
        /// changes.
        /// </summary>
        internal void SetActiveSprite(bool b)
        {
            if (b) titleImage.sprite = activeSprite;
            else titleImage.sprite = inactiveSprite;
        }
    }

    /// <summary>
    /// The weapon counterpart of ShieldFieldImage, keyed by WeaponUpgradeField.
    /// </summary>
    [Serializable]
    public struct WeaponFieldImage
    {
        public WeaponUpgradeField type;
        public Sprite image;
        [SerializeField]
        private string desc;

        internal string GetDesc() => desc;
    }

    /// <summary>
    /// Shop configuration for one weapon. Prices and tier lookups follow the same rules as
    /// ShieldUpgradeSetting, but start values come from WeaponStartProperties instead of BoostData.
    /// </summary>
    [Serializable]
    public struct WeaponUpgradeSetting
    {
        internal int index;

        public WeaponType type;
        public WeaponStartProperties properties;
        public WeaponUpgradeTier tier1;
        public WeaponUpgradeTier tier2;
        public WeaponUpgradeTier tier3;
        public UpgradeMenuInfo info;

        /// <summary>
        /// Shows price for copper with level upgrades 
        /// </summary>
        internal int GetCoinPrice() => info.coinPrice + ExtraPrice(100);
        /// <summary>
        /// Shows price for gold with level upgrades 
        /// </summary>
        internal int GetSoulsPrice() => info.soulsPrice + ExtraSouls(5);

        /// <summary>
        /// Same formula as the shield version: i per level, completed tiers counted in full, and
        /// anything past tier 2 priced so the total equals int.MaxValue.
        /// </summary>
        private int ExtraPrice(int i)
        {
            var curData = UpgradesData.Instance.GetUpgradeData(type, true);
            //level + max copper from tier (or gold)
            if (curData.currentTier == 0)
            {
                return curData.level * i;
            }
            else if (curData.currentTier == 1)
            {
                return tier1.levelsToEndTier * i + curData.level * i;
            }
            else if (curData.currentTier == 2)
            {
                return tier1.levelsToEndTier * i + tier2.levelsToEndTier * i + curData.level * i;
            }
            else
                // A maxed upgrade costs int.MaxValue in all, which no balance reaches; more would wrap negative.
                return int.MaxValue - info.coinPrice;
            //i is a multiplier for price normalizing and keep the progression simple
        }
        /// <summary>
        /// As with shields, the souls extra stops growing with level once currentTier leaves 0.
        /// </summary>
        private int ExtraSouls(int i)
        {
            var curData = UpgradesData.Instance.GetUpgradeData(type, true);
            //level + max gold from prev tier
            if (curData.currentTier == 0)
            {
                return curData.level * i;
            }
            else
                return tier1.levelsToEndTier * i;
            //i is a multiplier for price normalizing and keep the progression simple
        }

        internal float GetTier1UpgradeValue(WeaponUpgradeField field) => tier1.GetFieldValue(field);
        internal float GetTier2UpgradeValue(WeaponUpgradeField field) => tier1.GetFieldValue(field) + tier2.GetFieldValue(field);
        internal float GetTier3UpgradeValue(WeaponUpgradeField field) => tier1.GetFieldValue(field) + tier2.GetFieldValue(field) + tier3.GetFieldValue(field);
        /// <summary>
        /// Every listed field returns directly, so the error log below only runs for an enum value
        /// outside these cases.
        /// </summary>
        internal float GetStartValue(WeaponUpgradeField field)
        {
            switch (field)
            {
                case WeaponUpgradeField.bulletLifeTime: 
                    // A weapon with bulletDestroy uses its lifeTime; otherwise the explosion's
                    // timeToExplosion is returned for this field.
                    if (properties.bulletDestroy != null)
                        return properties.bulletDestroy.lifeTime;
                    else return properties.explosion.timeToExplosion;
                case WeaponUpgradeField.cooldown : return properties.gunAsset.cooldownTime;
                case WeaponUpgradeField.crabSpeed: return properties.crab.horSpeed;
                case WeaponUpgradeField.damage: return properties.bulletImpactAsset.damage;
                // The distance field starts from the gun's bullet speed.
                case WeaponUpgradeField.distance: return properties.gunAsset.bulletSpeed;
                case WeaponUpgradeField.extraBurst: return properties.gunAsset.burstAmount;
                case WeaponUpgradeField.extraShot: return properties.gunAsset.shotsToCooldown;
                case WeaponUpgradeField.rate: return properties.gunAsset.fireRate;
                // halfSpreadAngle is doubled so the start value is the full spread angle.
                case WeaponUpgradeField.spread: return properties.gunAsset.halfSpreadAngle * 2;
            }
            MonoDebug.LogError("No properties for upgrade found. Return 0", true);
            return 0;
        }

        /// <summary>
        /// Picks the tier value the same way as the shield version; only the rate field is treated
        /// differently at the end.
        /// </summary>
        internal (float value, float targetLevel) GetShopUpgradeValue(WeaponUpgradeField field, int tier)
        {
            var curData = UpgradesData.Instance.GetUpgradeData(type, true);
            //Current value, Target Level, Current value which we need to upgrade
            float value = 0;
            float targetLevel = 0;
            //Base start value
            float curValue = GetStartValue(field);
            //Value of current state
            float stateValue = curData.GetValue(field);
            //All possible tier levels
            float tier1Value = tier1.GetFieldValue(field);
            float tier2Value = tier2.GetFieldValue(field);
            float tier3Value = tier3.GetFieldValue(field);

            switch (tier)
            {
                case 0: //Tier 1
                    value = Mathf.Abs(stateValue - tier1Value) >= 1e-05f ? curValue : curValue + tier1Value;
                    targetLevel = stateValue / tier1Value;
                    break;
                case 1: //Tier 2
                    value = Mathf.Abs(stateValue - (tier1Value + tier2Value)) >= 1e-05f ? curValue + tier1Value : curValue + tier1Value + tier2Value;
                    targetLevel = (stateValue - tier1Value) / tier2Value;
                    break;
                default:
                    value = Mathf.Abs(stateValue - (tier1Value + tier2Value + tier3Value)) >= 1e-05f ? curValue + tier1Value + tier2Value: curValue + tier1Value + tier2Value + tier3Value;
                    targetLevel = (stateValue - tier1Value - tier2Value) / tier3Value;
                    break;
            }

            // Rate is shown as its reciprocal rounded to one decimal, and targetLevel, computed
            // earlier, is left unchanged. Example: value 0.3 gives 1/0.3 = 3.33, times 10 is 33.3,
            // rounded to 33, shown as 3.3. A value of 0 gives Infinity.
            if (field == WeaponUpgradeField.rate)
            {
                value = Mathf.Round(1 / value * 10) / 10;    
            }

            return (value, targetLevel);
        }
    }   

    /// <summary>
    /// The weapon counterpart of ShieldUpgradeTier, with the same lookup rules.
    /// </summary>
    [Serializable]
    public struct WeaponUpgradeTier
    {
        public int levelsToEndTier;
        public List<WeaponUpgradeFieldData> fields;

        /// <summary>
        /// The first matching entry wins and later duplicates are ignored.
        /// </summary>
        internal float GetFieldValue(WeaponUpgradeField field) => fields.Find(x => x.field == field).value;
        internal bool ValueNotNull(WeaponUpgradeField field)
        {
            if (GetFieldValue(field) != 0)
                return true;
            return false;
        }
        internal bool AllValuesNull()
        {
            // An empty fields list also returns true here.
            if (fields.TrueForAll(x => x.value == 0))
                return true;
            return false;
        }
    }
}
