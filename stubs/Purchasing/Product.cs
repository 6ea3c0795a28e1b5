// Stand-in for Unity IAP's Product and its parts (ProductDefinition, PayoutDefinition, ProductMetadata). No store is
// rebuilt, so products are made by the code that needs them (a test or the host) with the public constructors.
using System;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PayoutType { Other, Currency, Item, Resource }

    public class PayoutDefinition
    {
        public PayoutType type { get; private set; }
        public string subtype { get; private set; }
        public double quantity { get; private set; }
        public string data { get; private set; }
        public PayoutDefinition(PayoutType type, string subtype, double quantity, string data = "")
        {
            this.type = type; this.subtype = subtype; this.quantity = quantity; this.data = data;
        }
        public PayoutDefinition(double quantity) : this(PayoutType.Currency, "", quantity) { }
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
        public bool enabled { get; private set; }
        public PayoutDefinition payout { get; private set; }
        public ProductDefinition(string id, string storeSpecificId, ProductType type, bool enabled = true, PayoutDefinition payout = null)
        {
            this.id = id; this.storeSpecificId = storeSpecificId ?? id; this.type = type; this.enabled = enabled;
            this.payout = payout ?? new PayoutDefinition(PayoutType.Other, "", 0);
        }
        public ProductDefinition(string id, ProductType type) : this(id, id, type) { }
        public override bool Equals(object obj) => obj is ProductDefinition other && other.storeSpecificId == storeSpecificId;
        public override int GetHashCode() => (storeSpecificId ?? "").GetHashCode();
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString; localizedTitle = title; localizedDescription = description;
            isoCurrencyCode = currencyCode; this.localizedPrice = localizedPrice;
        }
        public ProductMetadata() : this("", "", "", "", 0m) { }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        /// <summary>
        /// transactionID and receipt can be set by any code here; in Unity IAP their setters are
        /// internal and are filled in when a purchase is processed.
        /// </summary>
        public string transactionID { get; set; }
        public string receipt { get; set; }

        public Product(ProductDefinition definition, ProductMetadata metadata, string transactionID = null, string receipt = null)
        {
            this.definition = definition ?? throw new ArgumentNullException(nameof(definition));
            this.metadata = metadata ?? new ProductMetadata();
            this.transactionID = transactionID;
            this.receipt = receipt;
        }

        public override string ToString() => definition.id;
    }
}
