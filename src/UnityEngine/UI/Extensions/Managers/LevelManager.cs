/*
 * Loads a level by first switching to the "Load" scene, then, after a fixed delay, passing the
 * level index to whoever is subscribed to onPlayGame. Each load creates its own LevelManager
 * object and starts InnerLoad on it. The object survives the scene change, fires the callback and
 * destroys itself. While a direct load is running, Escape can cancel it and return to "Menu". A
 * sceneLoaded handler forwards the stored id to the AvatarManager.
 */
using System.Collections;
using UnityEngine.SceneManagement;

namespace UnityEngine.UI.Extensions.Managers
{
    internal class CleanManager
    {

    }

    /// <summary>
    /// Это скрипт, который удаляется если мы запусили уровень.
    /// </summary>
    internal class LevelManager : MonoBehaviour
    {
        /// <summary>
        /// Static, so the subscriber is shared by every LevelManager and stays set after the
        /// loading object is destroyed.
        /// </summary>
        internal static OnPlayGame onPlayGame;

        internal int id;
        private Scene scene;
        private bool isLoading;

        private void Awake()
        {
            scene = SceneManager.GetSceneByName("Load");
        }

        private void Start()
        {
            SceneManager.sceneLoaded += OnLevelFinishedLoading;
        }

        private void OnDestroy() { SceneManager.sceneLoaded -= OnLevelFinishedLoading; }

        /// <summary>
        /// Escape cancels only while isLoading is true, which InnerLoad sets only when canBackspace
        /// is true.
        /// </summary>
        private void Update()
        {
            // Если нажали Escape
            if (isLoading)
                if (Input.GetKeyDown(KeyCode.Escape))
                    if (PlayerGlobalSettings.Instance.CustomMenu >= 4)
                        Cansel(true);

        }

        /// <summary>
        /// Отмена загрузки.
        /// </summary>
        internal void Cansel(bool useLoadScene = false)
        {
            // Stopping the coroutine before its 3-second wait ends means onPlayGame is never
            // invoked for this load.
            StopAllCoroutines();
            isLoading = false;
            if (useLoadScene)
                SceneManager.LoadScene("Menu");
            Destroy(gameObject);
        }

        #region Static

        /// <summary>
        /// Type : GameplayMode
        /// Mast have!
        /// </summary>
        internal static void LoadGame(int index)
        {
            var manager = new GameObject("LevelManager").AddComponent<LevelManager>();
            // InnerLoad's canBackspace defaults to true, so this path loads "Load" directly and
            // allows Escape cancelling.
            manager.StartCoroutine(manager.InnerLoad(index));
        }

        internal static void LoadGameWithFader(int index, bool canBackspace = false)
        {
            var manager = new GameObject("LevelManager").AddComponent<LevelManager>();
            // canBackspace defaults to false here, so the load goes through FaderToLevel and
            // Escape has no effect.
            manager.StartCoroutine(manager.InnerLoad(index, canBackspace));
        }

       private IEnumerator InnerLoad(int index, bool canBackspace = true)
        {
            if (canBackspace)
                isLoading = true;
            // Without this, loading "Load" would destroy this object and end the coroutine before
            // onPlayGame fires.
            DontDestroyOnLoad(gameObject);
            // id is set before the scene change, so OnLevelFinishedLoading sees the new index.
            id = index;

            if (canBackspace)
                SceneManager.LoadScene("Load");
            else
                FindObjectOfType<FaderToLevel>().FadeToLevel("Load", false, false);
            // The wait is a fixed 3 seconds and does not depend on when the "Load" scene finishes
            // loading.
            yield return new WaitForSeconds(3);

            // Если есть подписчик..
            if (onPlayGame != null)
                onPlayGame(index);

            isLoading = false;

            Destroy(gameObject);
        }

        #endregion;

        // вызываться должен первым
        private void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
        {
            // Levels 2 and 5 are skipped. Every other id is passed to the AvatarManager found in
            // the newly loaded scene.
            var avatarManager = FindObjectOfType<AvatarManager>();
            if (id != 2)
                if (id != 5)
                    avatarManager.SetLevelID(id);
        }
    }
}
