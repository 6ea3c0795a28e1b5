using UnityEngine;

public class EffectParentDisable : MonoBehaviour
{
	public bool disableThis;

	public GameObject disableTarget;

	public void OnParticleSystemStopped()
	{
		if (!disableThis)
		{
			// With no target assigned, the whole parent object is hidden instead of this one.
			if (disableTarget == null)
			{
				base.transform.parent.gameObject.SetActive(value: false);
			}
			else
			{
				disableTarget.SetActive(value: false);
			}
		}
		else
		{
			gameObject.SetActive(value: false);
		}
	}
}
