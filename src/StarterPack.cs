/*
 * A starter pack offer. Its button opens a banner, but only while the pack is available. When a
 * purchase completes, BuyPack grants the souls and coins through their scene handlers and marks
 * the pack as bought in the saved settings. It also unlocks and saves the hero and refreshes the
 * store. Finally it logs the purchase once to analytics and closes the banner.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions.CharacterStore;
using PlayFab.ClientModels;
using Ragdoll.Menu;

public class StarterPack : Pack
{
    [SerializeField] private StarterAsset reward;
    [SerializeField] private SoulsHandler sHandler;
    [SerializeField] private CoinsHandler cHandler;
    [SerializeField] private Menu menu;
    internal override void ShowButton()
    {
        base.ShowButton();
        this.SetupButton(true);
    }
    internal override void SetupButton(bool isButtonOn)
    {
        base.SetupButton(isButtonOn);
        if (isButtonOn)
        {
            this.packButton.onClick.AddListener(() =>
            {
                this.OpenBunner();
            });
        }
    }
    internal override bool IsPackAvalable()
    {
        return base.IsPackAvalable();
    }
    internal void OpenBunner()
    {
        if (this.IsPackAvalable())
        {
            AudioManager.instance?.Click();
            banner.gameObject.SetActive(true);
        }
    }
    public void BuyPack(Product product)
    {
        OnBuyPack();
        // The handlers are looked up in the scene when none was assigned, and both must exist for
        // the grants below.
        if (sHandler == null)
        {
            sHandler = FindObjectOfType<SoulsHandler>();
        }
        if (cHandler == null)
        {
            cHandler = FindObjectOfType<CoinsHandler>();
        }

        // Passing false stops the handlers from reporting the grants as separate soul and coin
        // changes. The purchase is logged once as an offer further down.
        sHandler.AddSoulsAnimation(reward.Souls(), false);
        cHandler.AddCoinsAnimation(reward.Coins(), false);
        // Saved at once so the purchase is remembered across sessions.
        PlayerGlobalSettings.Instance.IsStarterPurchased = true;
        PlayerGlobalSettings.Instance.SaveToDefaultPath();
        reward.Hero().isUnlocked = true;
        // The hero's unlocked state is written to its saved character data.
        LoadManager.SaveCharacterData(this.reward.Hero());

        Abort();
        // The store is rebuilt so the newly unlocked hero shows in it.
        this.menu?.store.StoreInitialization();
        if (menu != null)
        {
            if (menu.IsStoreActive())
            {
                this.menu?.ScrollPosition();
            }
        }
        AnalyticsModuleManager.instance?.devToDev.LogBuyOffer(product.transactionID, product.definition.id, product.metadata.localizedPrice, product.metadata.isoCurrencyCode);

        Close();
    }

    public void Close()
    {
        AudioManager.instance?.Click();
        banner.gameObject.SetActive(false);
    }

    void Update()
    {
        // Escape closes the banner only while it is showing.
        if (Input.GetKeyDown(KeyCode.Escape) && banner.activeSelf)
        {
            Close();
        }
    }
}
