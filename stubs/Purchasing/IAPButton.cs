// Stand-in for Unity IAP's codeless IAPButton and the purchase event types: no store. A press asks to buy and, with
// nothing to pay, fails through onPurchaseFailed on the next frame. Only a test grants a purchase, by calling
// ProcessPurchase (the store's purchase callback), which raises onPurchaseComplete.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Purchasing
{
    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled,
        PaymentDeclined, DuplicateTransaction, Unknown
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    public class IAPButton : MonoBehaviour
    {
        [Serializable] public class OnPurchaseCompletedEvent : UnityEvent<Product> { }
        [Serializable] public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason> { }

        public static readonly List<string> Requests = new List<string>();
        static IAPButton() { Engine.Resetting += () => Requests.Clear(); }

        public string productId;
        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
        public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();
        public Text priceText;
        public Product product;

        void Start()
        {
            var button = GetComponent<Button>();
            if (button != null) button.onClick.AddListener(PurchaseProduct);
        }

        Product Current => product ?? new Product(new ProductDefinition(productId, ProductType.Consumable), new ProductMetadata());

        public void PurchaseProduct()
        {
            var p = Current;
            Requests.Add(productId);
            Debug.Log("IAP: purchase of " + productId + " requested; no store, so it fails");
            Engine.Later(() => onPurchaseFailed.Invoke(p, PurchaseFailureReason.PurchasingUnavailable));
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            Debug.Log("IAP: purchase of " + e.purchasedProduct.definition.id + " completed");
            onPurchaseComplete.Invoke(e.purchasedProduct);
            return PurchaseProcessingResult.Complete;
        }
    }
}
