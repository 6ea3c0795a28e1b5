// Stand-in for UnityEngine.Resources: gives what the host or a test registered with Engine.AddResource.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        public static Object Load(string path) => assets.TryGetValue(path, out var a) ? a : null;
        public static T Load<T>(string path) where T : Object => Load(path) as T ?? (Load(path) is GameObject g ? g.GetComponent<T>() : null);
        /// <summary>
        /// The type argument is ignored, so any asset registered at the path is returned, while
        /// Unity returns only an asset of that type.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance) => Load(path);
        public static T[] LoadAll<T>(string path) where T : Object => assets.Where(p => p.Key.StartsWith(path)).Select(p => p.Value).OfType<T>().ToArray();
    }
}
