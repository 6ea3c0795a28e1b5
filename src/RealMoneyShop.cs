/*
 * Handles real-money shop purchases and shows or hides the sliding shop panel. Each Buy method
 * logs the purchase to analytics and adds the payout's souls with an animation. Bundles also set
 * no-ads or premium in the shared PlayerGlobalSettings and save it after each change. Start must
 * run first: it records the panel's resting Y, shifts the panel by its width and hides it, and
 * OpenShop and CloseShop animate between those two positions.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class RealMoneyShop : MonoBehaviour {
    public float             animTime;
    public SLayout           panelS;
    private float            startY;
    private SoulsHandler     soulsHandler;
    private GameSettingsMenu gameSettingsMenu;
    void Start() {
        soulsHandler       = FindObjectOfType<SoulsHandler>();
        gameSettingsMenu   = FindObjectOfType<GameSettingsMenu>();
        startY             = panelS.position.y;
        // The hidden position is startY plus the panel width, the same offset CloseShop animates
        // back to.
        panelS.position   += new Vector2(0, panelS.width);
        panelS.gameObject.SetActive(false);
    }
    public void BuySouls(Product product) {
        ShopAnalytics(product);
        // The payout quantity is cast to int, so any fraction is dropped.
        soulsHandler.AddSoulsAnimation((int)product.definition.payout.quantity, false);
    }
    public void BuySoulsAndNoAds(Product product) {
        ShopAnalytics(product);
        soulsHandler.AddSoulsAnimation((int)product.definition.payout.quantity, false);
        PlayerGlobalSettings.Instance.NoAds = true;
        PlayerGlobalSettings.Instance.SaveToDefaultPath();
    }
    public void BuySoulsNoAdsPremiumWeek(Product product) {
        ShopAnalytics(product);
        soulsHandler.AddSoulsAnimation((int)product.definition.payout.quantity, false);
        PlayerGlobalSettings.Instance.NoAds = true;
        PlayerGlobalSettings.Instance.SaveToDefaultPath();
        BuyPremium(false);
    }
    public void BuySoulsNoAdsPremiumMonth(Product product) {
        ShopAnalytics(product);
        soulsHandler.AddSoulsAnimation((int)product.definition.payout.quantity, false);
        PlayerGlobalSettings.Instance.NoAds = true;
        PlayerGlobalSettings.Instance.SaveToDefaultPath();
        BuyPremium(true);
    }
    void BuyPremium(bool month) {
        // A month grants 30 days and a week grants 7.
        AddPremium(month ? 30 : 7);
    }
    // Days of premium, added to a premium still running (the roulette's premium prize comes here too).
    internal static void AddPremium(int days) {
        // An active premium is extended from its stored expiry, so 3 days left plus a week gives
        // 10. A lapsed premium starts again from network time.
        if (PlayerGlobalSettings.Instance.Premium) PlayerGlobalSettings.Instance.PremiumTime = PlayerGlobalSettings.Instance.PremiumTime.AddDays(days);
        else PlayerGlobalSettings.Instance.PremiumTime = Server.Time.TimeManager.NtpTime().AddDays(days);
        PlayerGlobalSettings.Instance.Premium = true;
        PlayerGlobalSettings.Instance.SaveToDefaultPath();
    }
    void ShopAnalytics(Product product) {
        AnalyticsModuleManager.instance?.devToDev.LogIAP(product.transactionID, product.definition.id, product.metadata.localizedPrice, product.metadata.isoCurrencyCode);
    }
    public void OpenShop() {
        // The shop opens only when CustomMenu is at least 5. Otherwise the call does nothing.
        if(PlayerGlobalSettings.Instance.CustomMenu >= 5) {
            AudioManager.instance?.Click();
            AnalyticsModuleManager.instance?.devToDev.LogEnterShop();
            panelS.gameObject.SetActive(true);
            if(panelS.isAnimating) panelS.CancelAnimations();
            panelS.Animate(animTime, () => {
                panelS.position = new Vector2(panelS.position.x, startY);
            }, null);
        }
    }
    public void CloseShop() {
        // If the panel is already hidden, closing is skipped, so Escape plays no click.
        if(panelS.gameObject.activeSelf) {
            AudioManager.instance?.Click();
            if(panelS.isAnimating) panelS.CancelAnimations();
            panelS.Animate(animTime, () => {
                panelS.position = new Vector2(panelS.position.x, startY + panelS.width);
            }, () => {
                // The panel is deactivated only once the slide finishes.
                panelS.gameObject.SetActive(false);
            });
        }
    }
    void Update() {
        if(Input.GetKeyDown(KeyCode.Escape)) CloseShop();
    }
    public void CheckInternet() {
        // If gameSettingsMenu was not found at Start, the shop only closes.
        if(Application.internetReachability == NetworkReachability.NotReachable) {
            CloseShop();
            gameSettingsMenu?.OpenNoInternet();
        }
    }
}
