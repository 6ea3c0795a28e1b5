/// <summary>
/// Тип персонажа
/// </summary>
internal enum CharacterType
{
    /// <summary>
    /// There are only two kinds: a player's character or a bot.
    /// </summary>
    Player,
    Bot
}
