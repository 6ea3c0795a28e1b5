/*
 * Builds save paths by appending fixed folders and short names to Application.persistentDataPath,
 * computed on each call. Each mod path is persistentDataPath + "/Save/RMod/" + a file name; for
 * example, CoinModPath() ends in "/Save/RMod/CMod". Both folders end in a slash, so names are
 * appended with no separator.
 */
using UnityEngine;

namespace Ragdoll.Roulette
{
    internal static class PathsAndNames
    {
        private static readonly string folder = "/Save/RMod/";
        private static readonly string rewardAssetsFolder = "/Save/rew/";
        internal static readonly string EliteGiftFileName = "EGMod";
        internal static readonly string EnergyFileName = "EMod";
        internal static readonly string PremiumAccountFileName = "PMod";
        internal static readonly string SkinFileName = "SNMod";
        internal static readonly string CoinFileName = "CMod";
        internal static readonly string SoulFileName = "SLMod";
        internal static readonly string DonationFileName = "DMod";
        internal static string DonationPath() => Application.persistentDataPath + folder + DonationFileName;
        internal static string CoinModPath() => Application.persistentDataPath + folder + CoinFileName;
        internal static string SoulModPath() => Application.persistentDataPath + folder + SoulFileName;
        /// <summary>
        /// Group.GroupAssetInitialization looks for files directly in this folder, each named after
        /// a group type.
        /// </summary>
        internal static string RewardFolder() => Application.persistentDataPath + rewardAssetsFolder;
        /// <summary>
        /// A space sits on each side of "folder": for GroupType.coins the path ends in "/Save/rew/
        /// folder coins/". Item.DataInitialization appends its file name to this path.
        /// </summary>
        internal static string RewardFolderWithType(GroupType groupType) => Application.persistentDataPath + rewardAssetsFolder + " folder " + groupType.ToString() + "/";
        internal static string ModFolder() => Application.persistentDataPath + folder;
        internal static string EliteGiftModPath() => Application.persistentDataPath + folder + EliteGiftFileName;
        internal static string EnergyModPath() => Application.persistentDataPath + folder + EnergyFileName;
        internal static string PremiumAccountModPath() => Application.persistentDataPath + folder + PremiumAccountFileName;
        internal static string SkinModPath() => Application.persistentDataPath + folder + SkinFileName;
    }
}
