/*
 * On each activation, shows a random decal sprite at a random rotation at full colour, then fades
 * it out after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletHole : MonoBehaviour {
    SpriteRenderer rend;
    public Sprite[] spr;
    public float delay,fadeTime;
    Color startColor;

    void Awake () {
        rend = GetComponent<SpriteRenderer>();
        startColor = rend.color;
    }

    void OnEnable ()
    {
        rend.sprite = spr[Random.Range(0, spr.Length)];
        rend.color = startColor;
        transform.rotation = Quaternion.Euler(0, 0, Random.Range(0f, 360f));
        StartCoroutine(HoleLife());
    }
    private void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator HoleLife()
    {
        yield return new WaitForSeconds(delay);
        float percent = 0;
        while (percent < 1)
        {
            // Alpha drops linearly; with fadeTime 2 and a starting alpha of 1, the alpha is 0.5
            // after one second, and the loop stops once percent reaches 1.
            percent += Time.deltaTime / fadeTime;
            rend.color = new Color(startColor.r, startColor.g, startColor.b, startColor.a - percent);
            yield return null;
        }
    }
}
