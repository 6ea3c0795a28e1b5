/*
 * Runs the master pack offer: its button opens a banner when the pack is available, and BuyPack
 * grants the reward after a purchase. BuyPack adds souls and coins with animations, records the
 * master purchase in PlayerGlobalSettings and saves it. It then unlocks and saves each hero,
 * refreshes the store, logs the purchase and closes the banner. Escape closes the banner while it
 * is shown.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI.Extensions.CharacterStore;
using UnityEngine.Events;
using Ragdoll.Menu;

public class MasterPack : Pack
{
    [SerializeField]
    private MasterAsset reward;

    [SerializeField]
    private SoulsHandler sHandler;

    [SerializeField]
    private CoinsHandler cHandler;

    [SerializeField]
    private Menu menu;

    internal override void ShowButton()
    {
        base.ShowButton();
        SetupButton(true);
    }

    internal override void SetupButton(bool isButtonOn)
    {
        base.SetupButton(isButtonOn);
        if (isButtonOn)
        {
            // The listener calls OpenBunner, which rechecks availability on every click.
            packButton.onClick.AddListener(
                    () =>
                    {
                        OpenBunner();
                    }
                );

        }
    }

    internal override bool IsPackAvalable()
    {
        return base.IsPackAvalable();
    }

    internal void OpenBunner()
    {
        if (IsPackAvalable())
        {
            AudioManager.instance?.Click();
            banner.gameObject.SetActive(true);
        }
    }

    public void BuyPack(Product product)
    {
        OnBuyPack();
        // Handlers are looked up in the scene only when none were assigned in the Inspector.
        if (sHandler == null)
        {
            sHandler = FindObjectOfType<SoulsHandler>();
        }
        if (cHandler == null)
        {
            cHandler = FindObjectOfType<CoinsHandler>();
        }

        sHandler.AddSoulsAnimation(reward.Souls(), false);
        cHandler.AddCoinsAnimation(reward.Coins(), false);

        PlayerGlobalSettings.Instance.IsMasterPurchased = true;
        PlayerGlobalSettings.Instance.SaveToDefaultPath();

        foreach (var charact in reward.Heros())
        {
            // This unlocks the asset's own CharacterObject instances and then writes each one
            // through SaveCharacterData. That call saves a copy under the character type's name.
            charact.isUnlocked = true;
            LoadManager.SaveCharacterData(charact);
        }

        Abort();
        // The store refresh runs after the hero saves. The null-conditional skips it when no menu
        // is assigned.
        menu?.store.StoreInitialization();

        if (menu != null && menu.IsStoreActive())
        {
            menu?.ScrollPosition();
        }

        // The product fields come from Unity IAP, and a missing analytics manager skips the
        // logging.
        AnalyticsModuleManager.instance?.devToDev.LogBuyOffer(product.transactionID, product.definition.id, product.metadata.localizedPrice, product.metadata.isoCurrencyCode);
        Close();
    }

    public void Close()
    {
        AudioManager.instance?.Click();
        banner.gameObject.SetActive(false);
    }


    private void Update()
    {
        // On Android the back button reports as Escape, so it also closes the banner.
        if (Input.GetKeyDown(KeyCode.Escape) && banner.activeSelf)
        {
            Close();
        }
    }
}
