// Stand-in for UnityEngine.Object: identity, destruction, cloning and search of engine objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Engine object identity, destruction, search and cloning. Instantiate copies every instance
    /// field through MemberwiseClone and CopyValue, not only the serialized ones that Unity's
    /// Instantiate carries over. Lists, dictionaries and delegates are copied too, with references
    /// inside the cloned tree remapped to the new copies.
    /// </summary>
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        string objectName;
        internal bool destroyed;

        public string name { get => objectName ?? (this is Component c && !(c.gameObject is null) ? c.gameObject.name : ""); set { if (this is Component c) c.gameObject.name = value; else objectName = value; } }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => id;
        public override string ToString() => name + " (" + GetType().Name + ")";
        public override bool Equals(object other) => other is Object o ? this == o : other is null && !Alive(this);
        public override int GetHashCode() => id;

        internal static bool Alive(Object o) => !(o is null) && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b)
        {
            if (a is null) return !Alive(b);
            if (b is null) return !Alive(a);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj, float t = 0f) { if (Alive(obj)) Engine.ScheduleDestroy(obj, t); }
        /// <summary>
        /// allowDestroyingAssets is ignored. Unity refuses to destroy an asset unless that argument
        /// is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) { if (Alive(obj)) Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go is null) return;
            // On a child object, the root is marked instead. Unity only warns for non-root objects
            // and leaves them alone.
            go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => Engine.Find(typeof(T), includeInactive).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type) => Engine.Find(type, false).ToArray();

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object => (T)Clone(original, parent, instantiateInWorldSpace, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, true, position, rotation);
        public static Object Instantiate(Object original) => Clone(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Clone(original, parent, true, position, rotation);

        static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = (Object)CloneShallow(original);
                copy.objectName = original.name + "(Clone)";
                Engine.assets.Add(copy);
                map[original] = copy;
                CopyFields(copy, map);
                return copy;
            }
            var srcGo = original as GameObject ?? ((Component)original).gameObject;
            GameObject clone;
            using (Engine.DeferWake())
            {
                clone = CloneTree(srcGo, map);
                clone.name = srcGo.name + "(Clone)";
                foreach (var o in map.Values.ToList()) if (o is Component c) CopyFields(c, map);
                // A clone of an asset is always made active here, while Unity keeps the asset's
                // own active state, so an inactive prefab gives an inactive instance.
                if (srcGo.isAsset) clone.activeSelfFlag = true;
                if (position.HasValue) { clone.transform.position = position.Value; clone.transform.rotation = rotation.Value; }
                if (parent != null) clone.transform.SetParent(parent, worldStays && !position.HasValue ? true : position.HasValue);
            }
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, src.transform, map);
            go.activeSelfFlag = src.activeSelf;
            go.layer = src.layer;
            go.tag = src.tag;
            map[src] = go;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var copy = (Component)CloneShallow(c);
                copy.ResetEngineState(go);
                go.components.Add(copy);
                map[c] = copy;
                Engine.ComponentAdded(copy);
            }
            foreach (var child in src.transform.children.ToList())
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.SetParent(go.transform, false);
            }
            return go;
        }

        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        internal static object CloneShallow(object o) { var c = memberwise.Invoke(o, null); if (c is Object uo) { uo.destroyed = false; } return c; }

        internal static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (; t != null && t != typeof(object); t = t.BaseType)
            {
                if (t.Assembly == typeof(Object).Assembly && (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(ScriptableObject))) continue;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) yield return f;
            }
        }

        static void CopyFields(object target, Dictionary<object, object> map)
        {
            foreach (var f in Fields(target.GetType()))
                if (!f.IsInitOnly || !f.FieldType.IsValueType) f.SetValue(target, CopyValue(f.GetValue(target), map));
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v is null || v is string || v is Type || v is MemberInfo) return v;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum) return v;
            if (v is Object uo) return map.TryGetValue(uo, out var m) ? m : uo;
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Delegate d)
            {
                Delegate result = null;
                foreach (var part in d.GetInvocationList())
                    result = Delegate.Combine(result, part.Target != null && map.TryGetValue(part.Target, out var nt) ? Delegate.CreateDelegate(part.GetType(), nt, part.Method) : part);
                return result;
            }
            if (t.IsValueType)
            {
                if (!HasReferences(t)) return v;
                var boxed = v;
                foreach (var f in Fields(t)) f.SetValue(boxed, CopyValue(f.GetValue(boxed), map));
                return boxed;
            }
            if (v is Array a)
            {
                var na = (Array)a.Clone();
                map[v] = na;
                for (int i = 0; i < na.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || t.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
            {
                var n = Activator.CreateInstance(t);
                map[v] = n;
                if (n is IDictionary nd) foreach (DictionaryEntry e in (IDictionary)v) nd[CopyValue(e.Key, map)] = CopyValue(e.Value, map);
                else foreach (var e in (IList)v) ((IList)n).Add(CopyValue(e, map));
                return n;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !(v is IEnumerable) && !(v is IEnumerator))
            {
                var n = CloneShallow(v);
                map[v] = n;
                CopyFields(n, map);
                return n;
            }
            return v;
        }

        static readonly Dictionary<Type, bool> refCache = new Dictionary<Type, bool>();
        static bool HasReferences(Type t)
        {
            if (refCache.TryGetValue(t, out var r)) return r;
            refCache[t] = false;
            r = Fields(t).Any(f => !f.FieldType.IsPrimitive && !f.FieldType.IsEnum && (!f.FieldType.IsValueType || HasReferences(f.FieldType)));
            return refCache[t] = r;
        }
    }
}
