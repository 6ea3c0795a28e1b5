/*
 * Decides in its constructor alone, calling exactly one of its two callbacks at once and keeping
 * no state.
 */
using System;
using ArtificialIntelligence.Delegates;
using Ragdoll.Targets;
using UnityEngine;
namespace ArtificialIntelligence.Commands
{
    // Punch a living target within the difficulty's melee distance; otherwise lower the fists.
    internal class MeleeCommand
    {
        internal MeleeCommand(Bot bot, Target target, TargetCallback onPunch, Action onStop)
        {
            // Distance is measured in the XY plane, and the limit counts as in reach: with
            // meleeDistance 3, a target exactly 3 units away is punched.
            if (target != null && target.TargetHealth() > 0f &&
                Vector2.Distance(target.transform.position, bot.transform.position) <= bot.commander.assetManager.asset.meleeDistance)
            {
                onPunch(target, bot.gunPos);
            }
            else
            {
                onStop();
            }
        }
    }
}
