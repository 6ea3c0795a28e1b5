using System.Collections.Generic;
using UnityEngine;

namespace Project.SceneManager
{
    /// <summary>
    /// Chooses the next level against bots from LevelSettings.botLevels and remembers the levels
    /// already played, so each one comes up once before any repeats. The easy levels are used
    /// until the first bot games are over (Utility.Extensions.FirstFiveLevelsEnd).
    /// </summary>
    public class SceneManager
    {
        const string fileName = "PlayedScenes";

        [SerializeField] List<string> played = new List<string>();
        [SerializeField] List<string> easePlayed = new List<string>();

        public SceneManager()
        {
            LoadManager.Load(this, fileName, SavePath());
        }

        static string SavePath()
        {
            return Application.persistentDataPath + "/Save/";
        }

        public string GetLevel()
        {
            bool ease = !Utility.Extensions.FirstFiveLevelsEnd();
            List<string> names = Levels(ease);
            List<string> done = ease ? easePlayed : played;

            // Once every level has been played the round starts again.
            List<string> left = names.FindAll(n => !done.Contains(n));
            if (left.Count == 0)
            {
                left = names;
            }
            return GlobalController.instance.gameSettings.botLevels.random ? left[Random.Range(0, left.Count)] : left[0];
        }

        /// <summary>
        /// Marks a finished bot level as played in the easy or the normal round.
        /// </summary>
        public void AddScene(string scene, bool ease)
        {
            List<string> names = Levels(ease);
            List<string> done = ease ? easePlayed : played;
            if (!names.Contains(scene) || done.Contains(scene))
            {
                return;
            }
            done.Add(scene);
            // A complete round keeps only its last level, so the next round does not open with it.
            if (names.TrueForAll(done.Contains))
            {
                done.Clear();
                done.Add(scene);
            }
            LoadManager.Save(this, fileName, SavePath());
        }

        static List<string> Levels(bool ease)
        {
            BotLevels levels = GlobalController.instance.gameSettings.botLevels;
            return ease && levels.easeLevelNames != null && levels.easeLevelNames.Count > 0 ? levels.easeLevelNames : levels.levelNames;
        }
    }
}
