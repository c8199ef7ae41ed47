// Stand-in for the billing SDK (UnityEngine.Purchasing). The store initialises and lists its
// products with a price, and answers every purchase and restore as not paid. Only a test's own call
// to Store.AnswerPaid makes it answer paid.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    /// <summary>Test side: how the stand-in store answers. Unpaid unless a test says otherwise.</summary>
    public static class Store
    {
        public static bool Paid { get; private set; }
        public static void AnswerPaid(bool paid) => Paid = paid;
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }
    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }
    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> m_products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            m_products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId => id;
        public ProductType type { get; }
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public decimal localizedPrice { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        /// <summary>
        /// Always true here; in Unity IAP it reflects whether the store offers the product.
        /// </summary>
        public bool availableToPurchase => true;
        public bool hasReceipt { get; internal set; }
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product p) { purchasedProduct = p; }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // Every product gets the same fixed price and currency here, where Unity IAP takes
            // them from the store's listing.
            var store = new StandInStore(listener, builder.m_products.Select(d => new Product
            {
                definition = d,
                metadata = new ProductMetadata { localizedPriceString = "$2.99", localizedPrice = 2.99m, isoCurrencyCode = "USD" },
            }).ToArray());
            // Initialisation succeeds at once inside this call; Unity IAP reports to the listener
            // later and may report failure.
            listener.OnInitialized(store, store);
        }

        class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener m_listener;
            public ProductCollection products { get; }
            public StandInStore(IStoreListener listener, Product[] all) { m_listener = listener; products = new ProductCollection { all = all }; }
            public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;
            public void InitiatePurchase(Product product)
            {
                if (!Store.Paid) { m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
                product.hasReceipt = true;
                m_listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
            public void RestoreTransactions(Action<bool> callback)
            {
                if (Store.Paid) foreach (Product p in products.all) m_listener.ProcessPurchase(new PurchaseEventArgs(p));
                callback(Store.Paid);
            }
        }
    }
}
