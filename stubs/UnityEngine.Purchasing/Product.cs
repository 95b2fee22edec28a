// Stand-in for UnityEngine.Purchasing's Product and ProductMetadata: a store product with its
// localized price and currency.
namespace UnityEngine.Purchasing
{
    public class Product
    {
        internal Product(string storeSpecificId, ProductMetadata metadata)
        {
            this.storeSpecificId = storeSpecificId;
            this.metadata = metadata;
        }

        /// <summary>
        /// Unity IAP keeps this id in the product's definition, not on Product itself.
        /// </summary>
        internal string storeSpecificId { get; private set; }

        public ProductMetadata metadata { get; private set; }
    }

    public class ProductMetadata
    {
        internal ProductMetadata(decimal localizedPrice, string isoCurrencyCode)
        {
            this.localizedPrice = localizedPrice;
            this.isoCurrencyCode = isoCurrencyCode;
        }

        public decimal localizedPrice { get; private set; }

        public string isoCurrencyCode { get; private set; }
    }
}
