/*
 * Deactivates its GameObject lifeTime seconds after each enable. Disabling stops the pending
 * timer, so a re-enabled object gets a fresh countdown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LifeTime : MonoBehaviour
{
    [SerializeField]
    private float lifeTime = 5f;
    private Coroutine routine;

    private void OnEnable()
    {
        routine = StartCoroutine(Work());
    }

    private void OnDisable()
    {
        StopCoroutine(routine);
    }

    private IEnumerator Work()
    {
        // WaitForSeconds uses scaled time, so a timeScale of 0 also pauses this countdown.
        yield return new WaitForSeconds(lifeTime);

        gameObject.SetActive(false);
    }
}
