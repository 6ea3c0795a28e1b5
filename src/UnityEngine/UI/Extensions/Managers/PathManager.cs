namespace UnityEngine.UI.Extensions.Managers
{
    public static class PathManager
    {
        /// <summary>
        /// чтобы работала как на андройд, так и на ios
        /// </summary>
        /// <returns></returns>
        public static string GetCharacterPath()
        {
            // persistentDataPath is writable on both Android and iOS; the trailing slash lets
            // callers append a file name directly.
            return Application.persistentDataPath + "/Save/Characters/";
        }

        public static string GetBotPath()
        {
            return Application.persistentDataPath + "/Save/Bot/";
        }
    }
}
