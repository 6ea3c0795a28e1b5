// Stand-in for Unity Analytics (UnityEngine.Analytics.Analytics): nothing is sent; custom events are kept in
// Analytics.Events (for tests to read) and logged.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        public static readonly List<string> Events = new List<string>();
        public static bool enabled { get; set; } = true;

        static Analytics() { Engine.Resetting += () => { Events.Clear(); enabled = true; }; }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
        {
            // Only enabled is checked; unlike Unity Analytics, which caps the number of
            // parameters, this stub never returns TooManyItems or another limit error.
            if (!enabled) return AnalyticsResult.AnalyticsDisabled;
            var text = customEventName + (eventData == null || eventData.Count == 0 ? "" : " {" + string.Join(", ", eventData.Select(kv => kv.Key + "=" + kv.Value)) + "}");
            Events.Add(text);
            Debug.Log("Unity Analytics: " + text);
            return AnalyticsResult.Ok;
        }
    }
}
