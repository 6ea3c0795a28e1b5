/*
 * A shield that switches off its collider and particles after hitsToDisable counted hits; the
 * count and both flags reset on each enable.
 */
using UnityEngine;

public class WonderShield : MonoBehaviour
{
    public int hitsToDisable;
    int hitCounter;
    ParticleSystem ps;
    internal Collider2D col;

    bool nextReturn;
    bool returned;

    private void Awake()
    {
        ps = GetComponentInChildren<ParticleSystem>();
        col = GetComponent<Collider2D>();
    }

    private void OnEnable()
    {
        nextReturn = false;
        returned = false;
        ps.Play();
        col.enabled = true;
        hitCounter = 0;
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        BulletDestroy BD = other.gameObject.GetComponent<BulletDestroy>();
        // Hits from objects without BulletDestroy or from lifeTime bullets set nextReturn; the
        // first such hit after each enable is ignored, and later ones are counted.
        if (BD != null && BD.type != BulletDestroy.disableType.lifeTime)
        {
            nextReturn = false;
        }
        else nextReturn = true;

        if (nextReturn && returned == false)
        {
            returned = true;
            return;
        }

        hitCounter++;
        // With hitsToDisable 3, the third counted hit disables the shield; 0 or less disables it
        // on the first counted hit.
        if (hitCounter >= hitsToDisable)
        {
             DisableShield();
        }
    }

   internal void DisableShield()
    {
        col.enabled = false;
        ps.Stop();
    }
}
