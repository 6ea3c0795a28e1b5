/*
 * Builds the DailyGift save folder path under Unity's persistent data directory.
 */
using UnityEngine;

namespace DailyReward
{
    static class Paths
    {
        internal static string DailyGift()
        {
            return Application.persistentDataPath + "/Save/DailyGift/";
        }
    }
}
