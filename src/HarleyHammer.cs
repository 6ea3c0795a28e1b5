using System.Collections;
using UnityEngine;

// Harley Queen's hammer. GunPosition sets target (the head below her) and activates it; the hammer appears
// raised above the target, swings down onto it in swingTime and then puts itself away. The blow is dealt by the
// hammer head's own collision (a CollisionEffectsController on it), like any projectile.
public class HarleyHammer : MonoBehaviour
{
    internal Vector2 target;

    [SerializeField] private float height = 1f;
    [SerializeField] private float raisedAngle = 90f;
    [SerializeField] private float swingTime = 0.2f;

    private void OnEnable()
    {
        StartCoroutine(Swing());
    }

    private IEnumerator Swing()
    {
        transform.position = target + Vector2.up * height;
        float time = 0;
        while (time < swingTime)
        {
            transform.rotation = Quaternion.Euler(0, 0, Mathf.Lerp(raisedAngle, 0, time / swingTime));
            time += Time.deltaTime;
            yield return null;
        }
        transform.rotation = Quaternion.identity;
        yield return null;
        gameObject.SetActive(false);
    }
}
