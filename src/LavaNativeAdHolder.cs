/*
 * Gives every object in buttons a LavaNativeAdButtonCustomization, along with its index and the
 * download settings. It then polls for up to timeOut seconds and shows the holder's background
 * once any button reports isLoaded.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LavaNativeAdHolder : MonoBehaviour
{
    public bool download = true;
    // The FTP server that holds the buttons' pictures and links.
    public string ftpHost = "ftp://203.0.113.10/", ftpUser = "example_user", ftpPass = "<FTP_PASSWORD>";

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
            // The fields are set in the same frame the component is added, before its Start runs,
            // so LoadData sees this index and these settings.
            buttons[i].AddComponent<LavaNativeAdButtonCustomization>();
            buttons[i].GetComponent<LavaNativeAdButtonCustomization>().index = i;
            buttons[i].GetComponent<LavaNativeAdButtonCustomization>().download = download;
            buttons[i].GetComponent<LavaNativeAdButtonCustomization>().ftpHost = ftpHost;
            buttons[i].GetComponent<LavaNativeAdButtonCustomization>().ftpUser = ftpUser;
            buttons[i].GetComponent<LavaNativeAdButtonCustomization>().ftpPass = ftpPass;
        }

        StartCoroutine(nameof(CheckIfLoaded));
    }

    IEnumerator CheckIfLoaded()
    {
        float time = 0.0f;
        // time sums frame durations, so polling ends after timeOut seconds even if no button
        // loads, which leaves the holder transparent.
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
