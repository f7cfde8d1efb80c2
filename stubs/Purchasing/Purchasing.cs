// Stand-in for Unity IAP (UnityEngine.Purchasing): the store answers unpaid unless a test's own call makes it pay.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    /// <summary>What the game implements to hear from the store.</summary>
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    /// <summary>The store-specific extensions; this store has none.</summary>
    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public ProductDefinition(string id) { this.id = id; }
    }

    /// <summary>A good on sale; a paid purchase gives it a transaction id and a receipt.</summary>
    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public string transactionID { get; internal set; }
        /// <summary>The unified receipt: JSON with Store, TransactionID and Payload.</summary>
        public string receipt { get; internal set; }
        internal Product(ProductDefinition definition) { this.definition = definition; }
    }

    public class ProductCollection
    {
        private readonly List<Product> all;
        internal ProductCollection(IEnumerable<Product> products) { all = products.ToList(); }
        /// <summary>The product with this id, or null when it was not added at initialization.</summary>
        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>The store is always reachable: the listener is initialized at once with the added products.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener, builder.Products.Select(d => new Product(d)));
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>
    /// The store: a purchase is cancelled by the player unless Pays is set, which only a test's own
    /// call does; a paid purchase stays pending until the game confirms it.
    /// </summary>
    public class StandInStore : IStoreController, IExtensionProvider
    {
        public static bool Pays { get; set; }

        private readonly IStoreListener listener;
        /// <summary>Paid purchases the game has not confirmed yet.</summary>
        public readonly List<Product> Pending = new List<Product>();
        public ProductCollection products { get; private set; }

        internal StandInStore(IStoreListener listener, IEnumerable<Product> products)
        {
            this.listener = listener;
            this.products = new ProductCollection(products);
        }

        public void InitiatePurchase(Product product)
        {
            if (!Pays)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                return;
            }
            product.transactionID = "GPA." + Guid.NewGuid().ToString("N");
            product.receipt = JsonConvert.SerializeObject(new { Store = "fake", TransactionID = product.transactionID, Payload = product.definition.id });
            Pending.Add(product);
            if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete) Pending.Remove(product);
        }

        public void ConfirmPendingPurchase(Product product)
        {
            Pending.Remove(product);
        }
    }
}
