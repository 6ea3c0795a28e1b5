using Ragdoll.HealthSystem;

namespace Managers
{
    // A fighter's health and the HUD bar that shows it (HealthDamageManager.healthDict).
    internal struct HealthStruct
    {
        internal Health heathClass;
        internal HealthUI healthUI;
    }
}
