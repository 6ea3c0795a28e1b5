/*
 * A timed shield: each enable plays its particles, turns the collider on and schedules
 * DisableShield after witcherShieldTime from the global game settings. DisableShield turns off the
 * collider and particles but leaves the object active.
 */
using UnityEngine;

public class WitcherShield : MonoBehaviour
{
    public ParticleSystem hitPS;
    ParticleSystem ps;
    internal Collider2D col;

    private void Awake()
    {
        ps = GetComponentInChildren<ParticleSystem>();
        col = GetComponent<Collider2D>();
    }

    private void OnEnable()
    {
        ps.Play();
        col.enabled = true;
        // A call left from an earlier enable would end this shield early.
        CancelInvoke("DisableShield");
        Invoke("DisableShield", GlobalController.instance.gameSettings.specials.witcherShieldTime);
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        // Stopping first restarts the hit effect on every collision instead of letting a running
        // one continue.
        if (hitPS.isPlaying) hitPS.Stop();
        hitPS.Play();
        BulletDestroy BD = other.gameObject.GetComponent<BulletDestroy>();
        if (BD != null) BD.ObjectControlDelay();
    }

    internal void DisableShield()
    {
        col.enabled = false;
        ps.Stop();
    }
}
