using System.Collections;
using UnityEngine;

namespace SOLID.Effects
{
    // One effect of a shield (hit, attack, end, body hit): a particle system shown and played on demand. PlayEnd
    // plays it once through, then detaches and puts away the shield that owns it.
    public class EffectPlayer : MonoBehaviour
    {
        [SerializeField] internal ParticleSystem effect;

        public void PlayEffect()
        {
            gameObject.SetActive(true);
            effect.gameObject.SetActive(true);
            effect.Play();
        }

        public bool IsPlaying()
        {
            return effect.isPlaying;
        }

        public void PlayEnd(GameObject owner)
        {
            PlayEffect();
            StartCoroutine(End(owner));
        }

        private IEnumerator End(GameObject owner)
        {
            yield return new WaitForSeconds(effect.main.duration);
            owner.transform.parent = null;
            owner.SetActive(false);
        }
    }
}
