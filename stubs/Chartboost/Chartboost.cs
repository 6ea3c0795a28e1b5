// Stand-in for the Chartboost SDK (ChartboostSDK.Chartboost, CBLocation): no ad network; caching an interstitial is
// only recorded and logged.
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
    public sealed class CBLocation
    {
        readonly string name;
        CBLocation(string name) { this.name = name; }
        public static readonly CBLocation Default = new CBLocation("Default");
        public override string ToString() => name;
        public override bool Equals(object obj) => obj is CBLocation other && other.name == name;
        public override int GetHashCode() => name.GetHashCode();
    }

    public class Chartboost : MonoBehaviour
    {
        public static readonly List<string> CachedInterstitials = new List<string>();

        static Chartboost() { Engine.Resetting += () => CachedInterstitials.Clear(); }

        /// <summary>
        /// No ad is loaded and no cache delegate ever fires, unlike the SDK; the location is only
        /// recorded.
        /// </summary>
        public static void cacheInterstitial(CBLocation location)
        {
            CachedInterstitials.Add(location.ToString());
            Debug.Log("Chartboost: interstitial cached at " + location);
        }
    }
}
