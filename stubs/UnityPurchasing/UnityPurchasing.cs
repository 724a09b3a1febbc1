// Stand-in for Unity IAP (UnityEngine.Purchasing). There is no store here: initialisation succeeds with the products
// the program configures, and billing answers unpaid: every purchase fails as not paid (PaymentDeclined) and nothing
// is restored. Only a test's own call, PurchaseStandIn.PaymentsSucceed = true (reset by Engine.Reset), lets a
// purchase go through to ProcessPurchase. Store answers come in the next frame, as a store's callbacks would.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending,
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown,
    }

    public enum FakeStoreUIMode
    {
        StandardUser = 1,
    }

    /// <summary>The stand-in's own switch, for tests only.</summary>
    public static class PurchaseStandIn
    {
        static PurchaseStandIn()
        {
            Engine.Resetting += () => PaymentsSucceed = false;
        }

        /// <summary>False (the default): every purchase fails as not paid. True: purchases are paid.</summary>
        public static bool PaymentsSucceed { get; set; }
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public interface IPurchasingModule
    {
    }

    public interface IStoreConfiguration
    {
    }

    public interface IMicrosoftConfiguration : IStoreConfiguration
    {
        bool useMockBillingSystem { get; set; }
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IStoreListener
    {
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product i, PurchaseFailureReason p);

        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(Product product);

        void InitiatePurchase(string productId);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static StandardPurchasingModule s_Instance;

        private StandardPurchasingModule()
        {
        }

        public FakeStoreUIMode useFakeStoreUIMode { get; set; }

        /// <summary>The store this machine would use: Google Play on Android, the App Store on Apple players, none otherwise.</summary>
        internal string StoreName
        {
            get
            {
                switch (Application.platform)
                {
                    case RuntimePlatform.Android:
                        return GooglePlay.Name;
                    case RuntimePlatform.IPhonePlayer:
                    case RuntimePlatform.OSXPlayer:
                        return AppleAppStore.Name;
                    default:
                        return "fake";
                }
            }
        }

        public static StandardPurchasingModule Instance() => s_Instance ?? (s_Instance = new StandardPurchasingModule());
    }

    public class IDs
    {
        private readonly Dictionary<string, string> m_Ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (var store in stores)
            {
                m_Ids[store] = id;
            }
        }

        internal string For(string store) => m_Ids.TryGetValue(store, out var id) ? id : null;
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
        }

        public string id { get; }

        public string storeSpecificId { get; }
    }

    /// <summary>Store data about a product; there is no store here, so no price is known.</summary>
    public class ProductMetadata
    {
        public string localizedPriceString => "";
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
        }

        public ProductDefinition definition { get; }

        public ProductMetadata metadata { get; } = new ProductMetadata();

        /// <summary>
        /// This stub always gives true; in Unity IAP a product the store does not offer reports
        /// false.
        /// </summary>
        public bool availableToPurchase => true;
    }

    public class ProductCollection
    {
        private readonly List<Product> m_Products;

        internal ProductCollection(IEnumerable<Product> products)
        {
            m_Products = products.ToList();
        }

        public Product WithID(string id) => m_Products.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }

    public class ConfigurationBuilder
    {
        private readonly StandardPurchasingModule m_Module;
        private readonly List<ProductDefinition> m_Products = new List<ProductDefinition>();
        private readonly MicrosoftConfiguration m_Microsoft = new MicrosoftConfiguration();

        private ConfigurationBuilder(StandardPurchasingModule module)
        {
            m_Module = module;
        }

        /// <summary>
        /// Only the first module is used here, and one that is not a StandardPurchasingModule is
        /// replaced by the shared one; Unity IAP configures with every module passed.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) =>
            new ConfigurationBuilder(first as StandardPurchasingModule ?? StandardPurchasingModule.Instance());

        internal IEnumerable<ProductDefinition> Definitions => m_Products;

        public T Configure<T>() where T : IStoreConfiguration
        {
            if (m_Microsoft is T t)
            {
                return t;
            }
            throw new ArgumentException("No binding for configuration type " + typeof(T));
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type) => AddProduct(id, type, null);

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            var storeId = storeIDs?.For(m_Module.StoreName) ?? id;
            m_Products.RemoveAll(p => p.id == id);
            m_Products.Add(new ProductDefinition(id, storeId));
            return this;
        }

        private sealed class MicrosoftConfiguration : IMicrosoftConfiguration
        {
            public bool useMockBillingSystem { get; set; }
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Initialises with the configured products; the listener hears of it in the next frame.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // Initialisation succeeds here even with no products; Unity IAP instead reports
            // NoProductsAvailable to the listener's OnInitializeFailed.
            var controller = new StandInStore(listener, builder.Definitions.Select(d => new Product(d)));
            Engine.Later(() => listener.OnInitialized(controller, controller));
        }
    }

    internal sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private readonly IStoreListener m_Listener;
        private readonly ProductCollection m_Products;
        private readonly HashSet<Product> m_Pending = new HashSet<Product>();

        public StandInStore(IStoreListener listener, IEnumerable<Product> products)
        {
            m_Listener = listener;
            m_Products = new ProductCollection(products);
        }

        public ProductCollection products => m_Products;

        public void InitiatePurchase(string productId) => InitiatePurchase(m_Products.WithID(productId));

        public void InitiatePurchase(Product product)
        {
            Engine.Later(() =>
            {
                if (product == null || m_Products.WithID(product.definition.id) == null)
                {
                    m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                if (m_Pending.Contains(product))
                {
                    m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
                    return;
                }
                if (!PurchaseStandIn.PaymentsSucceed)
                {
                    m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                if (m_Listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending)
                {
                    m_Pending.Add(product);
                }
            });
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            if (this is T t)
            {
                return t;
            }
            throw new ArgumentException("No extension of type " + typeof(T));
        }

        /// <summary>Nothing was ever paid here, so nothing is restored; the restore itself succeeds.</summary>
        public void RestoreTransactions(Action<bool> callback) => Engine.Later(() => callback?.Invoke(true));
    }
}
