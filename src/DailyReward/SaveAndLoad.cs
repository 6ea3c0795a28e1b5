using UnityEngine;

namespace DailyReward
{
    /// <summary>
    /// Saves and loads the claim record as name.json under Paths.DailyGift(). Both return a new
    /// instance, which the caller must keep.
    /// </summary>
    internal static class SaveAndLoad
    {
        internal static DailyGiftSave SaveGiftScript(DailyGiftSave data)
        {
            string name = data.name;
            int nextGiftID = data.nextGiftID;
            ulong lastGiftTime = data.lastGiftTime;

            data = ScriptableObject.CreateInstance<DailyGiftSave>();
            data.name = name;
            data.nextGiftID = nextGiftID;
            data.lastGiftTime = lastGiftTime;

            data = LoadManager.Save(data, name, Paths.DailyGift());
            data.hideFlags = HideFlags.HideAndDontSave;
            return data;
        }

        internal static DailyGiftSave LoadGiftScript(DailyGiftSave data)
        {
            string name = data.name;
            data = ScriptableObject.CreateInstance<DailyGiftSave>();
            data.name = name;

            data = LoadManager.Load(data, name, Paths.DailyGift());
            data.hideFlags = HideFlags.HideAndDontSave;
            return data;
        }
    }
}
