/*
 * After the first frame ends, polls every physics step until analytics are flagged as loaded and
 * GDPR consent is recorded, then loads the Menu scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneSelector : MonoBehaviour
{
	public GDPR gdpr;

	internal bool analyticsLoaded;

	private IEnumerator Start()
	{
		yield return new WaitForEndOfFrame();
		SelectScene();
	}

	internal void SelectScene()
	{
		StartCoroutine(LoadScene("Menu"));
		// These settings are written at once, before the polled scene load completes.
		PlayerGlobalSettings.Instance.TutorialsFinished = 2;
		PlayerGlobalSettings.Instance.CustomMenu = 5;
	}

	private IEnumerator LoadScene(string sceneName)
	{
		while (!analyticsLoaded || !PlayerGlobalSettings.Instance.Gdpr)
		{
			yield return new WaitForFixedUpdate();
		}
		SceneManager.LoadScene(sceneName);
	}
}
