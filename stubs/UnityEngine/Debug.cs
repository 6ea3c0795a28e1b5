// Stand-in for UnityEngine.Debug: writes to the console and to Engine.Log; lines and rays drawn are kept in Lines
// (start, end, colour) for tests to read, and cleared by Engine.Reset.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        public static readonly List<(Vector3 start, Vector3 end, Color color)> Lines = new List<(Vector3, Vector3, Color)>();
        static Debug() { Engine.Resetting += () => Lines.Clear(); }
        static void Write(string kind, object message)
        {
            var line = kind + (message?.ToString() ?? "Null");
            Engine.Log.Add(line);
            Console.WriteLine(line);
        }
        public static void Log(object message) => Write("", message);
        /// <summary>
        /// The context object is ignored here. Unity uses it to point the editor at that object.
        /// </summary>
        public static void Log(object message, Object context) => Write("", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarning(object message, Object context) => Write("Warning: ", message);
        public static void LogWarningFormat(string format, params object[] args) => Write("Warning: ", string.Format(format, args));
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogError(object message, Object context) => Write("Error: ", message);
        public static void LogErrorFormat(string format, params object[] args) => Write("Error: ", string.Format(format, args));
        public static void LogException(Exception exception) => Write("Exception: ", exception);
        public static void LogException(Exception exception, Object context) => Write("Exception: ", exception);
        public static void LogAssertion(object message) => Write("Assertion: ", message);
        public static void LogAssertionFormat(string format, params object[] args) => Write("Assertion: ", string.Format(format, args));
        public static void Assert(bool condition) { if (!condition) Write("Assertion failed", ""); }
        public static void Assert(bool condition, object message) { if (!condition) Write("Assertion failed: ", message); }
        public static void AssertFormat(bool condition, string format, params object[] args) { if (!condition) Write("Assertion failed: ", string.Format(format, args)); }
        public static void DrawLine(Vector3 start, Vector3 end) => Lines.Add((start, end, Color.white));
        /// <summary>
        /// Duration and depthTest are ignored, and each line stays in Lines until Engine.Reset.
        /// Unity shows a line in the Scene view only for the given duration.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) => Lines.Add((start, end, color));
        public static void DrawRay(Vector3 start, Vector3 dir) => Lines.Add((start, start + dir, Color.white));
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) => Lines.Add((start, start + dir, color));
    }
}
