/*
 * Plays the sprite array as a flipbook each time the object is enabled, showing one frame every
 * frameTime seconds and looping. Disabling the object stops it, and the next enable starts again
 * from the first frame.
 */
using UnityEngine;
using System.Collections;

public class SpriteAnimation : MonoBehaviour
{
    public Sprite[] sprites;
    public float frameTime;
    SpriteRenderer rend;
    void Awake()
    {
        rend = GetComponent<SpriteRenderer>();

    }

    void OnEnable()
    {
        StartCoroutine(Animation());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator Animation()
    {
        for (int i = 0; i < sprites.Length; i++)
        {
            // While the renderer is off, frames still pass in time but are not shown. If it is
            // still off at the end of a cycle, the loop stops until the next enable.
            if (rend.enabled)
                rend.sprite = sprites[i];

            yield return new WaitForSeconds(frameTime);
        }

        // The next cycle runs as a coroutine of its own, so the cycles do not nest.
        if (rend.enabled && sprites.Length > 0)
            StartCoroutine(Animation());
    }
}
