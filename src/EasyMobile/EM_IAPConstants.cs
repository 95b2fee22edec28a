/*
 * Names thirteen in-app products as string constants: coin, Fortuna and Super Fortuna packs in
 * four sizes each, plus No Ads. Each value is the constant's suffix with underscores as spaces,
 * for example Product_Coins_Big holds "Coins Big".
 */
namespace EasyMobile
{
    public static class EM_IAPConstants
    {
        public const string Product_Super_Fortuna_Huge = "Super Fortuna Huge";
        public const string Product_Super_Fortuna_Normal = "Super Fortuna Normal";
        public const string Product_Coins_Big = "Coins Big";
        public const string Product_Fortuna_Small = "Fortuna Small";
        public const string Product_Fortuna_Huge = "Fortuna Huge";
        public const string Product_Coins_Small = "Coins Small";
        public const string Product_No_Ads = "No Ads";
        public const string Product_Super_Fortuna_Big = "Super Fortuna Big";
        public const string Product_Coins_Huge = "Coins Huge";
        public const string Product_Super_Fortuna_Small = "Super Fortuna Small";
        public const string Product_Fortuna_Normal = "Fortuna Normal";
        public const string Product_Fortuna_Big = "Fortuna Big";
        public const string Product_Coins_Normal = "Coins Normal";
    }
}
