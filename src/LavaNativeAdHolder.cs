using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LavaNativeAdHolder : MonoBehaviour
{
    public bool download = true;

    public GameObject[] buttons;
    public float timeOut;
    
    Image holder;


    void Start()
    {
        holder = GetComponent<Image>();
        if (holder != null)
        {
            holder.color = Color.clear;
        }

        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].AddComponent<LavaNativeAdButtonCustomization>();
            buttons[i].GetComponent<LavaNativeAdButtonCustomization>().index = i;
            buttons[i].GetComponent<LavaNativeAdButtonCustomization>().download = download;
        }

        StartCoroutine(nameof(CheckIfLoaded));
    }

    IEnumerator CheckIfLoaded()
    {
        float time = 0.0f;
        while(time < timeOut)
        {
            time += Time.deltaTime;
 
            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i].GetComponent<LavaNativeAdButtonCustomization>().isLoaded)
                {
                    if (holder != null)
                    {
                        holder.color = Color.white;
                    }
                    StopCoroutine(nameof(CheckIfLoaded));
                }
            }
            yield return null;
        }
    }
}
