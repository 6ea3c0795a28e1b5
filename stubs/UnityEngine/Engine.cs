// Not Unity's API: the engine loop of this stand-in, for the host and the tests. It keeps the live objects, runs the
// lifecycle messages, coroutines, Invoke and scene loads on a simulated clock, and holds the device values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every Step advances the clocks by exactly this amount, whatever real time has passed.
        /// Game time is also scaled by Time.timeScale. Unity instead measures each frame's time.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float at, float rate)> invokes = new List<(MonoBehaviour, string, float, float)>();
        static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
        static readonly List<Action> later = new List<Action>();
        static readonly List<Component> wakeQueue = new List<Component>();
        internal static readonly List<Object> assets = new List<Object>();
        static readonly object nullWait = new object();
        internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static int deferDepth;
        static int pendingScene = -1;
        static AsyncOperation pendingOp;

        public static event Action Resetting;
        public static bool QuitRequested { get; internal set; }
        public static readonly List<string> Log = new List<string>();

        // ---- device values and scenes, for the host and tests ----
        public static void SetDataPath(string path) { Directory.CreateDirectory(path); Application.persistentDataPath = path; PlayerPrefs.Load(); }
        public static void SetReachability(NetworkReachability value) => Application.internetReachability = value;
        public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }
        public static void SetLayers(params string[] names) { for (int i = 0; i < names.Length && i < 32; i++) if (!string.IsNullOrEmpty(names[i])) LayerMask.layerNames[i] = names[i]; }
        public static void AddScene(string name, Action build = null) => scenes.Add((name, build));
        public static void AddResource(string path, Object asset) => Resources.assets[path] = asset;
        public static void PressKey(KeyCode key) => Input.pressed.Add(key);
        public static void Later(Action action) => later.Add(action);

        // A prefab: a template object that is never woken; Instantiate gives active, woken copies.
        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name) { isAsset = true, keepOnLoad = true };
            return go;
        }

        // Creates objects the way a scene load does: Awake and OnEnable run after the whole block.
        public static void Build(Action build) { using (DeferWake()) build(); }

        public static void Reset()
        {
            foreach (var go in objects.ToList()) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            foreach (var a in assets) a.destroyed = true;
            assets.Clear(); objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); later.Clear(); wakeQueue.Clear();
            scenes.Clear(); Log.Clear();
            deferDepth = 0; pendingScene = -1; pendingOp = null; QuitRequested = false;
            SceneManager.activeIndex = 0; SceneManager.ClearEvents();
            Time.Reset(); Input.Reset(); Resources.assets.Clear(); LayerMask.ResetNames();
            Screen.width = 1920; Screen.height = 1080;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            // Each Reset points persistentDataPath at a new, empty temp folder and reloads
            // PlayerPrefs from it, so nothing saved carries into the next run.
            SetDataPath(Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N")));
            Resetting?.Invoke();
        }

        /// <summary>
        /// The seconds are rounded up to whole frames, and the 0.001 absorbs float error. So
        /// Run(1f) gives 60 frames rather than 61, and Run(0.02f) gives ceil(1.2 - 0.001) = 2
        /// frames. Running stops early once QuitRequested is set.
        /// </summary>
        public static void Run(float seconds) { int frames = Mathf.CeilToInt(seconds / FrameTime - 0.001f); for (int i = 0; i < frames && !QuitRequested; i++) Step(); }

        public static void Step()
        {
            LoadPendingScene();
            var actions = later.ToList(); later.Clear();
            foreach (var a in actions) Guard(a);
            Time.frameCount++;
            Time.frameDelta = FrameTime * Time.timeScale;
            Time.time += Time.frameDelta;
            Time.unscaledDeltaTime = FrameTime;
            Time.unscaledTime += FrameTime;
            // Even realtimeSinceStartup advances by the fixed frame time, so real time is
            // simulated too, unlike Unity.
            Time.realtimeSinceStartup += FrameTime;
            Time.timeSinceLevelLoad += Time.frameDelta;

            foreach (var b in Live()) EnsureStarted(b);
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.inFixed = true;
                foreach (var b in Live()) { EnsureStarted(b); if (b.enabledState) Call(b, "FixedUpdate"); }
                RunCoroutines(2);
                Time.inFixed = false;
            }
            foreach (var b in Live()) { EnsureStarted(b); if (b.enabledState) Call(b, "Update"); }
            RunInvokes();
            RunCoroutines(1);
            foreach (var b in Live()) if (b.enabledState && b.started) Call(b, "LateUpdate");
            RunCoroutines(3);
            foreach (var d in destroys.ToList()) if (d.at <= Time.time) { destroys.Remove(d); if (Object.Alive(d.obj)) DestroyNow(d.obj); }
            Input.EndFrame();
        }

        static List<Behaviour> Live() => behaviours.Where(b => !b.destroyed && b.enabledState && b is MonoBehaviour).ToList();
        static void EnsureStarted(Behaviour b)
        {
            if (b.started || !b.enabledState || b.destroyed) return;
            b.started = true;
            Call(b, "Start");
        }

        // ---- objects and lifecycle ----
        internal static void Register(GameObject go) => objects.Add(go);
        internal static IEnumerable<GameObject> Objects() => objects.Where(g => !g.destroyed && !g.isAsset).ToList();
        // The live engine object with this instance id (a scene or prefab object, a component or an asset), or null.
        internal static Object FindInstance(int id) => objects.SelectMany(g => g.components.Cast<Object>().Prepend(g)).Concat(assets).FirstOrDefault(o => !o.destroyed && o.GetInstanceID() == id);
        internal static IEnumerable<Object> Find(Type type, bool includeInactive) =>
            objects.Where(g => !g.destroyed && !g.isAsset && (includeInactive || g.activeInHierarchy)).SelectMany(g => g.components)
                .Where(c => !c.destroyed && type.IsInstanceOfType(c)).Cast<Object>().ToList();

        internal static IDisposable DeferWake() { deferDepth++; return new Scope(); }
        sealed class Scope : IDisposable
        {
            bool done;
            public void Dispose()
            {
                if (done) return;
                done = true;
                if (--deferDepth > 0) return;
                while (wakeQueue.Count > 0)
                {
                    var queued = wakeQueue.ToList(); wakeQueue.Clear();
                    foreach (var c in queued) Wake(c);
                }
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is Behaviour b) behaviours.Add(b);
            if (c.gameObject.activeInHierarchy) { if (deferDepth > 0) wakeQueue.Add(c); else Wake(c); }
        }

        static void Wake(Component c)
        {
            if (c.destroyed || !c.gameObject.activeInHierarchy) return;
            if (!c.awoken) { c.awoken = true; Call(c, "Awake"); }
            if (c is Behaviour b && b.enabled && !b.enabledState && !b.destroyed && b.gameObject.activeInHierarchy) { b.enabledState = true; Call(b, "OnEnable"); }
            else if (!(c is Behaviour)) Call(c, "OnEnable");
        }

        static void Sleep(Component c)
        {
            if (c is MonoBehaviour m) StopCoroutines(m, co => true);
            if (c is Behaviour b && b.enabledState) { b.enabledState = false; Call(b, "OnDisable"); }
            else if (!(c is Behaviour) && c.awoken) Call(c, "OnDisable");
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            var comps = go.SelfAndDescendants(true).Where(g => g.activeInHierarchy == active && (g == go || g.activeSelf)).SelectMany(g => g.components).ToList();
            foreach (var c in comps)
            {
                if (active) { if (deferDepth > 0) wakeQueue.Add(c); else Wake(c); }
                else Sleep(c);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.destroyed || !b.awoken || !b.gameObject.activeInHierarchy) return;
            if (b.enabled && !b.enabledState) { b.enabledState = true; Call(b, "OnEnable"); }
            else if (!b.enabled && b.enabledState) { b.enabledState = false; Call(b, "OnDisable"); }
        }

        internal static void ScheduleDestroy(Object obj, float t) => destroys.Add((obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                var all = go.SelfAndDescendants(true).ToList();
                var comps = all.SelectMany(g => g.components).ToList();
                foreach (var c in comps) if (!c.destroyed) Sleep(c);
                foreach (var c in comps) if (!c.destroyed && c.awoken) Call(c, "OnDestroy");
                foreach (var c in comps) c.destroyed = true;
                foreach (var g in all) { g.destroyed = true; objects.Remove(g); }
                go.transform.parent?.children.Remove(go.transform);
                behaviours.RemoveAll(b => b.destroyed);
            }
            else if (obj is Transform) DestroyNow(((Transform)obj).gameObject);
            else if (obj is Component c)
            {
                Sleep(c);
                if (c.awoken) Call(c, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                if (c is Behaviour b) behaviours.Remove(b);
            }
            else
            {
                Call(obj, "OnDisable");
                Call(obj, "OnDestroy");
                obj.destroyed = true;
            }
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (methods.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && t != typeof(object) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc && !x.IsGenericMethodDefinition);
            return methods[key] = m;
        }

        static bool Call(object target, string name) => Invoke(target, FindMethod(target.GetType(), name, 0), null);

        static bool Invoke(object target, MethodInfo m, object[] args)
        {
            if (m == null) return false;
            try
            {
                var r = m.Invoke(target, args);
                // Any message called this way whose method returns an IEnumerator is run as a
                // coroutine, Update and FixedUpdate included. Unity allows this only for some
                // messages, such as Start.
                if (r is IEnumerator e && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            return true;
        }

        /// <summary>
        /// The last argument is ignored, and a component without the method is skipped silently.
        /// Unity's SendMessage with RequireReceiver logs an error when no receiver is found.
        /// </summary>
        internal static void Send(GameObject go, string name, object arg, bool unused)
        {
            foreach (var c in go.components.ToList())
                if (c is MonoBehaviour && !c.destroyed) Send(c, name, arg);
        }
        internal static void Send(object target, string name, object arg)
        {
            var m = arg != null ? FindMethod(target.GetType(), name, 1) ?? FindMethod(target.GetType(), name, 0) : FindMethod(target.GetType(), name, 0) ?? FindMethod(target.GetType(), name, 1);
            if (m == null) return;
            Invoke(target, m, m.GetParameters().Length == 0 ? null : new[] { arg });
        }

        // Calls the message method `method` with these arguments on every MonoBehaviour of c's object.
        public static void Message(Component c, string method, params object[] args)
        {
            args ??= new object[0];
            foreach (var comp in c.gameObject.components.ToList())
            {
                if (!(comp is MonoBehaviour) || comp.destroyed) continue;
                var m = FindMethod(comp.GetType(), method, args.Length);
                if (m == null) continue;
                var ps = m.GetParameters();
                var real = args.Select((a, i) => a ?? (ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null)).ToArray();
                Invoke(comp, m, real);
            }
        }

        static void Guard(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { Owner = owner, Root = routine, MethodName = MethodNameOf(routine) };
            co.Stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static string MethodNameOf(IEnumerator e)
        {
            var n = e.GetType().Name;
            return n.StartsWith("<") && n.IndexOf('>') > 1 ? n.Substring(1, n.IndexOf('>') - 1) : n;
        }

        static void Advance(Coroutine co)
        {
            while (!co.Done)
            {
                if (co.Stack.Count == 0) { co.Done = true; coroutines.Remove(co); return; }
                var top = co.Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.Done = true; coroutines.Remove(co); return; }
                if (co.Done) return;
                if (!more) { co.Stack.Pop(); continue; }
                var cur = top.Current;
                if (cur is IEnumerator nested) { co.Stack.Push(nested); continue; }
                co.Waiting = cur ?? nullWait;
                co.WaitFrame = Time.frameCount;
                if (cur is WaitForSeconds w) co.ResumeAt = Time.time + w.Seconds;
                return;
            }
        }

        // phase 1: after Update, 2: after FixedUpdate, 3: end of frame
        static void RunCoroutines(int phase)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.Done) continue;
                if (co.Owner.destroyed || !co.Owner.gameObject.activeInHierarchy) { co.Done = true; coroutines.Remove(co); continue; }
                var w = co.Waiting;
                bool ready = phase switch
                {
                    2 => w is WaitForFixedUpdate,
                    3 => w is WaitForEndOfFrame,
                    _ => w is WaitForSeconds ? Time.time >= co.ResumeAt - 1e-5f
                        : w is Coroutine c ? c.Done
                        : w is AsyncOperation op ? op.isDone
                        : !(w is WaitForFixedUpdate) && !(w is WaitForEndOfFrame) && Time.frameCount > co.WaitFrame,
                };
                if (ready) Advance(co);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var co in coroutines.Where(c => c.Owner == (object)owner && which(c)).ToList()) { co.Done = true; coroutines.Remove(co); }
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate) => invokes.Add((owner, method, Time.time + time, rate));
        internal static void CancelInvoke(MonoBehaviour owner, string method) => invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        internal static bool IsInvoking(MonoBehaviour owner, string method) => invokes.Any(i => i.owner == (object)owner && (method == null || i.method == method));
        static void RunInvokes()
        {
            foreach (var inv in invokes.ToList())
            {
                if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
                if (inv.at > Time.time + 1e-5f || !invokes.Contains(inv)) continue;
                int i = invokes.IndexOf(inv);
                if (inv.rate >= 0) invokes[i] = (inv.owner, inv.method, inv.at + Math.Max(inv.rate, FrameTime), inv.rate);
                else invokes.RemoveAt(i);
                Call(inv.owner, inv.method);
            }
        }

        // ---- scenes ----
        internal static void RequestScene(int index, AsyncOperation op)
        {
            if (index < 0 || index >= scenes.Count) throw new ArgumentException("Scene with build index " + index + " couldn't be loaded because it is not in the build list.");
            pendingScene = index;
            pendingOp = op;
        }

        static void LoadPendingScene()
        {
            if (pendingScene < 0) return;
            // While activation is held back, progress stays at 0.9 and the load is tried again on
            // each Step. Otherwise the load finishes within one Step, with no progress between 0
            // and 0.9 ever reported, unlike Unity's gradual progress.
            if (pendingOp != null && !pendingOp.allowSceneActivation) { pendingOp.progressValue = 0.9f; return; }
            int index = pendingScene; var op = pendingOp;
            pendingScene = -1; pendingOp = null;
            foreach (var go in objects.Where(g => !g.destroyed && !g.isAsset && g.transform.parent is null && !g.keepOnLoad).ToList()) DestroyNow(go);
            SceneManager.activeIndex = index;
            Time.timeSinceLevelLoad = 0;
            if (scenes[index].build != null) Build(scenes[index].build);
            SceneManager.RaiseLoaded(new Scene(index));
            op?.Finish();
        }
    }
}
