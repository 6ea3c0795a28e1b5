// Stand-in for UnityEngine.Android.Permission: no device. Requests are kept in Requested and logged; the simulated
// user grants each request at once. Granted holds the permissions this app has; a test may add or remove some.
using System.Collections.Generic;

namespace UnityEngine.Android
{
    public struct Permission
    {
        public const string ExternalStorageWrite = "android.permission.WRITE_EXTERNAL_STORAGE";

        public static readonly HashSet<string> Granted = new HashSet<string>();
        public static readonly List<string> Requested = new List<string>();

        static Permission() { Engine.Resetting += () => { Granted.Clear(); Requested.Clear(); }; }

        public static bool HasUserAuthorizedPermission(string permission) => Granted.Contains(permission);

        public static void RequestUserPermission(string permission)
        {
            Requested.Add(permission);
            Granted.Add(permission);
            Debug.Log("Permission requested and granted: " + permission);
        }
    }
}
