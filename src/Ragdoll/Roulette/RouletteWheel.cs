/*
 * Spins a UI wheel around its z axis in a coroutine that starts in Start and runs until AbortSpine
 * stops it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ragdoll.Roulette
{
    class RouletteWheel : MonoBehaviour
    {
        [SerializeField] RectTransform wheel;
        [SerializeField] bool isPositiveRotation = true;
        [SerializeField] float speed;
        Coroutine coroutine;
        void Start() { SpineWheel(); }
        internal void SpineWheel() { coroutine = StartCoroutine(WheelAnimation()); }
        internal void AbortSpine() { if (coroutine != null) { StopCoroutine(coroutine); } }

        IEnumerator WheelAnimation()
        {
            while (true)
            {
                // Speed is degrees per frame, not per second, so the spin rate follows the frame
                // rate.
                if (isPositiveRotation) { wheel.Rotate(new Vector3(0, 0, speed)); }
                else { wheel.Rotate(new Vector3(0, 0, -speed)); }
                yield return null;
            }
        }
    }
}
