using ArtificialIntelligence;
using Person;
using Ragdoll.HealthSystem;
using UnityEngine;

namespace Ragdoll.Targets
{
    // A fighter on the root of its ragdoll, a player or a bot: what bullets credit their shooter with, what bots aim
    // at and what HealthDamageManager keys the HUD and damage records by.
    internal class Target : MonoBehaviour
    {
        public CharacterType type;

        internal Player player;
        internal Bot bot;
        private Health health;

        private void Awake()
        {
            player = GetComponent<Player>();
            bot = GetComponent<Bot>();
            health = GetComponent<Health>();
        }

        internal float TargetHealth()
        {
            return health.health;
        }
    }
}
