/*
 * Plays the puzzle and menu tutorials end to end by sending text commands (consent, tap, wait,
 * screen, quit) to a game host process, then checks the screen dumps and the saved player data.
 * Tap is the main step: it can tap a named element, then polls the screen until an expected text
 * appears, and fails if it never does. Board keeps only the token lines of a dump, so two dumps
 * can show that a tap changed nothing. Each test quits through Quit and starts the host again on
 * the same data directory, which shows that progress survives a restart.
 */
using System.Diagnostics;
using System.Linq;
using System.Text;

using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Jobs 2 (puzzle tutorial) and 3 (menu tutorial), played from the host as a player who reads
    /// the screen before each touch.
    /// </summary>
    public class TutorialTests
    {
        // Taps (unless null), then runs game time until the screen shows what the player waits for.
        private static string Tap(Process host, string name, string expect)
        {
            if (name != null)
            {
                HostRun.Send(host, "tap " + name);
            }
            string screen = "";
            // Because screen starts empty, at least one half-second wait runs before the first
            // check. The loop gives up after 40 rounds, which is 20 seconds of game time.
            for (int i = 0; i < 40 && !screen.Contains(expect); i++)
            {
                HostRun.Send(host, "wait 0.5");
                screen = HostRun.Send(host, "screen");
            }
            // If the text never appeared, the test fails here, and the assertion shows the last
            // screen that was read.
            Assert.Contains(expect, screen);
            return screen;
        }

        private static string Board(string screen)
        {
            // Dropping quest text and button lines means the comparison sees only the token
            // states.
            return string.Join("\n", screen.Split('\n').Where(line => line.Contains("tokenParentTransform/Token")));
        }

        private static void Quit(Process host, StringBuilder errors)
        {
            HostRun.Send(host, "quit");
            // Waiting for exit ensures the next Start on the same directory does not overlap a
            // running host.
            host.WaitForExit();
            // Both runs in a test share one errors builder, so the second Quit also covers text
            // gathered during the first run.
            Assert.DoesNotContain("Exception", errors.ToString());
        }

        [Fact]
        public void NewPlayerPlaysThePuzzleTutorialThroughToTheMenu()
        {
            string dir = HostRun.NewDataDir();
            var errors = new StringBuilder();
            var host = HostRun.Start(dir, errors: errors);
            HostRun.Send(host, "wait 0.1");
            HostRun.Send(host, "consent accept");
            // A null name means no tap; this only waits for the first marked token to appear.
            string screen = Tap(host, null, "#4 UNSOLVED pointer");
            Assert.Contains("questText: Touch the marked tokens.", screen);
            // A token without the arrow changes nothing.
            HostRun.Send(host, "tap Token 0");
            HostRun.Send(host, "wait 1");
            // Token 0 has no pointer, so its board lines must match the dump taken before the tap.
            Assert.Equal(Board(screen), Board(HostRun.Send(host, "screen")));

            Assert.Contains("questText: The star counter shows", Tap(host, "Token 4", "#8 UNSOLVED pointer"));
            // The step counter is read from the saved data, which shows that progress is saved
            // after each lesson.
            Assert.Equal(1, HostRun.SavedPlayer(dir).tutorialPuzzleStep);
            Tap(host, "Token 0", "#0 SOLVED");
            Assert.Contains("TurnCountText: 3", Tap(host, "Token 8", "questText: When the turn counter runs out"));
            Assert.Equal(2, HostRun.SavedPlayer(dir).tutorialPuzzleStep);
            Tap(host, "Token 2", "TurnCountText: 2");
            Tap(host, "Token 5", "TurnCountText: 1");
            Assert.Contains("questText: Freeze keeps tokens", Tap(host, "Token 10", "freezeButton  [tap] pointer"));
            Assert.Equal(3, HostRun.SavedPlayer(dir).tutorialPuzzleStep);
            screen = Tap(host, "freezeButton", "#6 UNSOLVED pointer");
            HostRun.Send(host, "tap Token 5");
            HostRun.Send(host, "wait 1");
            // Once freeze is armed, tapping Token 5 (not the marked #6) leaves the board
            // unchanged.
            Assert.Equal(Board(screen), Board(HostRun.Send(host, "screen")));
            Tap(host, "Token 6", "#6 UNSOLVED frozen");
            Quit(host, errors);

            // Started again, the tutorial continues from the saved board.
            host = HostRun.Start(dir, errors: errors);
            // After a restart, the frozen state is gone and the tutorial offers freeze again.
            Assert.DoesNotContain("frozen", Tap(host, null, "freezeButton  [tap] pointer"));
            string[] steps =
            {
                "freezeButton", "#6 UNSOLVED pointer", "Token 6", "#5 UNSOLVED pointer", "Token 5", "freezeButton  [tap] pointer",
                "freezeButton", "#9 SOLVED pointer", "Token 9", "freezeButton  [tap] pointer",
                "freezeButton", "#11 SOLVED pointer", "Token 11", "#10 UNSOLVED pointer",
                "Token 10", "questText: Teleport swaps two tokens",
                "teleportButton", "#15 UNSOLVED pointer", "Token 15", "#6 SOLVED pointer", "Token 6", "#5 UNSOLVED pointer",
                "Token 5", "questText: Lightning flips a single token",
                "lightningButton", "#0 UNSOLVED pointer", "Token 0", "lightningButton  [tap] pointer",
                "lightningButton", "#15 UNSOLVED pointer", "Token 15", "UnlockExplanation/UnderstandButton  [tap]",
            };
            // The array holds pairs: the element to tap, then the text to wait for.
            for (int i = 0; i < steps.Length; i += 2)
            {
                screen = Tap(host, steps[i], steps[i + 1]);
                if (steps[i + 1].StartsWith("questText"))
                {
                    // Only two pairs wait for quest text: after Token 10 (teleport lesson, step
                    // 12) and after the second Token 5 (lightning lesson, step 17).
                    Assert.Equal(steps[i] == "Token 10" ? 12 : 17, HostRun.SavedPlayer(dir).tutorialPuzzleStep);
                }
            }
            // No Puzzle/ elements remain on screen, so the tutorial has left the puzzle screen.
            Assert.DoesNotContain("Puzzle/", screen);
            Assert.True(HostRun.SavedPlayer(dir).tutorialPuzzleCompleted);
            Quit(host, errors);
        }

        [Fact]
        public void MenuTutorialGrantsTheStarterRewardsOnceUnlocksAndStartsNovice()
        {
            // A player who finished the puzzle tutorial, with no coins and no starter rewards yet.
            string dir = HostRun.SeededDataDir(p => { p.tutorialPlayerPanelCompleted = false; });
            var errors = new StringBuilder();
            var host = HostRun.Start(dir, errors: errors);
            Assert.Contains("TopText: Unlock a difficulty with coins.", Tap(host, null, "UnlockExplanation/UnderstandButton  [tap]"));
            PlayerData saved = HostRun.SavedPlayer(dir);
            // The starter grant is 1000 coins and 3 of each item.
            Assert.Equal(new[] { 1000, 3, 3, 3 }, new[] { saved.coins, saved.freezeItems, saved.teleportItems, saved.lightningItems });
            Tap(host, "UnderstandButton", "DifficultyExplanation/UnderstandButton  [tap]");
            Tap(host, "UnderstandButton", "UpgradeExplanation/UnderstandButton  [tap]");
            Assert.Contains("NovicePortal/PortalText: Unlock", Tap(host, "UnderstandButton", "NovicePortal/Button  [tap]"));
            string buyDialog = Tap(host, "NovicePortal/Button", "BuyDialog/buyButton  [tap]");
            Assert.Contains("BuyDialog/priceCoins: Price: 1000", buyDialog);
            // The novice unlock cannot be declined.
            Assert.Contains("BuyDialog/cancelButton  [locked]", buyDialog);
            Tap(host, "buyButton", "NovicePortal/PortalText: Start");
            Quit(host, errors);

            // Started again before Novice was started: the portal can be started, no second rewards.
            host = HostRun.Start(dir, errors: errors);
            Tap(host, null, "NovicePortal/Button  [tap]");
            saved = HostRun.SavedPlayer(dir);
            // Coins are 0 because the 1000 price was paid. Freeze is still 3, so the restart did
            // not grant the rewards a second time.
            Assert.Equal(new[] { 0, 3 }, new[] { saved.coins, saved.freezeItems });
            // Index 0 of difficultyStates is set by the Novice unlock.
            Assert.True(saved.difficultyStates[0]);
            string screen = Tap(host, "NovicePortal/Button", "Puzzle/resetButton  [tap]");
            Assert.Contains("freezeItemCount: x03", screen);
            Assert.Contains("board columns:", screen);
            // The panel tutorial is marked complete only once the Novice puzzle has been entered.
            Assert.True(HostRun.SavedPlayer(dir).tutorialPlayerPanelCompleted);
            Quit(host, errors);
        }
    }
}
