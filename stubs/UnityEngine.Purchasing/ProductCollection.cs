// Stand-in for UnityEngine.Purchasing's ProductCollection: the store's products, found by their
// store-specific id.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class ProductCollection
    {
        private readonly Dictionary<string, Product> m_productsByStoreId = new Dictionary<string, Product>();

        internal void Add(Product product)
        {
            m_productsByStoreId[product.storeSpecificId] = product;
        }

        /// <summary>
        /// An unknown id gives null, as in Unity IAP.
        /// </summary>
        public Product WithStoreSpecificID(string id)
        {
            Product product;
            m_productsByStoreId.TryGetValue(id, out product);
            return product;
        }
    }
}
