// Stand-in for Unity IAP (UnityEngine.Purchasing): initialises, lists products with prices, answers unpaid (every purchase fails, restore finds nothing);
// on a device without the store (Stubs.Devices.HasStore) initialisation is never answered.
using System;
using System.Collections.Generic;
using Stubs;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }

        public ProductDefinition(string id, ProductType type) : this(id, id, type) { }
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }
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
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public string receipt { get; private set; }
        public string transactionID { get; private set; }
        public bool availableToPurchase { get; private set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }

        public Product(ProductDefinition definition, ProductMetadata metadata, string receipt = null)
        {
            this.definition = definition;
            this.metadata = metadata;
            this.receipt = receipt;
            // Every product is purchasable and has no receipt, whatever the store would say.
            availableToPurchase = true;
        }
    }

    public class ProductCollection
    {
        readonly Product[] products;

        public ProductCollection(Product[] products)
        {
            this.products = products;
        }

        public Product[] all { get { return products; } }

        public Product WithID(string id)
        {
            foreach (Product p in products)
            {
                if (p.definition.id == id) return p;
            }
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IGooglePlayStoreExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        public HashSet<ProductDefinition> products { get; private set; }
        internal readonly List<ProductDefinition> ordered = new List<ProductDefinition>();

        ConfigurationBuilder()
        {
            products = new HashSet<ProductDefinition>();
        }

        /// <summary>
        /// Ignores the modules given, which in Unity IAP choose the store.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            foreach (ProductDefinition d in ordered)
            {
                if (d.id == id) return this;
            }
            var def = new ProductDefinition(id, type);
            ordered.Add(def);
            products.Add(def);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (!Devices.HasStore)
            {
                Debug.Log("Purchasing: no store on this device, initialisation unanswered");
                return;
            }
            var list = new List<Product>();
            foreach (ProductDefinition d in builder.ordered)
            {
                list.Add(new Product(d, UnpaidStore.Metadata(d)));
            }
            var store = new UnpaidStore(listener, new ProductCollection(list.ToArray()));
            SdkPump.Post(() =>
            {
                if (list.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(store, store);
            });
        }
    }

    class UnpaidStore : IStoreController, IExtensionProvider, IGooglePlayStoreExtensions
    {
        readonly IStoreListener listener;

        public UnpaidStore(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; private set; }

        public static ProductMetadata Metadata(ProductDefinition d)
        {
            string id = d.id.ToLowerInvariant();
            // Prices are made up from the id, where Unity IAP gets them from the store: an id
            // containing "week" costs 1.99, "month" 4.99, "year" 29.99, any other 0.99, so
            // "pro_monthly" gives "$4.99" in USD.
            decimal price = id.Contains("week") ? 1.99m : id.Contains("month") ? 4.99m : id.Contains("year") ? 29.99m : 0.99m;
            string text = "$" + price.ToString(System.Globalization.CultureInfo.InvariantCulture);
            return new ProductMetadata(text, d.id, d.id, "USD", price);
        }

        /// <summary>
        /// Opens no purchase flow: OnPurchaseFailed with PaymentDeclined follows on a later frame,
        /// so ProcessPurchase is never called.
        /// </summary>
        public void InitiatePurchase(Product product)
        {
            Debug.Log("Purchasing: purchase of " + (product == null ? "null" : product.definition.id) + " declined (unpaid stand-in)");
            SdkPump.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T ? (T)(object)this : default(T);
        }

        /// <summary>
        /// Restores nothing: reports success on a later frame without any ProcessPurchase call.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            SdkPump.Post(() =>
            {
                if (callback != null) callback(true);
            });
        }
    }
}
