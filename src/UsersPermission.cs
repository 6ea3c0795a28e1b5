/*
 * Shows a consent panel until the user agrees. Awake finds three child objects by name, and Start
 * reveals the mask and an orientation-matched background while the stored PlayerPrefs flag is
 * still 0. Agreeing hides the panel and stores 1, so later launches skip it.
 */
using UnityEngine;

public class UsersPermission : MonoBehaviour
{
    GameObject bgMask;
    GameObject bgPortrait;
    GameObject bgLandscape;
    const string UsersPermissionConst = "UsersPermission";

    private void Awake()
    {
        // Child names must match exactly; a missing child makes Find return null, and the
        // .gameObject access then throws.
        bgMask = transform.Find("bgMask").gameObject;
        bgPortrait = transform.Find("BgPortrait").gameObject;
        bgLandscape = transform.Find("BgLandscape").gameObject;
    }

    void Start()
    {
        print(Screen.orientation);
        
        if (PlayerPrefs.GetInt(UsersPermissionConst, 0) == 0)
        {
            bgMask.SetActive(true);

            if (Screen.orientation == ScreenOrientation.Landscape)
            {
                bgLandscape.SetActive(true);
            }
            else if (Screen.orientation == ScreenOrientation.Portrait)
            {
                bgPortrait.SetActive(true);
            }
            else
            {
                // Any orientation other than Portrait or Landscape, such as upside-down or
                // auto-rotation, uses the landscape background.
                bgLandscape.SetActive(true);
            }
        }
    }

    public void OnClickAgree()
    {
        gameObject.SetActive(false);
        PlayerPrefs.SetInt(UsersPermissionConst, 1);
    }

    public void OnClickDisAgree()
    {
        print("ApplicationQuit");
    }

    public void OnClickPrivacyPolicy()
    {
        Application.OpenURL("http://privacy.example/privacy/privacy_policy.html");
    }

    public void OnClickUserAgreement()
    {
        Application.OpenURL("http://privacy.example/privacy/user_agreement.html");
    }
}
