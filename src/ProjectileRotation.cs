using UnityEngine;

// Turns a thrown projectile to face the way it flies. Its owner disables it on landing.
[RequireComponent(typeof(Rigidbody2D))]
public class ProjectileRotation : MonoBehaviour
{
    private Rigidbody2D rb;

    void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
    }

    void FixedUpdate()
    {
        if (rb.velocity.sqrMagnitude > 0f)
            rb.MoveRotation(Mathf.Atan2(rb.velocity.y, rb.velocity.x) * Mathf.Rad2Deg);
    }
}
