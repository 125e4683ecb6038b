// Stands in for Unity IAP (UnityEngine.Purchasing): a billing stand-in that answers unpaid. It
// initializes with the catalog the game ships, fails every purchase with a declined payment and
// never owns anything.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum InitializationFailureReason { }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction }
    public enum PurchaseProcessingResult { Complete, Pending }

    /// <summary>What the store reports to: initialization and the end of each purchase.</summary>
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    /// <summary>The initialized store: its products and the purchases it starts.</summary>
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(Product product, string payload);
    }

    public class ProductCollection
    {
        public ProductCollection(Product[] all) { this.all = all; }

        public Product[] all { get; }

        /// <summary>The product with the id, else null.</summary>
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class ProductDefinition
    {
        public string id;
        public ProductType type;
    }

    public class ProductMetadata
    {
        public string localizedTitle, localizedDescription, isoCurrencyCode, localizedPriceString;
        public decimal localizedPrice;
    }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
        public bool availableToPurchase;
        public string transactionID, receipt;
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

        public Product purchasedProduct { get; }
    }

    /// <summary>A product of the catalog: its id and type, and the texts the store would show.</summary>
    public class ProductCatalogItem
    {
        public string id, title, description, price;
        public ProductType type;
    }

    /// <summary>The product catalog, read from the TextAsset "IAPProductCatalog" in Resources as JSON:
    /// {"allProducts":[{"id":..,"type":"Consumable"|"NonConsumable","title":..,"description":..,"price":..}]}.</summary>
    public class ProductCatalog
    {
        public List<ProductCatalogItem> allProducts = new List<ProductCatalogItem>();

        /// <summary>The shipped catalog; an empty one when none is shipped.</summary>
        public static ProductCatalog LoadDefaultCatalog()
        {
            var asset = Resources.Load<TextAsset>("IAPProductCatalog");
            return asset == null ? new ProductCatalog() : JsonConvert.DeserializeObject<ProductCatalog>(asset.text);
        }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    /// <summary>The products the store is initialized with.</summary>
    public class ConfigurationBuilder
    {
        internal readonly List<ProductCatalogItem> products = new List<ProductCatalogItem>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();
    }

    public static class IAPConfigurationHelper
    {
        public static void PopulateConfigurationBuilder(ref ConfigurationBuilder builder, ProductCatalog catalog) => builder.products.AddRange(catalog.allProducts);
    }

    public static class UnityPurchasing
    {
        /// <summary>Initializes at once with the builder's products, all available to purchase.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) =>
            listener.OnInitialized(new Store(listener, builder.products.Select(i => new Product
            {
                definition = new ProductDefinition { id = i.id, type = i.type },
                metadata = new ProductMetadata { localizedTitle = i.title, localizedDescription = i.description, localizedPriceString = i.price },
                availableToPurchase = true
            }).ToArray()), new Extensions());

        /// <summary>Every purchase fails with a declined payment: nothing is ever paid.</summary>
        class Store : IStoreController
        {
            readonly IStoreListener listener;

            public Store(IStoreListener listener, Product[] all) { this.listener = listener; products = new ProductCollection(all); }

            public ProductCollection products { get; }

            public void InitiatePurchase(Product product) => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);

            public void InitiatePurchase(Product product, string payload) => InitiatePurchase(product);
        }

        /// <summary>Restoring restores nothing.</summary>
        class Extensions : IExtensionProvider, IAppleExtensions
        {
            public T GetExtension<T>() => (T)(object)this;

            public void RestoreTransactions(Action<bool> callback) => callback(true);
        }
    }
}
