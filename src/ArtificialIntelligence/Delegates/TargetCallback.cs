using Ragdoll.Targets;
namespace ArtificialIntelligence.Delegates
{
    // Go-ahead of a combat command: whom to attack, with which hands.
    internal delegate void TargetCallback(Target target, GunPosition gunPosition);
}
