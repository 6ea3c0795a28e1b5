namespace Ragdoll.Boosts
{
    // What a Boost pickup gives: a timed jetpack, or a SuperAmeba that hunts the picker's enemies.
    internal enum BoostType
    {
        JetPack,
        Ameba
    }
}
