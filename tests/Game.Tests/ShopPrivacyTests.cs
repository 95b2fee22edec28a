/*
 * Host tests run a whole command script in one process and split its output into the dumps of its
 * screen commands, then check shown texts, dialogs, the saved player and the PlayerPrefs file.
 * In-process tests call PurchaseManager with this class as the purchase listener, whose callbacks
 * write m_result, and AnalysisModel with chosen consent toggles.
 */
using System.IO;
using System.Linq;
using EasyMobile;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Jobs 11 (shop) and 12 (privacy) from the host; in process, PurchaseManager's store path and
    // the consent that doubles the Fortuna dust.
    public class ShopPrivacyTests : IPurchaseListener
    {
        /// <summary>
        /// Set by the listener callbacks to "paid" or to "failed " plus the message; it stays null
        /// if neither runs, and each test gets a fresh instance.
        /// </summary>
        private string m_result;

        // Each screen command's output; the other commands print nothing but their "ok".
        private static string[] Screens(string output)
        {
            // Splitting on "ok" lines leaves each dump as one chunk; the empty chunks between
            // consecutive oks are dropped, so index i is the output of the i-th screen command.
            return output.Split("ok\n").Where(chunk => chunk.Length > 0).ToArray();
        }

        [Fact]
        public void ShopSellsItemsForCoinsAndSendsMoneyOffersToTheStore()
        {
            string dir = HostRun.SeededDataDir(p => p.coins = 2000);
            // Buys three freezes, tries twenty-five, taps a money offer and its details, then
            // closes the shop; its five screen commands give five chunks.
            string[] screens = Screens(HostRun.Run(dir, @"wait 3
tap shopButton
wait 2
tap FreezeTab
wait 1
tap FreezeOffer3/buyButton
wait 1
tap BuyDialog/buyButton
wait 1
screen
tap positiveButton
wait 1
tap FreezeOffer25/buyButton
wait 1
tap BuyDialog/buyButton
wait 1
screen
tap positiveButton
wait 1
tap CoinsOffer1000/buyButton
wait 1
screen
tap positiveButton
wait 1
tap CoinsOffer1000/detailsButton
wait 1
screen
tap positiveButton
wait 1
tap closeButton
wait 2
screen"));
            Assert.Equal(5, screens.Length);

            // Item offers cost what ShopConstants says; money offers what the store catalog says.
            string[] items = { "Freeze", "Teleport", "Lightning" };
            float[][] prices =
            {
                new[] { ShopConstants.FREEZE_SMALL_PRICE, ShopConstants.FREEZE_NORMAL_PRICE, ShopConstants.FREEZE_BIG_PRICE, ShopConstants.FREEZE_HUGE_PRICE },
                new[] { ShopConstants.TELEPORT_SMALL_PRICE, ShopConstants.TELEPORT_NORMAL_PRICE, ShopConstants.TELEPORT_BIG_PRICE, ShopConstants.TELEPORT_HUGE_PRICE },
                new[] { ShopConstants.LIGHTNING_SMALL_PRICE, ShopConstants.LIGHTNING_NORMAL_PRICE, ShopConstants.LIGHTNING_BIG_PRICE, ShopConstants.LIGHTNING_HUGE_PRICE },
            };
            int[] amounts = { ShopConstants.ITEM_SMALL_AMOUNT, ShopConstants.ITEM_NORMAL_AMOUNT, ShopConstants.ITEM_BIG_AMOUNT, ShopConstants.ITEM_HUGE_AMOUNT };
            for (int i = 0; i < items.Length; i++)
            {
                for (int j = 0; j < amounts.Length; j++)
                {
                    // Every item and size must show its coin price; offers are named by item and
                    // amount, such as FreezeOffer3.
                    Assert.Contains($"{items[i]}Offer{amounts[j]}/priceCoinsGameObject/PriceCoinsText: {prices[i][j]}\n", screens[0]);
                }
            }
            Assert.Contains("CoinsOffer1000/priceRealMoneyGameObject/PriceRealMoneyText: 1.29 EUR", screens[0]);

            // Bought: three freezes for 750 coins, shown in the shop's funds.
            Assert.Contains("YesNoDialog/description: Thank you for your purchase!", screens[0]);
            Assert.Contains("Shop/freezesDisplayText: 03", screens[0]);
            // 2000 − 750 = 1250.
            Assert.Contains("Shop/coinsDisplayText: 1250", screens[0]);
            // 25 freezes cost more than the player has.
            Assert.Contains("YesNoDialog/description: You don't have enough coins.", screens[1]);
            // The store answers unpaid.
            Assert.Contains("YesNoDialog/description: The purchase could not be completed.", screens[2]);
            Assert.Contains("YesNoDialog/description: Coins buy items", screens[3]);
            // Closed: back on the menu, its controls on again.
            Assert.DoesNotContain("Scene/Shop/", screens[4]);
            Assert.Contains("PlayerPanel/shopButton  [tap]", screens[4]);

            PlayerData saved = HostRun.SavedPlayer(dir);
            // Only the three-freeze purchase is kept; the refused and unpaid buys change neither
            // coins nor items.
            Assert.Equal(2000 - (int)ShopConstants.FREEZE_SMALL_PRICE, saved.coins);
            Assert.Equal(ShopConstants.ITEM_SMALL_AMOUNT, saved.freezeItems);
        }

        [Fact]
        public void PrivacyDialogSavesTheChoicesAndTheBadgeShowsWhileConsentIsNotFull()
        {
            string dir = HostRun.SeededDataDir(null);
            // Accepts all, then accepts with marketing off, then dismisses with marketing on and
            // reopens the dialog; four screen commands give four chunks.
            string[] screens = Screens(HostRun.Run(dir, @"wait 3
tap privacyButton
wait 1
screen
consent accept
wait 1
screen
tap positiveButton
wait 1
tap privacyButton
consent accept marketing.toggle=0
wait 1
screen
tap positiveButton
wait 1
tap privacyButton
consent dismiss marketing.toggle=1
wait 1
tap privacyButton
wait 1
screen"));
            Assert.Equal(4, screens.Length);

            // The stored choices of a player who gave full consent: all toggles on, no badge.
            Assert.Contains("consent toggle marketing.toggle: Marketing = 1", screens[0]);
            Assert.DoesNotContain("PrivacyNotificationText", screens[0]);
            Assert.Contains("With your full consent you get double Fortuna dust.", screens[1]);
            Assert.DoesNotContain("PrivacyNotificationText", screens[1]);

            Assert.Contains("Double Fortuna dust needs your full consent.", screens[2]);
            Assert.Contains("PrivacyNotification/PrivacyNotificationText", screens[2]);

            // The dismissed change was not kept: the dialog shows the stored choice again.
            Assert.Contains("consent toggle marketing.toggle: Marketing = 0", screens[3]);
            Assert.Contains("consent toggle analytics.toggle: Analytics = 1", screens[3]);
            // Only accepted choices reach the file: marketing stays 0 even though the dismissed
            // dialog set it to 1.
            string prefs = File.ReadAllText(Path.Combine(dir, "PlayerPrefs.json"));
            Assert.Contains("\"advertising.toggle\":1", prefs);
            Assert.Contains("\"marketing.toggle\":0", prefs);
        }

        void IPurchaseListener.OnPurchaseSuccessful()
        {
            m_result = "paid";
        }

        void IPurchaseListener.OnPurchaseFailed(PurchaseMessage msg)
        {
            m_result = "failed " + msg;
        }

        [Fact]
        public void UnpaidStorePurchaseFailsAndGrantsNothing()
        {
            HostRun.InProcessPlayer();
            // The purchase fails before the call returns, so m_result is already set when it is
            // asserted.
            PurchaseManager.Instance.PurchaseItem(EM_IAPConstants.Product_Coins_Huge, this);
            Assert.Equal("failed " + PurchaseMessage.NONE, m_result);
            // A failed purchase grants nothing, so the coins stay at 0.
            Assert.Equal(0, DataManager.Instance.PlayerData.coins);
        }

        [Theory]
        [InlineData(EM_IAPConstants.Product_Coins_Normal, ShopConstants.COINS_NORMAL_AMOUNT, 0, 0, false)]
        [InlineData(EM_IAPConstants.Product_Fortuna_Big, 0, ShopConstants.VOUCHER_BIG_AMOUNT, 0, false)]
        [InlineData(EM_IAPConstants.Product_Super_Fortuna_Small, 0, 0, ShopConstants.VOUCHER_SMALL_AMOUNT, false)]
        [InlineData(EM_IAPConstants.Product_No_Ads, 0, 0, 0, true)]
        public void PaidStorePurchaseGrantsItsProduct(string product, int coins, int fortuna, int superFortuna, bool noAds)
        {
            HostRun.InProcessPlayer();
            // The finally resets the static flag, so an exception in the purchase cannot leave
            // later tests paying.
            InAppPurchasing.StandInPays = true;
            try
            {
                PurchaseManager.Instance.PurchaseItem(product, this);
            }
            finally
            {
                InAppPurchasing.StandInPays = false;
            }
            Assert.Equal("paid", m_result);
            PlayerData d = DataManager.Instance.PlayerData;
            // Comparing the tuple checks all four grants at once, so a product that grants
            // anything beyond its own amount fails.
            Assert.Equal((coins, fortuna, superFortuna, noAds), (d.coins, d.fortunaCoins, d.superFortunaCoins, d.noAds));
        }

        [Theory]
        [InlineData(1, 1, 1, 120)]   // rating 4: 20 dust, doubled with full consent, times 2 stars + 1
        [InlineData(1, 1, 0, 60)]    // one toggle off is no full consent
        public void FullConsentDoublesTheFortunaDust(int advertising, int analytics, int marketing, int dust)
        {
            HostRun.InProcessPlayer();
            DataManager.Instance.PlayerData.skillRating = 4;
            PlayerPrefs.SetInt("advertising.toggle", advertising);
            PlayerPrefs.SetInt("analytics.toggle", analytics);
            PlayerPrefs.SetInt("marketing.toggle", marketing);

            // Read before the model is built, so the gain counts CollectReward alone.
            int xp = DataManager.Instance.PlayerData.xp;
            AnalysisModel model = new AnalysisModel();
            model.SetPuzzleResult(2);
            model.CollectReward(false);
            // The model's reported total and the saved xp gain must both equal the case's dust.
            Assert.Equal(dust, model.AnalysisResult.totalCollectedXP);
            Assert.Equal(xp + dust, DataManager.Instance.PlayerData.xp);
        }
    }
}
