using System;
using System.Collections;
using DailyReward;
using GiftsTransitions;
using Server.Time;
using UnityEngine;

namespace ModulesBase.Features
{
    /// <summary>
    /// Base of the daily reward: keeps the saved claim record, takes the current time (server time
    /// once the menu tutorial is over, device UTC before) and hands it to the reward's
    /// SetupRewards, and records each claim.
    /// </summary>
    internal class TimeDailyManager : MonoBehaviour
    {
        [SerializeField] internal GiftsUITransitions transitions;
        [SerializeField] internal GameSettingsMenu gameSettingsMenu;

        internal DailyGiftSave data;

        private TimeManager timeManager = new TimeManager();
        private DateTime setupTime;
        private float setupRealtime;

        private DailyRewardComponent Reward { get { return this as DailyRewardComponent; } }

        protected virtual void Awake()
        {
            data = ScriptableObject.CreateInstance<DailyGiftSave>();
            // Same record name RewardsBehaviours checks for.
            data.name = "LastDailyRewardGiftAsset";
            data.hideFlags = HideFlags.HideAndDontSave;
            data = DailyReward.SaveAndLoad.LoadGiftScript(data);
        }

        private void Start()
        {
            StartWithDalay();
        }

        /// <summary>
        /// Stops a pending time request, so the rewards are no longer set up by this object.
        /// </summary>
        protected virtual void OnDestroy()
        {
            StopAllCoroutines();
        }

        /// <summary>
        /// Sets the rewards up again from a fresh time, a frame later so every menu object has
        /// started.
        /// </summary>
        internal void StartWithDalay()
        {
            StopAllCoroutines();
            StartCoroutine(SetupWithTime());
        }

        private IEnumerator SetupWithTime()
        {
            yield return null;

            if (PlayerGlobalSettings.Instance.CustomMenu >= 5)
            {
                // Without a connection there is no trusted time, so nothing is set up.
                if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    timeManager.ServerTime(OnTime);
                }
            }
            else
            {
                OnTime(DateTime.UtcNow);
            }
        }

        private void OnTime(DateTime time)
        {
            setupTime = time;
            setupRealtime = Time.realtimeSinceStartup;
            Reward?.SetupRewards(time);
        }

        /// <summary>
        /// Records a claim: with next the following gift (after the last one, the first again)
        /// becomes the one to claim, and the claim time is the setup time plus the time since.
        /// </summary>
        internal void Click(bool next)
        {
            if (next)
            {
                int count = Reward != null ? Reward.gifts.Count : 0;
                data.nextGiftID = data.nextGiftID < count - 1 ? data.nextGiftID + 1 : 0;
            }
            DateTime now = setupTime == default(DateTime) ? DateTime.UtcNow : setupTime.AddSeconds(Time.realtimeSinceStartup - setupRealtime);
            data.lastGiftTime = (ulong)now.Ticks;
            data = DailyReward.SaveAndLoad.SaveGiftScript(data);
        }
    }
}
