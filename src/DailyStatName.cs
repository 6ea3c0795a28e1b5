/// <summary>
/// Each member names one counter a daily quest can track. Unity saves enum fields as integers, so
/// insert new stats only at the end to keep saved quests pointing at the same stat.
/// </summary>
public enum DailyStatName
{
    wins,           //win match with friend
    gamesPlayed,    //all played games
    killWithGun,    //kill any enemy by gun
    levelPlayed,    //count of played levels
    charPlayed,     //count of played characters
    coinsGot,       //Coins got in any point
    buyChar,        //bought a char
    takeDailyReward,//take daily reward
    takeRoulette,   //get roullette reward
    killedByGun,    //kill by enemy bullet
    killWithTrap,   //kill with trap
    killLowHp,      //kill with low hp
    getAchievement, //get any achiev
    useTaunt,       //use taunt
    playLadder,     //play ladder
    flawless,       //defeat boss without dmg
    useClaimX2,     //use claim
    buyAltStyle,    //buy alt color
    upgrade,        //upgrade item
    spendDonate,    //spend donates
    spendCoins,     //spend coins
    usePremium,     //use premium
    use2Spin,       //use second spin roulette
    useAltTaunt,    //use alt taunt
    watchAds,       //watch ads
    playWithFriend, //play 2v2
    playMulti,      //play pvp
    play4Friends,   //play 4v4
    postWin,        //post on facebook winn
    postLose,       //post on facebook lose
    postNews,       //post on facebook patch notes
    postAchiev,     //post achiev
    getRank,        //get the rank
    getRankLevel,   //get the rank - level
    winMulti,       //win pvp
    scene           //played level (build index)

}
