/*
 * Covers the screen while a scene loads. FadeToLevel animates the SLayout children of image toward
 * their target colors over fadeTime and starts loading only when the first child's animation
 * completes, while LoadWithoutFade starts loading at once. LoadScene drives the fill bar from the
 * single-player async operation or from Photon's level loading progress. The raycaster is enabled
 * during the transition, and running animations are cancelled when the object is disabled or
 * destroyed.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using Photon.Pun;

public class FaderToLevel : MonoBehaviour
{
    public float fadeTime = 0.5f;
    public GraphicRaycaster raycaster;
    public GameObject image;
    public Image fill;
    public bool notDisableImage;
    SLayout[] sl;
	void Awake ()
    {
        sl = image.GetComponentsInChildren<SLayout>();
    }
    void Start()
    {
        // With no raycaster assigned, Start, FadeToLevel and LoadWithoutFade all return without
        // doing anything.
        if (raycaster == null) return;
        raycaster.enabled = false;
        if (!notDisableImage)
            image.SetActive(false);
    }
    internal void FadeToLevel(string level, bool multi = false, bool multiRestart = false)
    {
        if (raycaster == null) return;
        raycaster.enabled = true;
        image.SetActive(true);
        for (int i = 0; i < sl.Length; i++)
        {
            // Only the first child's completion callback starts the load, so loading waits one
            // fadeTime.
            if (i == 0)
            {
                sl[i].Animate(fadeTime, () =>
                {
                    sl[i].color = new Color(44f/255f, 22f / 255f, 89f / 255f);
                }, () => {
                    StartCoroutine(LoadScene(level, multi, multiRestart));
                });
            } else
            {
                sl[i].Animate(fadeTime, () =>
                {
                    sl[i].color = Color.white;
                }, null);
            }//second is logo
        }
    }
    internal void LoadWithoutFade(string sceneName, bool multi = false)
    {
        if (raycaster == null) return;
        raycaster.enabled = true;
        image.SetActive(true);
        StartCoroutine(LoadScene(sceneName, multi));
    }
    IEnumerator LoadScene(string sceneName, bool multi = false, bool multiRestart = false)
    {
        Application.backgroundLoadingPriority = ThreadPriority.Low;
        if (!multi)
        {
            AsyncOperation async = SceneManager.LoadSceneAsync(sceneName);
            while (!async.isDone)
            {
                fill.fillAmount = async.progress;
                yield return null;
            }
        }
        else
        {
            // Only the master client calls LoadLevel; other clients only display progress here.
            if (PhotonNetwork.IsMasterClient)
                PhotonNetwork.LoadLevel(sceneName);
            fill.fillAmount = 0;
            // For a restart the bar stays at zero and the coroutine ends without waiting on
            // progress.
            if (!multiRestart)
                while (PhotonNetwork.LevelLoadingProgress < 1)
                {
                    fill.fillAmount = PhotonNetwork.LevelLoadingProgress;
                    yield return null;
                }
        }
    }
    private void CancelAnimations()
    {
        foreach (SLayout s in sl)
        {
            if (s.isAnimating)
                s.CancelAnimations();
        }
    }
    private void OnDestroy()
    {
        CancelAnimations();
    }
    private void OnDisable()
    {
        CancelAnimations();
    }
}
