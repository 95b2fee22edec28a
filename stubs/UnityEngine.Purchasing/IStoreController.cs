// Stand-in for UnityEngine.Purchasing's IStoreController: the store's product collection, as
// EasyMobile's InAppPurchasing.StoreController hands it out.
namespace UnityEngine.Purchasing
{
    public interface IStoreController
    {
        ProductCollection products { get; }
    }
}
