using AnalyticsModule;
using UnityEngine;

// Holds the analytics controllers for the whole game: it lives through scene loads and the first
// copy stays. Controllers not set in the inspector are taken from this object or its children.
public class AnalyticsModuleManager : MonoBehaviour
{
    public static AnalyticsModuleManager instance;

    public DevToDevController devToDev;
    public FacebookController facebook;
    public AppsFlyerController appsFlyer;

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        if (devToDev == null) devToDev = GetComponentInChildren<DevToDevController>();
        if (facebook == null) facebook = GetComponentInChildren<FacebookController>();
        if (appsFlyer == null) appsFlyer = GetComponentInChildren<AppsFlyerController>();
    }
}
