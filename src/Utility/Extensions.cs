/*
 * Helper checks; FirstFiveLevelsEnd reports whether the saved easy-bot data shows enough games
 * played.
 */
using UnityEngine;


using Debug = UnityEngine.Debug;

namespace Utility
{
    internal static class Extensions
    {
        internal static bool IsEditor()
        {
            return false;
        }

        /// <summary>
        /// Returns true only when the AIEasy file exists in persistentDataPath,
        /// LoadManager.LoadBinary yields a non-null object and its gameWithBotPlayed is at least
        /// 12; 11 games, a missing file or a null load all give false.
        /// </summary>
        internal static bool FirstFiveLevelsEnd()
        {
            string FileName = "AIEasy";
            string Path = Application.persistentDataPath + "/";
            if (System.IO.Directory.Exists(Path))
            {
                if (System.IO.File.Exists(Path + FileName))
                {
                    // A fresh instance is passed to LoadBinary, and the call's result replaces it.
                    ArtificialIntelligence.Data.AIEasy easyAI = ScriptableObject.CreateInstance<ArtificialIntelligence.Data.AIEasy>();
                    easyAI = LoadManager.LoadBinary<ArtificialIntelligence.Data.AIEasy>(easyAI, FileName, Path);

                    if (easyAI != null)
                    {
                        if (easyAI.gameWithBotPlayed >= 12)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                    return false;
            }
            else
                return false;
        }
    }
}
