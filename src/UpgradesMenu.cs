using UnityEngine;

/// <summary>
/// The upgrades panel of the results screen, with the energy banner and the shop it opens over.
/// Back or Escape closes it unless the banner or the shop is open on top.
/// </summary>
public class UpgradesMenu : MonoBehaviour
{
    public SLayout menuS;
    public BuyCoinsEnergy energyBanner;
    public RealMoneyShop shop;
    public float animTime = 0.3f;

    void Start()
    {
        menuS.scale = 0f;
        menuS.gameObject.SetActive(false);
    }

    public void OpenMenu()
    {
        AudioManager.instance.Click();
        menuS.gameObject.SetActive(true);
        if (menuS.isAnimating) menuS.CancelAnimations();
        menuS.Animate(animTime, () => menuS.scale = 1f);
    }

    public void CloseMenu()
    {
        if (!menuS.gameObject.activeSelf)
        {
            return;
        }
        AudioManager.instance.BackButton();
        if (menuS.isAnimating) menuS.CancelAnimations();
        menuS.Animate(animTime, () => menuS.scale = 0f, () => menuS.gameObject.SetActive(false));
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !energyBanner.energyPanel.gameObject.activeInHierarchy && !shop.panelS.gameObject.activeInHierarchy)
        {
            CloseMenu();
        }
    }
}
