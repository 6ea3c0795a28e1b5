namespace UnityEngine.UI.Extensions.Managers
{
    /// <summary>
    /// Called on the load screen with the game mode to start (see LevelManager.LoadGame).
    /// </summary>
    internal delegate void OnPlayGame(int index);
}
