// Stand-in for UnityEngine.SceneManagement: the build list that the host fills through Engine.AddScene; loads run at the next frame.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly int index;
        internal Scene(int index) { this.index = index; }
        /// <summary>
        /// An index of -1, which an unknown name also yields, reads here as the DontDestroyOnLoad
        /// scene and counts as loaded, while Unity's GetSceneByName gives an invalid scene for a
        /// name it does not know.
        /// </summary>
        public string name => index >= 0 && index < Engine.scenes.Count ? Engine.scenes[index].name : index == -1 ? "DontDestroyOnLoad" : null;
        public int buildIndex => index;
        public string path => name == null ? null : "Assets/Scenes/" + name + ".unity";
        public bool isLoaded => index == SceneManager.activeIndex || index == -1;
        public int handle => index;
        public GameObject[] GetRootGameObjects()
        {
            int i = index;
            return Object.FindObjectsOfType<Transform>(true).Select(t => t.gameObject).Where(g => g.transform.parent is null && g.scene.buildIndex == i).Distinct().ToArray();
        }
        public static bool operator ==(Scene a, Scene b) => a.index == b.index;
        public static bool operator !=(Scene a, Scene b) => a.index != b.index;
        public override bool Equals(object o) => o is Scene s && s.index == index;
        public override int GetHashCode() => index;
    }

    public static class SceneManager
    {
        internal static int activeIndex;
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;
        internal static void ClearEvents() { sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null; }
        internal static void RaiseLoaded(Scene s)
        {
            foreach (var d in sceneLoaded?.GetInvocationList() ?? new System.Delegate[0])
                try { ((UnityAction<Scene, LoadSceneMode>)d)(s, LoadSceneMode.Single); } catch (System.Exception e) { Debug.LogException(e); }
        }

        public static Scene GetActiveScene() => new Scene(activeIndex);
        public static Scene GetSceneByName(string name) => new Scene(IndexOf(name));

        static int IndexOf(string name)
        {
            int i = Engine.scenes.FindIndex(s => s.name == name || name.EndsWith("/" + s.name) || name == "Assets/Scenes/" + s.name + ".unity");
            return i;
        }
        static int Checked(string name)
        {
            int i = IndexOf(name);
            if (i < 0) throw new System.ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            return i;
        }

        public static void LoadScene(string sceneName) => Engine.RequestScene(Checked(sceneName), null);
        /// <summary>
        /// The mode is ignored, so Additive replaces the scene just as Single does; Unity adds the
        /// scene beside those already loaded.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadScene(sceneName);
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestScene(sceneBuildIndex, null);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(sceneBuildIndex);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(Checked(sceneName));
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation();
            Engine.RequestScene(sceneBuildIndex, op);
            return op;
        }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => LoadSceneAsync(sceneBuildIndex);
    }
}
