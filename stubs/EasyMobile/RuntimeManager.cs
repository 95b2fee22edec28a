// Stand-in for EasyMobile's RuntimeManager: Init starts the modules the game uses (here the
// in-app store, whose catalog is read from Resources/IAPCatalog.json).
namespace EasyMobile
{
    public static class RuntimeManager
    {
        private static bool s_initialized;

        public static void Init()
        {
            if (s_initialized)
            {
                return;
            }

            s_initialized = true;
            InAppPurchasing.InitializePurchasing();
        }

        public static bool IsInitialized()
        {
            return s_initialized;
        }
    }
}
