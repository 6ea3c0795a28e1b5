// Stand-in for the devtodev analytics SDK (DevToDev.Analytics, ActiveUser, CustomEventParams): nothing is sent.
// Each event is kept in Analytics.Events (for tests to read) and logged; user data is kept in ActiveUser.Data.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DevToDev
{
    public sealed class LoggedEvent
    {
        public readonly string Name;
        public readonly Dictionary<string, object> Params;
        public LoggedEvent(string name, Dictionary<string, object> parameters) { Name = name; Params = parameters ?? new Dictionary<string, object>(); }
        public override string ToString() => Params.Count == 0 ? Name : Name + " {" + string.Join(", ", Params.Select(p => p.Key + "=" + p.Value)) + "}";
    }

    public class CustomEventParams
    {
        public readonly Dictionary<string, object> Params = new Dictionary<string, object>();
        public void AddParam(string key, string value) => Params[key] = value;
        public void AddParam(string key, int value) => Params[key] = value;
        public void AddParam(string key, long value) => Params[key] = value;
        public void AddParam(string key, double value) => Params[key] = value;
    }

    public class ActiveUser
    {
        public readonly Dictionary<string, object> Data = new Dictionary<string, object>();

        public void AppendUserData(string key, object value)
        {
            Data[key] = value;
            Analytics.Record("AppendUserData", new Dictionary<string, object> { [key] = value });
        }

        public void Increment(string key, int value)
        {
            Data[key] = (Data.TryGetValue(key, out var old) && old is int n ? n : 0) + value;
            Analytics.Record("Increment", new Dictionary<string, object> { [key] = value });
        }
    }

    public static class Analytics
    {
        public static readonly List<LoggedEvent> Events = new List<LoggedEvent>();
        public static bool ActiveLog { get; private set; }
        public static bool SessionStarted { get; private set; }
        public static ActiveUser ActiveUser { get; private set; } = new ActiveUser();

        static Analytics() { Engine.Resetting += () => { Events.Clear(); ActiveLog = false; SessionStarted = false; ActiveUser = new ActiveUser(); }; }

        /// <summary>
        /// Only stored: Record logs every event whatever this flag says, while the SDK's own
        /// logging follows it.
        /// </summary>
        public static void SetActiveLog(bool isActive) => ActiveLog = isActive;

        public static void StartSession()
        {
            SessionStarted = true;
            Record("StartSession", null);
        }

        public static void Tutorial(int step) => Record("Tutorial", new Dictionary<string, object> { ["step"] = step });

        public static void LevelUp(int level) => Record("LevelUp", new Dictionary<string, object> { ["level"] = level });

        public static void CustomEvent(string eventName, CustomEventParams eventParams) =>
            Record(eventName, eventParams == null ? null : new Dictionary<string, object>(eventParams.Params));

        public static void RealPayment(string paymentId, float inAppPrice, string inAppName, string inAppCurrencyISOCode) =>
            Record("RealPayment", new Dictionary<string, object> { ["paymentId"] = paymentId, ["price"] = inAppPrice, ["name"] = inAppName, ["currency"] = inAppCurrencyISOCode });

        internal static void Record(string name, Dictionary<string, object> parameters)
        {
            var e = new LoggedEvent(name, parameters);
            Events.Add(e);
            Debug.Log("devtodev: " + e);
        }
    }
}
