/*
 * Decides when a pooled bullet deactivates. Depending on disableType, it deactivates on collision
 * or on leaving view, after its lifetime, or after a delay during which it is hidden and frozen.
 * OnEnable undoes what the previous use changed before the new timers start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletDestroy : MonoBehaviour
{
    public disableType type;
    public float delay, lifeTime;
    Collider2D col;
    TrailRenderer[] tr;
    SpriteRenderer spr;
    Rigidbody2D rb;
    SpriteAnimation sprAnim;
    CollisionEffectsController colCon;
    float lifeMod;

    private void Awake()
    {
        colCon = GetComponent<CollisionEffectsController>();
        col = GetComponent<Collider2D>();
        tr = GetComponentsInChildren<TrailRenderer>();
        spr = GetComponent<SpriteRenderer>();
        rb = GetComponent<Rigidbody2D>();
        sprAnim = GetComponent<SpriteAnimation>();
    }

    private void OnEnable()
    {
        // Timers left over from the previous use are cancelled so they cannot deactivate the
        // bullet during its new flight.
        StopAllCoroutines();
        CancelInvoke();

        if (sprAnim != null)
            sprAnim.enabled = true;
        spr.enabled = true;
        col.enabled = true;
        // Clearing the trails stops them from drawing a streak from the bullet's previous
        // position.
        for (int i = 0; i < tr.Length; i++)
        {
            tr[i].Clear();
        }
        rb.constraints = RigidbodyConstraints2D.None;
        if(colCon!=null)
            lifeMod = colCon.lifeTimeMod;
        // The lifetime is extended by the collision controller's modifier, which stays zero when
        // that component is missing.
        if (type == disableType.lifeTime || type == disableType.lifeTimeAndCollision)
            Invoke(nameof(DisableObject), lifeTime + lifeMod);
    }

    private void OnBecameInvisible()
    {
        ObjectControl();
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        // Hits on the shield layer do not end the bullet.
        if (other.gameObject.layer != GlobalController.instance.gameSettings.layerMask.shieldLayer)
        {
            ObjectControl();
        }
    }

    /// <summary>
    /// The lifeTime type does nothing here and relies only on its timer.
    /// </summary>
    internal void ObjectControl()
    {
        if (type == disableType.objectDisable || type == disableType.lifeTimeAndCollision)
        {
            DisableObject();
            return;
        }
        // The bullet is hidden and frozen in place at once, and only deactivated after delay
        // seconds.
        if (type == disableType.withDelay)
        {
            spr.enabled = false;
            col.enabled = false;
            rb.constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePosition;
            if (sprAnim != null)
                sprAnim.enabled = false;
            Invoke(nameof(DisableObject), delay);
        }
    }

    void DisableObject()
    {
        gameObject.SetActive(false);
    }

    internal void ObjectControlDelay()
    {
        StartCoroutine(_ObjectControl());
    }

    IEnumerator _ObjectControl()
    {
        // Waiting until the end of the frame lets the rest of this frame's work finish before the
        // bullet is disabled.
        yield return new WaitForEndOfFrame();
        ObjectControl();
    }
    public enum disableType { objectDisable, withDelay, lifeTime, lifeTimeAndCollision }
}
