/*
 * Once GDPR consent is set, waits one second, then activates the listed objects, marks analytics
 * as loaded on the scene selector and caches a Chartboost interstitial.
 */
using ChartboostSDK;
using UnityEngine;

public class SelectorEnabler : MonoBehaviour
{
	public SceneSelector selector;

	[SerializeField]
	private GameObject[] objects;

	private void Start()
	{
		if (PlayerGlobalSettings.Instance.Gdpr)
		{
			Initialize();
		}
	}

	public void Initialize()
	{
		Invoke("Activate", 1f);
	}

	public void Activate()
	{
		foreach (GameObject go in objects)
		{
			go.SetActive(true);
		}
		selector.analyticsLoaded = true;
		Chartboost.cacheInterstitial(CBLocation.Default);
	}
}
