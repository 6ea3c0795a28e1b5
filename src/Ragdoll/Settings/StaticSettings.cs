namespace Ragdoll.Settings
{
    // State of the current match that lives only while the game runs.
    public static class StaticSettings
    {
        // True when the opponent is a bot, also in the PvP fallback.
        public static bool IsThisGameThisBot;
        public static int botCount = 1;
        // Set when an offline match's countdown ends; bots act only after it.
        public static bool IsGameStarted;
        // Reveals the test cheat menu.
        public static bool UseCheatForTest;
    }
}
