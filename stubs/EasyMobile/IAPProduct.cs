// Stand-in for EasyMobile's IAPProduct: a catalog product by name with its store-specific id.
namespace EasyMobile
{
    /// <summary>
    /// Holds only the name, type and store-specific ids, fewer members than EasyMobile's
    /// IAPProduct.
    /// </summary>
    public class IAPProduct
    {
        public class StoreSpecificId
        {
            internal StoreSpecificId(IAPStore store, string id)
            {
                this.store = store;
                this.id = id;
            }

            public IAPStore store;
            public string id;
        }

        internal IAPProduct(string name, IAPProductType type, StoreSpecificId[] storeSpecificIds)
        {
            Name = name;
            Type = type;
            StoreSpecificIds = storeSpecificIds;
        }

        public string Name { get; private set; }
        public IAPProductType Type { get; private set; }
        public StoreSpecificId[] StoreSpecificIds { get; private set; }
    }
}
