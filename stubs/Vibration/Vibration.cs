// Stand-in for the vibration plugins AndroidVibration and TapticEngine (global classes, not in src): no device.
// Each request is kept in Vibration.Requests (for tests to read) and logged.
using System.Collections.Generic;
using UnityEngine;

public static class Vibration
{
    public static readonly List<string> Requests = new List<string>();
    static Vibration() { Engine.Resetting += () => Requests.Clear(); }

    internal static void Record(string what)
    {
        Requests.Add(what);
        Debug.Log("Vibration: " + what);
    }
}

public static class AndroidVibration
{
    public static void Vibrate(long milliseconds) => Vibration.Record("vibrate " + milliseconds + " ms");
    public static void Vibrate(long[] pattern, int repeat) => Vibration.Record("vibrate pattern [" + string.Join(", ", pattern ?? new long[0]) + "] repeat " + repeat);
}

public static class TapticEngine
{
    public static void TriggerMedium() => Vibration.Record("taptic medium");
}
