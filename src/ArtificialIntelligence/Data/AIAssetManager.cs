using System;
using UnityEngine;
namespace ArtificialIntelligence.Data
{
    // Holds the difficulty a bot plays with, and keeps the player's count of bot games on disk.
    [Serializable]
    internal class AIAssetManager
    {
        const string FileName = "AIEasy";
        [SerializeField] internal AIEasy asset;

        static string SavePath => Application.persistentDataPath + "/";

        // A copy of the asset takes the saved count, so the tuned values always come from the asset.
        internal void Load()
        {
            AIEasy saved = LoadManager.LoadBinary(ScriptableObject.CreateInstance<AIEasy>(), FileName, SavePath);
            asset = UnityEngine.Object.Instantiate(asset);
            asset.gameWithBotPlayed = saved.gameWithBotPlayed;
        }

        internal void CountGame()
        {
            asset.gameWithBotPlayed++;
            LoadManager.SaveBinary(asset, FileName, SavePath);
        }
    }
}
