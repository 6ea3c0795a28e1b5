using System;
using UnityEngine;


namespace Ragdoll.Roulette
{
    /// <summary>
    /// Saved counters for the premium reward, tracked per game week and per game month.
    /// </summary>
    internal class PremiumAccountData : ScriptableObject
    {
        //week
        [SerializeField] internal DateTime firstDayOfGameWeek;
        [SerializeField] internal int lastDayNumberOfEnteringGameWeek;
        [SerializeField] internal int timesPlayerEnteringTheGameInWeek;
        //month
        [SerializeField] internal DateTime firstDayOfGameMonth;
        [SerializeField] internal int lastDayNumberOfEnteringGameMonth;
        [SerializeField] internal int timesPlayerEnteringTheGameInMonth;
        //entering premium ( type of get premium: 1 day or wait and premium upgrade to 3 day)
        [SerializeField] internal int WonOneDayTime;
        [SerializeField] internal int WonThreeDayTime;
        [SerializeField] internal int ShowedAds;
    }
}
