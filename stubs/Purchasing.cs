// Stand-in for the billing service (UnityEngine.Purchasing) and its codeless IAP button. The store
// answers unpaid: no product has a receipt and every purchase fails. Only a test's own call to
// UnityPurchasing.SetOwnedForTest makes a product owned.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, UserCancelled, PaymentDeclined, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public class Product
    {
        public readonly string id;
        public Product(string id) { this.id = id; }
        public bool hasReceipt => UnityPurchasing.owned.Contains(id);
        public bool availableToPurchase => !hasReceipt;
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();
        public Product WithID(string id) => all.FirstOrDefault(product => product.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product item, PurchaseFailureReason r);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : class;
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly ProductCollection products = new ProductCollection();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();
        /// <summary>
        /// The product type is dropped in this stub, whereas the real builder keeps it in the
        /// product's definition.
        /// </summary>
        public void AddProduct(string id, ProductType type) => products.all.Add(new Product(id));
    }

    public static class UnityPurchasing
    {
        internal static readonly HashSet<string> owned = new HashSet<string>();

        /// <summary>For tests only: the store holds a receipt for the product, or no longer does.</summary>
        public static void SetOwnedForTest(string productId, bool isOwned)
        {
            if (isOwned) owned.Add(productId);
            else owned.Remove(productId);
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store { products = builder.products };
            // OnInitialized runs at once, inside this call, whereas the real service connects to
            // the store and calls back later.
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            public ProductCollection products { get; set; }
            public T GetExtension<T>() where T : class => this as T;

            /// <summary>Nothing is restored but what the store holds already.</summary>
            public void RestoreTransactions(Action<bool> callback) => callback(true);
        }
    }
}

namespace UnityEngine.Purchasing
{
    /// <summary>The codeless purchase button: the scene wires its two events.</summary>
    public class IAPButton : MonoBehaviour
    {
        public string productId;
        public event Action<Product> onPurchaseComplete;
        public event Action<Product, PurchaseFailureReason> onPurchaseFailed;

        public void Purchase()
        {
            Product product = new Product(productId);
            // The result comes at once from the stub's owned set, with no store dialog, whereas
            // the real button asks the store and fires its events when the store answers.
            if (product.hasReceipt) onPurchaseComplete?.Invoke(product);
            else onPurchaseFailed?.Invoke(product, PurchaseFailureReason.PaymentDeclined);
        }
    }
}
