// The player's counted statistics, kept by PlayFabStats and sent to PlayFab under these names. The
// local save keeps them by position, so add new ones only at the end.
public enum StatName
{
    wins,
    winStreak,
    multiPlay,
    kill,
    killedInAir,
    taunt,
    coinsGot,
    roulette,
    takeBonus,
    takeGun,
    // The tutorial step reached (SetTutorialAchievement).
    testXP
}
