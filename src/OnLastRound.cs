/// <summary>
/// Raised at the start of an offline round: true when the bot already has a round win, so this
/// round may be the last one.
/// </summary>
public delegate void OnLastRound(bool isLastRound);
