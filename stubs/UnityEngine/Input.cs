// Stand-in for UnityEngine.Input: no device; keys and touches are state that the host or a test sets through Engine.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Input state set by the host; there is no device.
    /// </summary>
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }
    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Alpha0 = 48, Alpha1, Alpha2, Alpha3, A = 97, D = 100, S = 115, W = 119, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Mouse0 = 323, Mouse1, Mouse2 }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        internal static List<Touch> touchList = new List<Touch>();
        public static Vector3 mousePosition { get; set; }
        /// <summary>
        /// GetKeyDown and GetKey both read the same set, which EndFrame empties. So a key reads
        /// true for one frame in both, while Unity's GetKey stays true for as long as the key is
        /// held.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
        public static bool GetKey(KeyCode key) => pressed.Contains(key);
        public static int touchCount => touchList.Count;
        public static Touch[] touches => touchList.ToArray();
        /// <summary>
        /// Only "Horizontal" is known, giving raw -1, 0 or 1 with no smoothing. Any other name
        /// gives 0, where Unity throws for an undefined axis.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Horizontal" ? (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1 : 0) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1 : 0) : 0;
        internal static void EndFrame() => pressed.Clear();
        internal static void Reset() { pressed.Clear(); touchList.Clear(); mousePosition = Vector3.zero; }
    }
}
