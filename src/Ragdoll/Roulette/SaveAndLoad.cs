/*
 * Sends each roulette record type to its folder: rewards to the reward folder or one per
 * GroupType, everything else to the mod folder. Save writes through LoadManager and returns the
 * same instance, so call sites can write x = SaveX(x) just as with Load.
 */
using UnityEngine;

namespace Ragdoll.Roulette
{
    /// <summary>
    /// Saves and loads the roulette records as encrypted files named path + asset name, with no
    /// extension, which is the name the callers check with File.Exists. Each call returns the
    /// instance to keep.
    /// </summary>
    internal static class SaveAndLoad
    {
        static T Save<T>(T data, string path) where T : ScriptableObject
        {
            // The asset's name is the file name, so two assets with one name in the same folder
            // share a file.
            LoadManager.SaveBinary(data, data.name, path);
            return data;
        }

        static T Load<T>(T data, string path) where T : ScriptableObject
        {
            // The returned instance is the one to keep; the one passed in may not hold the loaded
            // values.
            return LoadManager.LoadBinary(data, data.name, path);
        }

        internal static RouletteReward SaveRewardAsset(RouletteReward data) { return Save(data, PathsAndNames.RewardFolder()); }
        internal static RouletteReward LoadRewardAsset(RouletteReward data) { return Load(data, PathsAndNames.RewardFolder()); }
        /// <summary>
        /// Group types get separate folders, so rewards with the same name in different groups keep
        /// separate files.
        /// </summary>
        internal static RouletteReward SaveRewardAsset(RouletteReward data, GroupType type) { return Save(data, PathsAndNames.RewardFolderWithType(type)); }
        internal static RouletteReward LoadRewardAsset(RouletteReward data, GroupType type) { return Load(data, PathsAndNames.RewardFolderWithType(type)); }

        /// <summary>
        /// Every mod type shares this folder, so each mod asset needs its own name.
        /// </summary>
        internal static CoinData SaveCoinMod(CoinData data) { return Save(data, PathsAndNames.ModFolder()); }
        internal static CoinData LoadCoinMod(CoinData data) { return Load(data, PathsAndNames.ModFolder()); }
        internal static SoulsData SaveSoulMod(SoulsData data) { return Save(data, PathsAndNames.ModFolder()); }
        internal static SoulsData LoadSoulMod(SoulsData data) { return Load(data, PathsAndNames.ModFolder()); }
        internal static SkinData SaveSkinMod(SkinData data) { return Save(data, PathsAndNames.ModFolder()); }
        internal static SkinData LoadSkinMod(SkinData data) { return Load(data, PathsAndNames.ModFolder()); }
        internal static EnergyData SaveEnergyMod(EnergyData data) { return Save(data, PathsAndNames.ModFolder()); }
        internal static EnergyData LoadEnergyMod(EnergyData data) { return Load(data, PathsAndNames.ModFolder()); }
        internal static EliteGiftsData SaveEliteGiftsMod(EliteGiftsData data) { return Save(data, PathsAndNames.ModFolder()); }
        internal static EliteGiftsData LoadEliteGiftsMod(EliteGiftsData data) { return Load(data, PathsAndNames.ModFolder()); }
        internal static PremiumAccountData SavePremiumMod(PremiumAccountData data) { return Save(data, PathsAndNames.ModFolder()); }
        internal static PremiumAccountData LoadPremiumMod(PremiumAccountData data) { return Load(data, PathsAndNames.ModFolder()); }
        /// <summary>
        /// Donations are stored beside the mods.
        /// </summary>
        internal static DonationData SaveDonationAsset(DonationData data) { return Save(data, PathsAndNames.ModFolder()); }
        internal static DonationData LoadDonationAsset(DonationData data) { return Load(data, PathsAndNames.ModFolder()); }
    }
}
