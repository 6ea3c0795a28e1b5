namespace Ragdoll.Targets
{
    // Target.type is a CharacterType, the same kind GunPosition.type holds; these are its values under the name
    // the Target code compares with.
    internal static class TargetType
    {
        internal const CharacterType Player = CharacterType.Player;
        internal const CharacterType Bot = CharacterType.Bot;
    }
}
