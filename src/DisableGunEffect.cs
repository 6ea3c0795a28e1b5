using UnityEngine;

// Added by GunController to its not-taken effect. While the despawn timer runs (onCallback), the effect's stop
// (stopAction Callback) puts the gun away.
public class DisableGunEffect : MonoBehaviour
{
    internal GameObject gun;
    internal bool onCallback;

    private void OnParticleSystemStopped()
    {
        if (onCallback)
            gun.SetActive(false);
    }
}
