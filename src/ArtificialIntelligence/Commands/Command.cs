namespace ArtificialIntelligence.Commands
{
    // What the bot's commander is doing now.
    internal enum Command
    {
        None,
        GunSearch,
        BoostSearch,
        ShieldSearch,
        FirstAidKitSearch,
        Attack
    }
}
