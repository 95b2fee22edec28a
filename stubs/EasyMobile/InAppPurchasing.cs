// Stand-in for EasyMobile's InAppPurchasing: the products, their store ids, prices and currency
// come from the catalog file Resources/IAPCatalog.json. The store answers every purchase unpaid
// (PurchaseFailed); only a test may set StandInPays to make it pay (PurchaseCompleted). Both
// answers are raised before Purchase returns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

using UnityEngine.Purchasing;

namespace EasyMobile
{
    public static class InAppPurchasing
    {
        private class StandInStoreController : IStoreController
        {
            private readonly ProductCollection m_products = new ProductCollection();

            public ProductCollection products
            {
                get { return m_products; }
            }
        }

        public const string CATALOG_PATH = "Resources/IAPCatalog.json";

        public static event Action<IAPProduct> PurchaseCompleted;
        public static event Action<IAPProduct, string> PurchaseFailed;

        /// <summary>
        /// Test hook, false by default: when true the store is paid and completes purchases. Only a
        /// test's own code may set it.
        /// </summary>
        public static bool StandInPays;

        private static Dictionary<string, IAPProduct> s_productsByName;
        private static StandInStoreController s_storeController;

        public static IStoreController StoreController
        {
            get { return s_storeController; }
        }

        /// <summary>
        /// Reads the catalog: {"products": [{"name", "type", "storeId", "price", "currency"}, ...]}.
        /// </summary>
        public static void InitializePurchasing()
        {
            if (IsInitialized())
            {
                return;
            }

            var productsByName = new Dictionary<string, IAPProduct>();
            var storeController = new StandInStoreController();
            using (JsonDocument catalog = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, CATALOG_PATH))))
            {
                foreach (JsonElement entry in catalog.RootElement.GetProperty("products").EnumerateArray())
                {
                    string storeId = entry.GetProperty("storeId").GetString();
                    var product = new IAPProduct(
                        entry.GetProperty("name").GetString(),
                        (IAPProductType)Enum.Parse(typeof(IAPProductType), entry.GetProperty("type").GetString()),
                        new IAPProduct.StoreSpecificId[] { new IAPProduct.StoreSpecificId(IAPStore.GooglePlay, storeId) });
                    productsByName[product.Name] = product;
                    storeController.products.Add(new Product(storeId, new ProductMetadata(entry.GetProperty("price").GetDecimal(), entry.GetProperty("currency").GetString())));
                }
            }

            s_productsByName = productsByName;
            s_storeController = storeController;
        }

        public static bool IsInitialized()
        {
            return s_storeController != null;
        }

        /// <summary>
        /// An unknown name gives null.
        /// </summary>
        public static IAPProduct GetIAPProductByName(string productName)
        {
            IAPProduct product = null;
            if (s_productsByName != null)
            {
                s_productsByName.TryGetValue(productName, out product);
            }
            return product;
        }

        public static void Purchase(string productName)
        {
            IAPProduct product = GetIAPProductByName(productName);
            string reason = null;
            if (!IsInitialized())
            {
                reason = "The store is not initialized.";
            }
            else if (product == null)
            {
                reason = "Unknown product " + productName + ".";
            }
            else if (!StandInPays)
            {
                reason = "The purchase was not paid.";
            }

            if (reason != null)
            {
                if (PurchaseFailed != null)
                {
                    PurchaseFailed(product, reason);
                }
                return;
            }

            if (PurchaseCompleted != null)
            {
                PurchaseCompleted(product);
            }
        }
    }
}
