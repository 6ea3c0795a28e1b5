namespace UnityEngine.UI.Extensions.CharacterStore
{
    /// <summary>
    /// The heroes; each name is also the name of the hero's prefab and of its save file.
    /// </summary>
    public enum HeroType
    {
        Man,
        Joker,
        HarleyQueen,
        Thanos,
        Leia,
        Aquaman,
        Deadpool,
        PoisonIvy,
        Rick,
        Witcher,
        WonderWoman
    }
}
