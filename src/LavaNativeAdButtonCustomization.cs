/*
 * Turns one ad button into a downloaded image and link. At start the button is hidden. LoadData
 * then fetches the files for this button's index over FTP when download is set, builds a sprite
 * from the saved image and wires the saved link to a click handler. The button is shown only when
 * both the image and the link loaded, otherwise it is deactivated, and isLoaded tells the holder
 * it succeeded.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LavaNativeAdButtonCustomization : MonoBehaviour
{
    [HideInInspector]
    public bool download = true;
    // The FTP server with each button's picture and link; LavaNativeAdHolder hands on its own.
    [HideInInspector]
    public string ftpHost = "ftp://203.0.113.10/", ftpUser = "example_user", ftpPass = "<FTP_PASSWORD>";

    Button btn;
    Image btnImage;
    string buttonImagePath;
    string buttonStringPath;
    string remoteFileText;
    string remoteFileImage;
    [HideInInspector]
    public int index;
    [HideInInspector]
    public bool isLoaded;

    void Start()
    {
        btn = gameObject.GetComponent<Button>();
        btnImage = GetComponent<Image>();

        // Local file names carry index so several buttons keep separate files; remote names sit
        // under the application identifier folder.
        buttonImagePath = Application.persistentDataPath + "/Image_" + index.ToString() + ".png";
        buttonStringPath = Application.persistentDataPath + "/Link_" + index.ToString() + ".txt";

        remoteFileImage = Application.identifier + "/ImageAndroid_" + index.ToString() + ".png";
        remoteFileText = Application.identifier + "/LinkAndroid_" + index.ToString() + ".txt";

        // The button stays hidden and unclickable until LoadData confirms both image and link.
        btnImage.color = Color.clear;
        btn.interactable = false;
        btnImage.raycastTarget = false;

        StartCoroutine(LoadData());
    }

    IEnumerator LoadData()
    {
        if (download)
        {
            FTP ftp = new FTP(ftpHost, ftpUser, ftpPass);

            yield return null;

            // Size is the only freshness check: a missing local image counts as 0 bytes, so it is
            // fetched unless the remote size also reads 0, and a local image the same size as the
            // remote one is reused.
            long _localLength = File.Exists(buttonImagePath) ? new FileInfo(buttonImagePath).Length : 0;
            
            if (ftp.GetLenght(remoteFileImage) != _localLength)
            {
                if(File.Exists(buttonImagePath))
                {
                    File.Delete(buttonImagePath);
                }
                ftp.Download(remoteFileImage, buttonImagePath);
            }
            // The link is fetched every time, since OnDestroy deletes it while the image is kept
            // between runs.
            ftp.Download(remoteFileText, buttonStringPath);
            
            yield return null;
        }

        string url = "";

        if (File.Exists(buttonImagePath))
        {
            byte[] bytes = File.ReadAllBytes(buttonImagePath);
            // LoadImage replaces the 4x4 starting size with the image's own size, so the sprite
            // covers the whole picture with a centered pivot.
            Texture2D texture = new Texture2D(4, 4, TextureFormat.RGBA32, false);
            texture.LoadImage(bytes);
            Sprite sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));

            btn.image.sprite = sprite;
        }

        if (File.Exists(buttonStringPath))
        {
            url = File.ReadAllText(buttonStringPath);
            btn.onClick.AddListener(() => { OpenURL(url); });
        }

        // An empty link file or a missing image leaves the button deactivated.
        if (!string.IsNullOrEmpty(url) && btn.image.sprite != null)
        {
            isLoaded = true;
            btnImage.color = Color.white;
            btnImage.raycastTarget = true;
            btn.interactable = true;
        }
        else
        {
            btn.gameObject.SetActive(false);
        }
    }

    void OpenURL(string url)
    {
        Application.OpenURL(url);
    }

    void OnDestroy()
    {
        if (File.Exists(buttonStringPath))
        {
            File.Delete(buttonStringPath);
        }
    }
}
