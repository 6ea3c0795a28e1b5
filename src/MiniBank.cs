/*
 * Keeps one instance in a static field and shows or hides its banner by scaling it over scaleTime
 * seconds. The banner starts at scale 0 and inactive. Closing scales it to 0 and deactivates it
 * when the animation ends. The shop button closes the banner before opening the shop.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The small "not enough" banner. It opens when a coin or soul change would go below zero and
/// leads to the shop.
/// </summary>
public class MiniBank : MonoBehaviour
{
    public static MiniBank instance;

    [SerializeField] SLayout banner;
    [SerializeField] float scaleTime = 0.2f;
    [SerializeField] Button shopButton;
    [SerializeField] Button closeButton;

    void Awake()
    {
        instance = this;
        banner.scale = 0f;
        banner.gameObject.SetActive(false);
        shopButton.onClick.AddListener(OpenShop);
        closeButton.onClick.AddListener(CloseBanner);
    }

    void OnDestroy()
    {
        // A newer instance set in its own Awake is left in place.
        if (instance == this)
            instance = null;
    }

    internal void OpenBanner()
    {
        banner.gameObject.SetActive(true);
        // A close still running is cancelled so it cannot deactivate the banner after this
        // opening.
        if (banner.isAnimating)
            banner.CancelAnimations();
        banner.Animate(scaleTime, () => { banner.scale = 1f; });
    }

    void CloseBanner()
    {
        // An already hidden banner returns early, so its back sound is not played again.
        if (!banner.gameObject.activeSelf)
            return;
        AudioManager.instance?.BackButton();
        if (banner.isAnimating)
            banner.CancelAnimations();
        banner.Animate(scaleTime, () => { banner.scale = 0f; }, () => { banner.gameObject.SetActive(false); });
    }

    void OpenShop()
    {
        CloseBanner();
        // With no RealMoneyShop in the scene, ?. skips the call.
        FindObjectOfType<RealMoneyShop>()?.OpenShop();
    }
}
