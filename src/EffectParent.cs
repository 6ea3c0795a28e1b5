/*
 * Hides this object and detaches it from its parent once its particle system stops.
 */
using UnityEngine;

public class EffectParent : MonoBehaviour
{
	public void OnParticleSystemStopped()
	{
		gameObject.SetActive(false);
		base.transform.parent = null;
	}
}
