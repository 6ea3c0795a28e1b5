// Stand-in for the Facebook SDK's app events (Facebook.Unity.FB): nothing is sent. Init succeeds at once; each app
// event or purchase is kept in FB.Events (for tests to read) and logged.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static readonly List<string> Events = new List<string>();
        public static bool IsInitialized { get; private set; }

        static FB() { Engine.Resetting += () => { Events.Clear(); IsInitialized = false; }; }

        public static void Init(Action onInitComplete = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() => Record("ActivateApp");

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) =>
            Record(logEvent + (valueToSum.HasValue ? " " + valueToSum.Value : "") + Describe(parameters));

        public static void LogPurchase(decimal logPurchase, string currency = null, Dictionary<string, object> parameters = null) =>
            Record("Purchase " + logPurchase + " " + currency + Describe(parameters));

        static string Describe(Dictionary<string, object> p) =>
            p == null || p.Count == 0 ? "" : " {" + string.Join(", ", p.Select(kv => kv.Key + "=" + kv.Value)) + "}";

        static void Record(string what)
        {
            Events.Add(what);
            Debug.Log("Facebook: " + what);
        }
    }
}
