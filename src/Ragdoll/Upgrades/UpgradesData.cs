using System;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;

namespace Ragdoll.Upgrades
{
    /// <summary>
    /// Upgrades of the local player, loaded from its save when created and saved again when disabled,
    /// and of the opponent: the bot template for the bot level, or the list the other client sent.
    /// </summary>
    public class UpgradesData : ScriptableObject
    {
        public static UpgradesData Instance { get; set; }

        public UpgradesList localPlayer = new UpgradesList();
        public UpgradesList otherPlayer = new UpgradesList();

        private static string SavePath => Application.persistentDataPath + "/Save/Data/Upgrades";

        private void OnEnable()
        {
            hideFlags = HideFlags.HideAndDontSave;
            try
            {
                if (File.Exists(SavePath))
                {
                    localPlayer = JsonConvert.DeserializeObject<UpgradesList>(LoadManager.Decrypt(File.ReadAllText(SavePath))) ?? new UpgradesList();
                }
            }
            catch (Exception ex)
            {
                MonoDebug.LogError("Method <UpgradesData.Load>: Exception - " + ex, true);
            }
            AddMissingTypes(localPlayer);
            AddMissingTypes(otherPlayer);
        }

        private void OnDisable()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SavePath));
            File.WriteAllText(SavePath, LoadManager.Encrypt(JsonConvert.SerializeObject(localPlayer)));
        }

        /// <summary>
        /// Gives every weapon, shield and bonus type an entry, so lookups and the bot templates, which
        /// only overwrite existing entries, always find one.
        /// </summary>
        private static void AddMissingTypes(UpgradesList list)
        {
            foreach (WeaponType type in Enum.GetValues(typeof(WeaponType)))
            {
                if (!list.weaponUpgrades.Exists(x => x.type == type))
                    list.weaponUpgrades.Add(new WeaponUpgradeData(0, 0, 0, 0) { type = type });
            }
            foreach (ShieldType type in Enum.GetValues(typeof(ShieldType)))
            {
                if (!list.shieldUpgrades.Exists(x => x.type == type))
                    list.shieldUpgrades.Add(new ShieldUpgradeData { type = type });
            }
            foreach (BonusType type in Enum.GetValues(typeof(BonusType)))
            {
                if (!list.bonusUpgrades.Exists(x => x.type == type))
                    list.bonusUpgrades.Add(new BonusUpgradeData { type = type });
            }
        }

        public WeaponUpgradeData GetUpgradeData(WeaponType type, bool isLocal) => (isLocal ? localPlayer : otherPlayer).weaponUpgrades.Find(x => x.type == type);

        public ShieldUpgradeData GetUpgradeData(ShieldType type, bool isLocal) => (isLocal ? localPlayer : otherPlayer).shieldUpgrades.Find(x => x.type == type);

        public BonusUpgradeData GetUpgradeData(BonusType type, bool isLocal) => (isLocal ? localPlayer : otherPlayer).bonusUpgrades.Find(x => x.type == type);

        /// <summary>
        /// The opponent starts again from no upgrades, then takes the template for the bot level.
        /// </summary>
        public void SetBotUpgrades()
        {
            otherPlayer = new UpgradesList();
            AddMissingTypes(otherPlayer);
            GlobalController.instance.gameSettings.upgradeSettings.SetBotSettings();
        }

        public void SetOtherMultiUpgrades(UpgradesList upgrades)
        {
            otherPlayer = upgrades ?? new UpgradesList();
            AddMissingTypes(otherPlayer);
        }
    }
}
