/*
 * When the particle system stops, hides this object if disableThis is set, otherwise
 * disableTarget, falling back to the parent object.
 */
using UnityEngine;

public class EffectParentDisable : MonoBehaviour
{
	public bool disableThis;

	public GameObject disableTarget;

	public void OnParticleSystemStopped()
	{
		if (!disableThis)
		{
			if (disableTarget == null)
			{
				base.transform.parent.gameObject.SetActive(false);
			}
			else
			{
				disableTarget.SetActive(false);
			}
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
