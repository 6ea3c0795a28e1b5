using System;
using ArtificialIntelligence.Delegates;
using Ragdoll.Targets;
namespace ArtificialIntelligence.Commands
{
    // Fire only with a gun in hand at a living target in clear sight; otherwise hold fire.
    internal class FireCommand
    {
        internal FireCommand(Bot bot, Target target, TargetCallback onFire, Action onHoldFire)
        {
            if (target != null && bot.IsBotHasGun() && target.TargetHealth() > 0f && bot.sight.IsOnSight(target.transform))
            {
                onFire(target, bot.gunPos);
            }
            else
            {
                onHoldFire();
            }
        }
    }
}
