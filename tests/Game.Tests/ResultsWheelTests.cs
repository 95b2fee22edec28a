/*
 * Host tests drive a seeded save through scripted taps, waits and screen dumps, then compare the
 * shown texts with the player data saved to disk. In-process tests call AnalysisModel and
 * WheelOfFortuneModel directly against DataManager's player. Seed starts every host run with the
 * tutorial rewards received, the first difficulty slot set and 2000 coins, and each test's edit
 * runs last so it can override these. Poll repeats short waits until a screen dump satisfies a
 * predicate, and Board reduces a dump to its token list. SpinAndCheck ties a spin's toast to the
 * change in saved funds through the Items table, whose order matches Funds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Jobs 9 (results) and 10 (wheel of fortune) from the host; in process, AnalysisModel's dust,
    // replay and level-up rules and WheelOfFortuneModel's pools and rewards.
    public class ResultsWheelTests
    {
        private static string Seed(Action<PlayerData> edit)
        {
            // The edit runs after the defaults, so a test's own values win over them.
            return HostRun.SeededDataDir(p => { p.tutorialRewardsReceived = true; p.difficultyStates[0] = true; p.coins = 2000; edit(p); });
        }

        // Worker threads (level builder, solver) race the frames of a --fast host, so wait on the screen.
        private static string Poll(HostSession s, Func<string, bool> done)
        {
            // Starts empty, so the first loop check calls done on an empty string; a predicate
            // that already holds for it returns at once without any wait.
            string screen = "";
            // At most 40 waits of 0.5, about 20 seconds; when the limit is reached, the last
            // screen is returned as it is and the caller's assertion fails on it.
            for (int i = 0; i < 40 && !done(screen); i++)
            {
                screen = s.Do("wait 0.5", "screen");
            }
            return screen;
        }

        private static string Board(string screen)
        {
            // Keeps only the pieces shaped like "#4 UNSOLVED", joined by spaces, so two dumps
            // compare equal when their tokens and token states match, whatever else is on screen.
            return string.Join(" ", Regex.Matches(screen, @"#\d+ \w+").Select(m => m.Value));
        }

        /// <summary>
        /// Entries line up with Funds: index 0 is the coins slot, which SpinAndCheck handles
        /// through the Coins suffix, so only indices 1 to 3 are ever looked up here.
        /// </summary>
        private static readonly string[] Items = { "", "1 Freeze", "1 Teleport", "1 Lightning" };

        /// <summary>
        /// The order coins, freeze, teleport, lightning must match Items and the expected arrays in
        /// WheelRewardIsSaved.
        /// </summary>
        private static int[] Funds(PlayerData p) { return new[] { p.coins, p.freezeItems, p.teleportItems, p.lightningItems }; }

        // Runs a spin and checks that the toasted reward is the one saved.
        private static void SpinAndCheck(HostSession s, string dir, params string[] taps)
        {
            // Read before the taps, so the expected values start from the last save and not from
            // the seed.
            int[] expected = Funds(HostRun.SavedPlayer(dir));
            s.Do(taps);
            // Waits until the toast is on screen, then takes the text after the label; Trim drops
            // the trailing whitespace and line end.
            string toast = Regex.Match(Poll(s, screen => screen.Contains("RewardToast/Description")), @"RewardToast/Description: (.*)").Groups[1].Value.Trim();
            if (toast.EndsWith("Coins"))
            {
                // A toast such as "200 Coins" adds its leading number, 200, to the coins slot.
                expected[0] += int.Parse(toast.Split(' ')[0]);
            }
            else
            {
                // An item toast adds one to its slot; a toast missing from Items gives index -1,
                // and the resulting IndexOutOfRangeException fails the test.
                expected[Array.IndexOf(Items, toast)]++;
            }
            // The whole array is compared, so exactly one fund may change, and only by the toasted
            // amount.
            Assert.Equal(expected, Funds(HostRun.SavedPlayer(dir)));
            s.Do("wait 6");
        }

        [Fact]
        public void FirstResultRunsFortunaTutorialThenDoublesForCoinsAndPaysTheLevelUpVoucher()
        {
            // The wheel tutorial is marked done so the later wheel visit spins at once; the
            // Fortuna tutorial is left open, so the first result shows it.
            string dir = Seed(p => { p.wheelTutorialCompleted = true; });
            using (var s = new HostSession(dir))
            {
                s.Do("wait 3", "tap NovicePortal/Button");
                Assert.Contains("FortunaDustExplanation/TopText", HostRun.WinByHints(s));
                Assert.Contains("FortunaProgressExplanation/TopText", s.Do("tap UnderstandButton", "wait 1", "screen"));
                string screen = s.Do("tap UnderstandButton", "wait 4", "screen");
                // Read once both explanations are closed, so the tutorial flag and the first dust
                // are both saved.
                PlayerData once = HostRun.SavedPlayer(dir);
                Assert.True(once.fortunaTutorialCompleted);
                // Three stars dropped: the label shows all the dust of this board.
                Assert.Contains("Analysis/xpCount: Fortuna dust: " + (once.xp - 1650), screen);
                Assert.Contains("doubleButton  [tap]", screen);

                // Two debug toasts still play when the level-up voucher comes; it waits its turn.
                screen = s.Do("tap doubleButton", "wait 1", "tap BuyButtonCoins", "key Alpha1", "key Alpha4", "wait 4", "screen");
                Assert.Contains("RewardToast/Description: 1 Freeze", screen);
                // One more second brings the voucher's turn in the toast queue.
                screen = s.Do("wait 1", "screen");
                PlayerData twice = HostRun.SavedPlayer(dir);
                // Doubling pays the same dust again: if the board paid d, the gain over 1650
                // becomes 2d.
                Assert.Equal(2 * (once.xp - 1650), twice.xp - 1650);
                // The seeded 2000 coins less the 150 paid through BuyButtonCoins.
                Assert.Equal(1850, twice.coins);
                // 1650 dust is star level 11; level 12 pays a Super Fortuna voucher.
                Assert.Equal(1, twice.superFortunaCoins);
                Assert.Contains("RewardToast/Description: 1 Super Fortuna voucher", screen);
                Assert.Contains("controllButtonsWrapper/nextButton  [tap]", screen);

                // No purchase completes here, so noAds stays false and the Remove Ads button stays
                // tappable.
                Assert.Contains("Analysis/RemoveAdsButton  [tap]", s.Do("wait 5", "tap RemoveAdsButton", "wait 1", "screen"));
                Assert.False(HostRun.SavedPlayer(dir).noAds);

                // The voucher paid at level 12 buys the super spin, and the check confirms that
                // its toasted reward was saved.
                SpinAndCheck(s, dir, "tap WheelOfFortuneButton", "wait 2", "tap superSpinButton");
                Assert.Equal(0, HostRun.SavedPlayer(dir).superFortunaCoins);
                Assert.Contains("menuButton  [tap]", s.Do("tap WheelOfFortune", "wait 2", "screen"));
                Assert.Contains("NovicePortal/ProgressText: 3/125", s.Do("tap menuButton", "wait 3", "screen"));
            }
        }

        [Fact]
        public void ReplayPaysOnlyTheImprovementAndNextBuildsANewBoard()
        {
            string dir = Seed(p => { p.fortunaTutorialCompleted = true; });
            // Declared outside the using so that its Errors can still be read after it is
            // disposed.
            var s = new HostSession(dir);
            using (s)
            {
                s.Do("wait 3", "tap NovicePortal/Button");
                // The first board is kept as text so the replay and the next board can be compared
                // with it.
                string board = Board(Poll(s, screen => screen.Contains("hintButton  [tap]")));
                // Two wasted turns cost the first run a star.
                string token = Regex.Match(board, @"#(\d+) (UN)?SOLVED").Groups[1].Value;
                s.Do("tap Token " + token, "wait 1", "tap Token " + token, "wait 1");
                Assert.Contains("RemoveAdsButton", HostRun.WinByHints(s));
                s.Do("wait 4", "tap collectButton", "wait 4");
                PlayerData first = HostRun.SavedPlayer(dir);
                Assert.True(first.starsNovice < 3);

                s.Do("tap againButton");
                // againButton must rebuild the very same board, which Poll waits to see.
                Assert.Equal(board, Board(Poll(s, screen => Board(screen) == board)));
                HostRun.WinByHints(s);
                s.Do("wait 4");
                PlayerData replay = HostRun.SavedPlayer(dir);
                Assert.Equal(3, replay.starsNovice - first.starsNovice);
                // Dust is the stars gained over the first run × rating × 10; for example, a first
                // run of 2 stars at rating 4 pays 1 × 4 × 10 = 40.
                Assert.Equal((3 - first.starsNovice) * replay.skillRating * 10, replay.xp - first.xp);

                s.Do("tap collectButton", "wait 4", "tap nextButton");
                // Poll waits until the board is tappable and differs from the old one, since the
                // old board can still be on screen for a while.
                Assert.NotEqual(board, Board(Poll(s, screen => screen.Contains("hintButton  [tap]") && Board(screen) != board)));
                HostRun.WinByHints(s);
                Assert.Equal(3, HostRun.SavedPlayer(dir).puzzleCompletedNovice);
            }
            // The first result after the Fortuna tutorial shows an interstitial (no No Ads bought).
            Assert.Contains("Showing interstitial ad", s.Errors.ToString());
        }

        [Fact]
        public void WheelTutorialThenSpinsWithVoucherAndAdAndShowsDropChancesAndShop()
        {
            string dir = Seed(p => { p.fortunaCoins = 1; });
            using (var s = new HostSession(dir))
            {
                Assert.Contains("WheelModeExplanation/TopText", s.Do("wait 3", "tap wheelOfFortuneButton", "wait 2", "screen"));
                Assert.Contains("WheelExtraExplanation/TopText", s.Do("tap UnderstandButton", "wait 1", "screen"));
                Assert.Contains("LeftDropChanceText: 100 Coins: 60.00% | 0.00%", s.Do("tap UnderstandButton", "wait 1", "screen"));
                s.Do("tap UnderstandButton", "wait 1");
                Assert.True(HostRun.SavedPlayer(dir).wheelTutorialCompleted);

                SpinAndCheck(s, dir, "tap spinButton");
                Assert.Equal(0, HostRun.SavedPlayer(dir).fortunaCoins);

                Assert.Contains("TitleText: Get a Super Fortuna spin", s.Do("tap superSpinButton", "wait 1", "screen"));
                SpinAndCheck(s, dir, "tap WatchAdButton");
                Assert.Equal(0, HostRun.SavedPlayer(dir).superFortunaCoins);

                Assert.Contains("description: Super Fortuna drop chances: / 100 Coins: 0.00% / 200 Coins: 60.00%",
                    s.Do("tap SuperForuntaBox", "wait 1", "screen"));
                Assert.Contains("Shop/closeButton  [tap]", s.Do("tap positiveButton", "wait 1", "tap spinButton", "wait 1", "tap VisitShopButton", "wait 3", "screen"));
                Assert.Contains("WheelOfFortune/spinButton  [tap]", s.Do("tap closeButton", "wait 3", "screen"));
                Assert.DoesNotContain("Scene/WheelOfFortune", s.Do("tap WheelOfFortune", "wait 2", "screen"));
            }
        }

        //##########################################################################################
        //# IN PROCESS
        //##########################################################################################

        private static void EnsurePlayerData(bool fullConsent)
        {
            // Fixes the rating that the dust numbers in the cases below assume.
            HostRun.InProcessPlayer().skillRating = 4;
            foreach (string toggle in new[] { "advertising.toggle", "analytics.toggle", "marketing.toggle" })
            {
                // All three toggles set to 1 is full consent; all set to 0 is none.
                PlayerPrefs.SetInt(toggle, fullConsent ? 1 : 0);
            }
        }

        [Theory]
        [InlineData(2, 3, true, 40)]    // rating 4: 20 dust, doubled with consent, times 1 star gained
        [InlineData(2, 3, false, 10)]   // without consent the improvement pays half
        [InlineData(3, 2, true, 0)]     // no improvement over the best: nothing
        public void ReplayPaysOnlyTheStarsGainedOverTheBest(int best, int replay, bool consent, int dust)
        {
            EnsurePlayerData(consent);
            AnalysisModel model = new AnalysisModel();
            // The first result sets the best; once replay mode is on, the second result is
            // measured against it.
            model.SetPuzzleResult(best);
            model.SetReplayedMode(true);
            model.SetPuzzleResult(replay);
            int xp = DataManager.Instance.PlayerData.xp;
            model.CollectReward(false);
            // The xp difference covers CollectReward alone, because xp is read just before it.
            Assert.Equal(dust, DataManager.Instance.PlayerData.xp - xp);
            Assert.Equal(dust > 0, model.AnalysisResult.improvedResult);
        }

        [Fact]
        public void DustCrossingTwoLevelsPaysEachLevelsVoucher()
        {
            EnsurePlayerData(true);
            DataManager.Instance.PlayerData.xp = 80;   // level 2; 3 stars add 160: levels 3 and 4
            AnalysisModel model = new AnalysisModel();
            model.SetPuzzleResult(3);
            model.CollectReward(false);
            // Rewards are listed in level order: level 3 pays the super voucher, as every third
            // level does, and level 4 pays the plain one.
            Assert.Equal(new[] { RewardType.SUPER_FORTUNA, RewardType.FORTUNA }, model.AnalysisResult.rewards.ToArray());
            Assert.Equal(1, DataManager.Instance.PlayerData.fortunaCoins);
            Assert.Equal(1, DataManager.Instance.PlayerData.superFortunaCoins);
        }

        [Theory]
        [InlineData("m_rewardPool", new[] { 600, 200, 80, 40, 50, 30 })]
        [InlineData("m_rewardPoolSuper", new[] { 0, 600, 200, 67, 67, 66 })]
        public void WheelPoolsHoldOneEntryPerTenthOfAPercentOfTheShownDropChances(string pool, int[] counts)
        {
            // Reads the private list by reflection from a freshly built model, so the pools must
            // already be filled once construction ends.
            var entries = (List<RewardType>)typeof(WheelOfFortuneModel).GetField(pool, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(new WheelOfFortuneModel());
            RewardType[] order = { RewardType.COINS_100, RewardType.COINS_200, RewardType.COINS_500, RewardType.FREEZE, RewardType.TELEPORT, RewardType.LIGHTNING };
            // Both pools total 1000 entries (600+200+80+40+50+30 and 0+600+200+67+67+66), so 600
            // entries are the 60.00% shown for 100 Coins; counting per type ignores the list's
            // order.
            Assert.Equal(counts, order.Select(type => entries.Count(entry => entry == type)).ToArray());
        }

        [Theory]
        [InlineData(RewardType.COINS_100, 100, 0, 0, 0)]
        [InlineData(RewardType.COINS_200, 200, 0, 0, 0)]
        [InlineData(RewardType.COINS_500, 500, 0, 0, 0)]
        [InlineData(RewardType.FREEZE, 0, 1, 0, 0)]
        [InlineData(RewardType.TELEPORT, 0, 0, 1, 0)]
        [InlineData(RewardType.LIGHTNING, 0, 0, 0, 1)]
        public void WheelRewardIsSaved(RewardType reward, int coins, int freeze, int teleport, int lightning)
        {
            EnsurePlayerData(true);
            new WheelOfFortuneModel().SaveReward(reward);
            // The funds must equal the reward alone, so each case starts from zero coins and
            // items.
            Assert.Equal(new[] { coins, freeze, teleport, lightning }, Funds(DataManager.Instance.PlayerData));
        }
    }
}
