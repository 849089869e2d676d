// Stand-in for Unity IAP (UnityEngine.Purchasing; billing not available here): a store that initialises with plain prices and answers every purchase as unpaid (its payment dialog sends the app to the background meanwhile); only a test can make a purchase paid.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable
    }

    public class ProductDefinition
    {
        public string id;
        public string storeSpecificId;
        public ProductType type;
    }

    public class ProductMetadata
    {
        public string localizedPriceString;
    }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
        public bool availableToPurchase = true;
        public string receipt;

        public bool hasReceipt
        {
            get { return receipt != null; }
        }
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();

        public Product WithID(string pId)
        {
            return all.Find(pProduct => pProduct.definition.id == pId);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product pProduct);
    }

    public interface IExtensionProvider
    {
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason pError);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs pArgs);
        void OnPurchaseFailed(Product pProduct, PurchaseFailureReason pFailureReason);
        void OnInitialized(IStoreController pController, IExtensionProvider pExtensions);
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }

        // Tests only (the player never calls it): the store delivers a paid purchase of the product, with a receipt it issued, to ProcessPurchase.
        public static PurchaseProcessingResult TestPurchasePaid(string pProductId)
        {
            StandInStore store = StandInStore.current ?? throw new InvalidOperationException("The store is not initialised.");
            return store.Pay(pProductId);
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        /// <summary>
        /// The module argument is ignored.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule pModule)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string pId, ProductType pType)
        {
            definitions.Add(new ProductDefinition { id = pId, storeSpecificId = pId, type = pType });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener pListener, ConfigurationBuilder pBuilder)
        {
            // Initialisation always succeeds here, a frame later, so OnInitializeFailed is never
            // called; Unity IAP calls it when the store cannot be reached.
            StandInStore store = new StandInStore(pListener, pBuilder.definitions);
            NextFrame.Run(() =>
            {
                StandInStore.current = store;
                pListener.OnInitialized(store, store);
            });
        }
    }

    internal class StandInStore : IStoreController, IExtensionProvider
    {
        private static readonly string[] prices = { "$0.99", "$1.99", "$2.99", "$4.99", "$9.99", "$19.99", "$49.99", "$99.99" };
        private static readonly byte[] key = RandomNumberGenerator.GetBytes(32);
        private static int orders;

        internal static StandInStore current;

        private readonly IStoreListener listener;

        public ProductCollection products { get; } = new ProductCollection();

        public StandInStore(IStoreListener pListener, List<ProductDefinition> pDefinitions)
        {
            listener = pListener;
            foreach (ProductDefinition definition in pDefinitions)
            {
                // Prices follow product order, not a store: the third product gets $2.99, the
                // eighth and all later ones $99.99.
                string price = prices[Math.Min(products.all.Count, prices.Length - 1)];
                products.all.Add(new Product { definition = definition, metadata = new ProductMetadata { localizedPriceString = price } });
            }
        }

        public void InitiatePurchase(Product pProduct)
        {
            NextFrame.Run(() =>
            {
                NextFrame.InBackground(() => Console.WriteLine("Store: " + pProduct.definition.id + " for " + pProduct.metadata.localizedPriceString + " - payment declined"));
                listener.OnPurchaseFailed(pProduct, PurchaseFailureReason.PaymentDeclined);
            });
        }

        internal PurchaseProcessingResult Pay(string pProductId)
        {
            Product product = products.WithID(pProductId) ?? throw new ArgumentException("Unknown product " + pProductId);
            string payload = JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "orderId", "GPA.STANDIN-" + (++orders).ToString("D4") },
                { "productId", pProductId },
                { "purchaseTime", DateTime.UtcNow }
            });
            string receipt = JsonSerializer.Serialize(new Dictionary<string, string> { { "Store", "GooglePlay" }, { "Payload", payload }, { "Signature", Sign(payload) } });
            Console.WriteLine("Store: " + pProductId + " for " + product.metadata.localizedPriceString + " - paid");
            Product paid = new Product { definition = product.definition, metadata = product.metadata, receipt = receipt };
            // The listener's answer is only returned: a Pending result is not kept or delivered
            // again, as Unity IAP would do until it is confirmed.
            return listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = paid });
        }

        /// <summary>
        /// Signatures use an HMAC key drawn at random each run, so only Sign in the same run can
        /// check them.
        /// </summary>
        internal static string Sign(string pPayload)
        {
            return Convert.ToHexString(HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(pPayload)));
        }
    }
}
