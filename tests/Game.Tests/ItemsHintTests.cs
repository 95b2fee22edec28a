/*
 * Drives a host process through a Board helper that seeds a saved game, opens a Novice board and
 * reads the printed screen before every touch, because each generated board is random. Tokens()
 * turns that screen into index-to-state maps, and TurnAround predicts what a turn should leave, so
 * a test can compare the board before and after item uses, hints and rewinds. Ready polls game
 * time because generation and the solver run on their own threads. The last theory runs in process
 * instead, with this class as the IPurchaseListener that records PurchaseManager's answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Jobs 6-8 (items, hint, unsolvable board) on a generated Novice board, the rewind of each item,
    /// and PurchaseManager's coin checks and grants.
    /// </summary>
    public class ItemsHintTests : IPurchaseListener
    {
        /// <summary>
        /// The answer PurchaseManager last gave; null until it calls back, and fresh for each case
        /// because xUnit builds a new instance per test.
        /// </summary>
        private PurchaseMessage? m_answer;

        void IPurchaseListener.OnPurchaseSuccessful() { m_answer = PurchaseMessage.SUCCESS; }

        void IPurchaseListener.OnPurchaseFailed(PurchaseMessage msg) { m_answer = msg; }

        /// <summary>A host on a started Novice board, one command at a time: each board is random.</summary>
        private sealed class Board : IDisposable
        {
            private readonly HostSession m_host;
            public readonly string DataDir;

            public Board(Action<PlayerData> edit)
            {
                // The edit runs after the defaults, so a case can lower the 2000 coins, as the
                // 79-coin hint row does.
                DataDir = HostRun.SeededDataDir(p => { p.coins = 2000; p.difficultyStates[0] = true; edit(p); });
                m_host = new HostSession(DataDir);
                Do("wait 3", "tap NovicePortal/Button");
                Ready();
            }

            public string Do(params string[] commands) { return m_host.Do(commands); }

            public string Screen() { return Do("screen"); }

            /// <summary>Index to "STATE[ pointer][ frozen][ selected]" of each token.</summary>
            public Dictionary<int, string> Tokens()
            {
                // Each "#N rest" line gives N mapped to the trimmed rest, e.g. "#12 SOLVED frozen"
                // gives 12 to "SOLVED frozen"; a repeated index makes ToDictionary throw.
                return Regex.Matches(Screen(), @"#(\d+) (.+)").ToDictionary(m => int.Parse(m.Groups[1].Value), m => m.Groups[2].Value.Trim());
            }

            /// <summary>
            /// Use("teleport", 4, 9) sends "tap teleportButton", "tap Token 4", "tap Token 9" in
            /// that order.
            /// </summary>
            public void Use(string item, params int[] tokens) { Do(new[] { "tap " + item + "Button" }.Concat(tokens.Select(t => "tap Token " + t)).ToArray()); }

            /// <summary>
            /// Runs game time until the puzzle's controls are back, or the unsolvable-board dialog
            /// shows (when allowed); level generation and the solver run on threads of their own.
            /// </summary>
            public string Ready(bool orDialog = false)
            {
                // Up to 120 polls of 0.5 s, 60 s of game time in all, before giving up.
                for (int i = 0; i < 120; i++)
                {
                    string screen = Do("wait 0.5", "screen");
                    if (screen.Contains("resetButton  [tap]") || (orDialog && screen.Contains("positiveButton  [tap]")))
                    {
                        return screen;
                    }
                }
                throw new TimeoutException("the puzzle stays locked");
            }

            /// <summary>Waits out an item turn and ignores an unsolvable-board dialog.</summary>
            public void Settle()
            {
                // Ready(true) returns on either the controls or the dialog; the dialog is
                // dismissed with negativeButton, otherwise "wait 0" changes nothing, and the
                // second Ready waits for the controls.
                Do(Ready(true).Contains("can't be solved") ? "tap negativeButton" : "wait 0");
                Ready();
            }

            public void Dispose()
            {
                // Disposing first makes the host quit and all of its standard error get read, so
                // the exception check sees the whole log.
                m_host.Dispose();
                Assert.DoesNotContain("Exception", m_host.Errors.ToString());
            }
        }

        /// <summary>
        /// Suffixes such as " frozen" or " pointer" still count, because only the prefix is tested.
        /// </summary>
        private static bool Flippable(string token) { return token.StartsWith("SOLVED") || token.StartsWith("UNSOLVED"); }

        /// <summary>The board after a turn on n while x is frozen: n and its flippable neighbours but x flip.</summary>
        private static Dictionary<int, string> TurnAround(Dictionary<int, string> t, int cols, int n, int x)
        {
            var after = new Dictionary<int, string>(t);
            // Up and down are n minus or plus cols; left and right give -1 at the first and last
            // column, which ContainsKey rejects. With cols 5 and n 9, 9 % 5 is 4, so the
            // neighbours are only 4, 14 and 8.
            foreach (int i in new[] { n, n - cols, n + cols, n % cols > 0 ? n - 1 : -1, n % cols < cols - 1 ? n + 1 : -1 })
            {
                if (t.ContainsKey(i) && Flippable(t[i]) && i != x)
                {
                    // A state other than exactly "SOLVED" becomes "SOLVED".
                    after[i] = t[i] == "SOLVED" ? "UNSOLVED" : "SOLVED";
                }
            }
            return after;
        }

        [Fact]
        public void ItemsFreezeTeleportAndStrikeTokensAndEachUseTakesAnItem()
        {
            using (var b = new Board(p => { p.freezeItems = 2; p.teleportItems = 3; p.lightningItems = 3; }))
            {
                Dictionary<int, string> t = b.Tokens();
                // The pair search below takes n as x + 1 only when x is not in the last column,
                // else x + cols, and needs a turn on n that leaves both states; First throws if no
                // pair qualifies.
                int cols = int.Parse(Regex.Match(b.Screen(), @"board columns: (\d+)").Groups[1].Value);
                // A flippable x beside a flippable n whose turn leaves solved and unsolved tokens.
                var pair = t.Keys.Where(x => Flippable(t[x])).SelectMany(x => new[] { x + 1, x + cols }.Select(n => new { x, n }))
                    .First(p => t.ContainsKey(p.n) && Flippable(t[p.n]) && (p.n == p.x + cols || p.x % cols < cols - 1)
                        && new[] { "SOLVED", "UNSOLVED" }.All(TurnAround(t, cols, p.n, p.x).ContainsValue));

                b.Use("freeze", pair.x);
                b.Ready();
                Assert.Equal(t[pair.x] + " frozen", b.Tokens()[pair.x]);
                // The freeze count drops from 2 to 1, printed with two digits.
                Assert.Contains("freezeItemCount: x01", b.Screen());
                b.Do("tap Token " + pair.x);   // touching a frozen token thaws it
                b.Ready();
                Assert.Equal(t[pair.x], b.Tokens()[pair.x]);

                b.Use("freeze", pair.x);
                b.Ready();
                // The second freeze used the last item, so the turn on n runs with x frozen and
                // the button locks.
                b.Do("tap Token " + pair.n);
                b.Settle();
                Dictionary<int, string> after = b.Tokens();
                Assert.Equal(TurnAround(t, cols, pair.n, pair.x), after);   // x stayed, then thawed
                Assert.Contains("freezeButton  [locked]", b.Screen());       // none left

                // Teleport: the origin touched again is deselected; then origin and target swap.
                int s = after.Keys.First(i => after[i] == "SOLVED");
                int u = after.Keys.First(i => after[i] == "UNSOLVED");
                // With one token the teleport only selects its origin.
                b.Use("teleport", s);
                Assert.Equal("SOLVED selected", b.Tokens()[s]);
                b.Do("tap Token " + s);
                Assert.Equal("SOLVED", b.Tokens()[s]);
                b.Do("tap Token " + s, "tap Token " + u);
                b.Settle();
                // The expected board is the previous one with the states of s and u swapped.
                after[s] = "UNSOLVED";
                after[u] = "SOLVED";
                Assert.Equal(after, b.Tokens());

                b.Use("lightning", u);   // flips the struck token alone
                b.Settle();
                after[u] = "UNSOLVED";
                Assert.Equal(after, b.Tokens());
                // One teleport and one lightning were used, each from 3 to 2.
                Assert.Contains("teleportItemCount: x02", b.Screen());
                Assert.Contains("lightningItemCount: x02", b.Screen());
            }
        }

        /// <summary>
        /// The rows trace the 80-coin price: an ad leaves 2000, a purchase takes 2000 to 1920, and
        /// 79 coins are too few, so they stay.
        /// </summary>
        [Theory]
        [InlineData(2000, "WatchAdButton", 2000)]
        [InlineData(2000, "BuyButtonCoins", 1920)]
        [InlineData(79, "BuyButtonCoins", 79)]
        public void HintMarksSolutionTokensForAnAdOr80Coins(int coins, string option, int coinsAfter)
        {
            using (var b = new Board(p => p.coins = coins))
            {
                Assert.Contains("GoldOption/PriceInCoinsText: Price: 80", b.Do("tap hintButton", "wait 1", "screen"));
                b.Do("tap " + option, "wait 2");
                // Only the rows with 80 coins or more wait for the controls; the 79-coin row
                // expects the refusal message instead.
                if (coins >= 80)
                {
                    b.Ready();
                }
                // Tokens marked by the hint carry "pointer" in their state.
                List<int> marked = b.Tokens().Where(p => p.Value.Contains("pointer")).Select(p => p.Key).ToList();
                if (coins < 80)
                {
                    Assert.Empty(marked);
                    Assert.Contains("You don't have enough coins", b.Screen());
                    // Accepting the refusal dialog opens the coins panel with a buyable offer.
                    Assert.Contains("CoinsPanel/CoinsOffer1000/buyButton  [tap]", b.Do("tap positiveButton", "wait 2", "screen"));
                }
                else
                {
                    b.Do("tap Token " + marked[0]);
                    b.Ready();
                    Assert.DoesNotContain("pointer", b.Tokens()[marked[0]]);
                }
                // The saved file, not only the screen, must show the coins after the choice.
                Assert.Equal(coinsAfter, HostRun.SavedPlayer(b.DataDir).coins);
            }
        }

        /// <summary>
        /// All item counts on the screen joined into one string, e.g. "freezeItemCount: x30
        /// lightningItemCount: x30", so one comparison checks every refund.
        /// </summary>
        private static string ItemCounts(string screen) { return string.Join(" ", Regex.Matches(screen, @"\w+ItemCount: x\d+")); }

        [Fact]
        public void UnsolvableItemTurnsRewindWithRefundsOrAreIgnoredWithoutHint()
        {
            // Boards are started until one has a solved token whose strike alone makes it unsolvable.
            for (int attempt = 0; attempt < 10; attempt++)
            {
                // Thirty of each item, so the many freezes, strikes and teleports below do not run
                // out.
                using (var b = new Board(p => { p.freezeItems = 30; p.teleportItems = 30; p.lightningItems = 30; }))
                {
                    foreach (int x in b.Tokens().Keys.ToList())
                    {
                        // Taken anew for each x, because a strike that left the board solvable
                        // changed it.
                        Dictionary<int, string> before = b.Tokens();
                        string items = ItemCounts(b.Screen());
                        if (before[x] != "SOLVED")   // a struck unsolved token could solve the board
                        {
                            continue;
                        }
                        // Only a solved x is struck; if no dialog follows, the loop moves on to
                        // the next token.
                        b.Use("lightning", x);
                        if (!b.Ready(true).Contains("can't be solved"))
                        {
                            continue;
                        }
                        // Rewind; the second tap comes during the fade-out and changes nothing.
                        b.Do("tap positiveButton", "tap negativeButton");
                        b.Ready();
                        // The rewind restores every token and returns the lightning item.
                        Assert.Equal(before, b.Tokens());
                        Assert.Equal(items, ItemCounts(b.Screen()));

                        // All else frozen, a turn on x flips it alone; the rewind freezes them again,
                        // turns x back, then thaws them.
                        List<int> others = before.Keys.Where(i => i != x && Flippable(before[i])).ToList();
                        // Each freeze waits for the controls before the next one is used.
                        others.ForEach(i => { b.Use("freeze", i); b.Ready(); });
                        b.Do("tap Token " + x);
                        Assert.Contains("can't be solved", b.Ready(true));
                        b.Do("tap positiveButton");
                        b.Ready();
                        // The turn is undone and every freeze item is refunded.
                        Assert.Equal(before, b.Tokens());
                        Assert.Equal(items, ItemCounts(b.Screen()));

                        // A freeze, then a teleport of x: the rewind undoes both and refunds both.
                        foreach (int y in others.Skip(1).Where(y => b.Tokens()[y] != b.Tokens()[x]))
                        {
                            // Snapshots are taken again for each y; the filter reads the board
                            // lazily, so y is chosen against the current states.
                            before = b.Tokens();
                            items = ItemCounts(b.Screen());
                            b.Use("freeze", others[0]);
                            b.Ready();
                            b.Use("teleport", x, y);
                            // A teleport that leaves the board solvable is tried again with the
                            // next y.
                            if (b.Ready(true).Contains("can't be solved"))
                            {
                                b.Do("tap positiveButton");
                                b.Ready();
                                Assert.Equal(before, b.Tokens());
                                // Both the freeze and the teleport are undone and refunded.
                                Assert.Equal(items, ItemCounts(b.Screen()));

                                // Ignored, play goes on without hints until the board is solvable.
                                b.Use("lightning", x);
                                Assert.Contains("can't be solved", b.Ready(true));
                                b.Do("tap negativeButton");
                                // Dismissing the dialog lets play go on, with the hint locked.
                                Assert.Contains("hintButton  [locked]", b.Ready());
                                b.Use("lightning", x);
                                // Striking x again turns it back, the board can be solved once
                                // more, and the hint is tappable again; return ends the test as
                                // passed.
                                Assert.Contains("hintButton  [tap]", b.Ready());
                                return;
                            }
                        }
                    }
                }
            }
            // Reached only when ten boards gave no strike followed by a teleport that left the
            // board unsolvable.
            Assert.Fail("no board with an unsolvable strike and teleport");
        }

        /// <summary>
        /// Master for 3000 with 3000 leaves 0; three teleports for 600 with 1000 leave 400; a hint
        /// for 80 with 80 leaves 0; three freezes for 750 with 749 are refused, and the coins stay.
        /// </summary>
        [Theory]
        [InlineData(OfferType.UNLOCK_MASTER, 1, 3000f, 3000, 0)]
        [InlineData(OfferType.TELEPORT, 3, 600f, 1000, 400)]
        [InlineData(OfferType.HINT, 1, 80f, 80, 0)]
        [InlineData(OfferType.FREEZE, 3, 750f, 749, 749)]
        public void CoinPurchaseChargesWhenThePlayerHasThePriceAndGrantsTheOffer(OfferType type, int amount, float price, int coins, int coinsAfter)
        {
            PlayerData player = HostRun.InProcessPlayer();
            player.coins = coins;
            PurchaseManager.Instance.PurchaseItemWithCoins(type, amount, price, this);
            // A purchase counts as paid only when the expected coins fall, so the freeze row
            // expects FAIL_INSUFFICIENT_FUNDS.
            bool paid = coinsAfter < coins;
            Assert.Equal(paid ? PurchaseMessage.SUCCESS : PurchaseMessage.FAIL_INSUFFICIENT_FUNDS, m_answer);
            Assert.Equal(coinsAfter, player.coins);
            // Master is unlocked only by its offer.
            Assert.Equal(type == OfferType.UNLOCK_MASTER, player.difficultyStates[(int)Difficulty.MASTER]);
            Assert.Equal(type == OfferType.TELEPORT ? amount : 0, player.teleportItems);
            // Freeze and lightning stay at 0, including for the refused freeze row.
            Assert.Equal(0, player.freezeItems + player.lightningItems);
            if (paid)
            {
                // A paid purchase is saved at once: the saved file read back holds the new coins.
                Assert.Equal(coinsAfter, HostRun.SavedPlayer(Application.persistentDataPath).coins);
            }
        }
    }
}
