/*
 * Drives the host through the main menu and through turns on generated puzzle boards, and checks
 * the printed screens and the saved game against what the rules predict. Each test seeds a data
 * folder, then either runs a fixed script with HostRun.Run or steps a HostSession one command at a
 * time where the next touch depends on the random board. Board parses token states and the column
 * count from the screen. Flippables, AcrossEdge, Press and Solve model the flip rule on that
 * array, and Countdown models the turn counter, so each tap can be compared with the screen that
 * follows. Saved data is read only after the host process has exited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Jobs 4 (menu) and 5 (playing a generated board) from the host. PuzzleModel's rules (flips at
    /// edges and corners, star limits, game-over count) are checked on the boards the host plays:
    /// the model needs the whole puzzle view and the game's singletons, which only the scene has.
    /// </summary>
    public class MenuAndPlayTests
    {
        private static string Seeded(int coins, params bool[] unlocked)
        {
            // The flags overwrite difficultyStates from index 0 upward, one per portal from Novice
            // on, so Seeded(0, true, true) opens the first two; later entries keep what PlayerData
            // starts with.
            return HostRun.SeededDataDir(p =>
            {
                p.coins = coins;
                p.fortunaTutorialCompleted = true;
                unlocked.CopyTo(p.difficultyStates, 0);
            });
        }

        [Fact]
        public void PortalsShowLockNameProgressAndFrame()
        {
            // One state per portal from Novice to Divinity, so only Divinity is locked; 124 Novice
            // stars is one short of the 125 its progress text shows.
            string dir = HostRun.SeededDataDir(p =>
            {
                p.difficultyStates = new[] { true, true, true, true, false };
                p.starsNovice = 124;
                p.starsExpert = 125;
                p.starsMaster = 375;
                p.starsLegend = 875;
            });
            // Run appends quit, so the output holds everything this script printed.
            string screen = HostRun.Run(dir, "wait 3\nscreen");
            Assert.Contains("NovicePortal  portal unlocked, frame frame_default", screen);
            Assert.Contains("NovicePortal/ProgressText: 124/125", screen);
            Assert.Contains("ExpertPortal  portal unlocked, frame frame_bronze", screen);
            Assert.Contains("ExpertPortal/ProgressText: 0/250", screen);
            Assert.Contains("MasterPortal  portal unlocked, frame frame_silver", screen);
            Assert.Contains("LegendPortal  portal unlocked, frame frame_gold", screen);
            Assert.Contains("LegendPortal/ProgressText: 875", screen);
            Assert.Contains("DivinityPortal  portal locked", screen);
            Assert.Contains("DivinityPortal/PortalText: Unlock", screen);
        }

        [Fact]
        public void UnlockingExpertChargesItsPriceAndTheSwitchesMute()
        {
            // 1000 coins is exactly the Expert price asserted below, so buying leaves 0; only
            // Novice starts unlocked.
            string dir = Seeded(1000, true);
            string output = HostRun.Run(dir, "wait 3\ntap musicButton\ntap soundButton\ntap ExpertPortal/Button\nwait 1\nscreen\ntap buyButton\nwait 1\nscreen");
            Assert.Contains("BuyDialog/itemTitle: Unlock Expert", output);
            Assert.Contains("BuyDialog/priceCoins: Price: 1000", output);
            Assert.Contains("ExpertPortal  portal unlocked", output);
            Assert.Contains("MasterPortal  portal locked", output);
            // Read after Run returns, once the host process has exited.
            PlayerData saved = HostRun.SavedPlayer(dir);
            Assert.Equal(0, saved.coins);
            Assert.True(saved.difficultyStates[(int)Difficulty.EXPERT]);
            Assert.True(saved.backgroundMusicMuted);
            Assert.True(saved.soundsMuted);
        }

        [Fact]
        public void TooFewCoinsForExpertOpensTheShopOnTheCoinOffers()
        {
            // 999 is one coin short of the 1000 Expert price, so buying brings up the
            // not-enough-coins dialog, whose positive button opens the shop.
            string output = HostRun.Run(Seeded(999, true), "wait 3\ntap ExpertPortal/Button\nwait 1\ntap buyButton\nwait 1\nscreen\ntap positiveButton\nwait 2\nscreen");
            Assert.Contains("YesNoDialog/description: You don't have enough coins.", output);
            // Every command's output ends with an "ok" line, so the last non-empty chunk is taken
            // as what the final screen printed.
            string shop = output.Split("ok\n").Last(chunk => chunk.Length > 0);
            Assert.Contains("CoinsOffer1000/buyButton  [tap]", shop);
            Assert.Contains("FreezeOffer3/buyButton  [locked]", shop);
            Assert.Contains("ExpertPortal  portal locked", shop);
        }

        [Fact]
        public void TurnsFlipNeighboursCountDownToEachLimitEndInGameOverAndReset()
        {
            // Divinity's boards are the largest, with the most edges.
            using (var host = new HostSession(Seeded(0, true, true, true, true, true)))
            {
                host.Do("wait 3", "tap DivinityPortal/Button");
                string[] start = Board(host, out int cols);
                // A board where a side token has a flippable one across the edge, in the row before
                // or after, so a flip wrapping around the edge would show.
                for (int attempt = 0; attempt < 5 && !Flippables(start).Any(i => AcrossEdge(start, i, cols)); attempt++)
                {
                    // Leaving needs the confirmation's positive button, and re-entering builds a
                    // new random board; after five tries the test goes on with whatever board it
                    // has.
                    host.Do("tap backButton\nwait 1\ntap positiveButton\nwait 1\ntap DivinityPortal/Button");
                    start = Board(host, out cols);
                }
                // The counter on a fresh board, which Countdown treats as the three-star limit.
                int limit = TurnsToLimit(host);
                int rows = start.Length / cols;

                // Those tokens first, then corners and edges: each flips with its flippable
                // orthogonal neighbours only.
                Func<int, int> edges = i => (AcrossEdge(start, i, cols) ? 2 : 0) + (i % cols == 0 || i % cols == cols - 1 || i / cols == 0 || i / cols == rows - 1 ? 1 : 0);
                string[] board = start;
                int turn = 0;
                // Tokens go in descending score: 3 for a side token with a flippable one across
                // the edge, 1 for other border tokens, 0 inside. Each tap is compared with Press,
                // so a wrapping flip or a missed neighbour fails the comparison.
                foreach (int i in Flippables(start).OrderByDescending(edges))
                {
                    string[] next = Press(board, i, cols);
                    // Skips a press that would solve the board and end the level, and stops
                    // tapping after limit + 5 turns, one short of the game over.
                    if (turn == limit + 5 || !next.Contains("UNSOLVED"))
                    {
                        continue;
                    }
                    host.Do("tap Token " + i + "\nwait 1");
                    turn++;
                    Assert.Equal(next, Board(host, out _));
                    // Example with limit 10: after turn 11 the counter must show 1.
                    Assert.Equal(Countdown(limit, turn), TurnsToLimit(host));
                    board = next;
                }

                // Reset must bring back the first board and the full counter.
                host.Do("tap resetButton");
                Assert.Equal(start, Board(host, out _));
                Assert.Equal(limit, TurnsToLimit(host));

                // The last allowed turn is the sixth past the three-star limit.
                int token = Flippables(start).First(i => Press(start, i, cols).Contains("UNSOLVED"));
                // Repeated taps on one token alternate between the start board and one press of
                // it, which leaves a token unsolved. Only tap limit + 6 may show Game Over.
                for (turn = 1; turn <= limit + 6; turn++)
                {
                    Assert.Equal(turn == limit + 6, host.Do("tap Token " + token + "\nwait 1\nscreen").Contains("GameOverText: Game Over"));
                }
                // After the game over, the board and counter are back at their start values.
                Assert.Equal(start, Board(host, out _));
                Assert.Equal(limit, TurnsToLimit(host));
            }
        }

        [Fact]
        public void BackAsksFirstAndSolvingAfterALimitPaysTwoStars()
        {
            string dir = Seeded(0, true, true);
            using (var host = new HostSession(dir))
            {
                host.Do("wait 3", "tap ExpertPortal/Button");
                Board(host, out _);
                // negativeButton dismisses the question and keeps the puzzle; positiveButton
                // leaves for the menu.
                Assert.Contains("YesNoDialog/description: Leave this puzzle and go back to the menu?", host.Do("tap backButton\nwait 1\nscreen"));
                Assert.Contains("Puzzle/resetButton  [tap]", host.Do("tap negativeButton\nwait 1\nscreen"));
                string menu = host.Do("tap backButton\nwait 1\ntap positiveButton\nwait 1\nscreen");
                Assert.Contains("ExpertPortal/Button  [tap]", menu);
                Assert.DoesNotContain("Puzzle/", menu);

                host.Do("tap ExpertPortal/Button");
                string[] board = Board(host, out int cols);
                int limit = TurnsToLimit(host);
                // A shortest set of presses, found by brute force.
                List<int> solution = Solve(board, cols);
                // A token twice, as often as it takes to pass the three-star limit but not the next.
                int extra = Math.Max(2, (limit - solution.Count + 2) / 2 * 2);
                // extra is even, so its taps on one token cancel out. Example: limit 8 and a
                // 3-press solution give (8 - 3 + 2) / 2 * 2 = 6 taps, 9 turns in all, one past the
                // limit, while Countdown's next limit is 10.
                foreach (int i in Enumerable.Repeat(Flippables(board).First(), extra).Concat(solution))
                {
                    host.Do("tap Token " + i + "\nwait 1");
                }
                Assert.Contains("Analysis/xpCount: Fortuna dust", host.Do("wait 4\nscreen"));
            }
            // Read after the session is disposed, which sends quit and waits for the host to exit.
            PlayerData saved = HostRun.SavedPlayer(dir);
            Assert.Equal(1, saved.puzzleCompletedExpert);
            Assert.Equal(2, saved.starsExpert);
        }

        /// <summary>
        /// passed counts the limits already passed, each two turns after the previous one, capped
        /// at 3; Max(0, …) covers turns before the first limit. Example with limit 10: turn 10
        /// gives 0, turn 11 passes one and gives 12 - 11 = 1, turn 15 gives 1, and turn 17 stays
        /// capped and gives -1.
        /// </summary>
        private static int Countdown(int limit, int turn)
        {
            // Turns left before the next limit; passing one aims at the next, two turns further.
            int passed = Math.Min(3, Math.Max(0, (turn - limit + 1) / 2));
            return limit + 2 * passed - turn;
        }

        /// <summary>
        /// Only SOLVED and UNSOLVED tokens take part in flips; any other state is passed over.
        /// </summary>
        private static IEnumerable<int> Flippables(string[] board)
        {
            return Enumerable.Range(0, board.Length).Where(i => board[i] == "SOLVED" || board[i] == "UNSOLVED");
        }

        /// <summary>
        /// For a first-column token it checks the cell before, the last of the previous row; for a
        /// last-column token, the cell after, the first of the next row. Otherwise it checks -1,
        /// which is never flippable. With 5 columns, token 5 checks 4.
        /// </summary>
        private static bool AcrossEdge(string[] board, int i, int cols)
        {
            return Flippables(board).Contains(i % cols == 0 ? i - 1 : i % cols == cols - 1 ? i + 1 : -1);
        }

        /// <summary>
        /// Toggles the token and its orthogonal neighbours on a copy. Left and right are dropped at
        /// the row's ends, up and down fall out through the index range, and non-flippable cells
        /// stay. With 4 columns, pressing 4 tries 4, 0, 5 and 8.
        /// </summary>
        private static string[] Press(string[] board, int i, int cols)
        {
            string[] next = (string[])board.Clone();
            foreach (int n in new[] { i, i % cols != 0 ? i - 1 : -1, i - cols, i % cols != cols - 1 ? i + 1 : -1, i + cols })
            {
                if (n >= 0 && n < next.Length && (next[n] == "SOLVED" || next[n] == "UNSOLVED"))
                {
                    next[n] = next[n] == "SOLVED" ? "UNSOLVED" : "SOLVED";
                }
            }
            return next;
        }

        /// <summary>
        /// Tries all 2^n subsets, bit b of mask picking flippables[b], so with 3 flippables mask 5
        /// presses [0] and [2]. Presses toggle and commute, so order within a subset does not
        /// matter. It returns a smallest solving subset, and First throws if none solves the board.
        /// </summary>
        private static List<int> Solve(string[] board, int cols)
        {
            List<int> flippables = Flippables(board).ToList();
            return Enumerable.Range(0, 1 << flippables.Count)
                .Select(mask => flippables.Where((i, bit) => (mask >> bit & 1) == 1).ToList())
                .Where(presses => !presses.Aggregate(board, (b, i) => Press(b, i, cols)).Contains("UNSOLVED"))
                .OrderBy(presses => presses.Count).First();
        }

        /// <summary>
        /// The token states and columns once the board takes touches again (the level is built on
        /// a worker thread, so this waits for it).
        /// </summary>
        private static string[] Board(HostSession host, out int cols)
        {
            // Tokens are sorted by their #number, so an array index is the number that "tap Token"
            // uses.
            for (int i = 0; i < 400; i++)
            {
                string screen = host.Do("screen");
                List<Match> tokens = Regex.Matches(screen, @"\[tap\] #(\d+) (\w+)").OrderBy(m => int.Parse(m.Groups[1].Value)).ToList();
                // Ready only when tokens are listed, the reset button takes touches and no game
                // over is shown.
                if (tokens.Count > 0 && screen.Contains("Puzzle/resetButton  [tap]") && !screen.Contains("GameOverText"))
                {
                    cols = int.Parse(Regex.Match(screen, @"board columns: (\d+)").Groups[1].Value);
                    return tokens.Select(m => m.Groups[2].Value).ToArray();
                }
                Thread.Sleep(50); // the worker thread runs in real time, --fast frames don't wait for it
                host.Do("wait 0.5");
            }
            throw new TimeoutException("no board");
        }

        private static int TurnsToLimit(HostSession host)
        {
            // int.Parse throws if the screen has no TurnCountText.
            return int.Parse(Regex.Match(host.Do("screen"), @"TurnCountText: (\d+)").Groups[1].Value);
        }
    }
}
