using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Jobs 1 (start and sign in), 13 (saved data survives a restart), 14 (German texts) and
    /// 15 (debug keys), played from the host.
    /// </summary>
    public class StartSavesTests
    {
        private static void Seed(PlayerData p)
        {
            p.tutorialRewardsReceived = p.fortunaTutorialCompleted = p.wheelTutorialCompleted = true;
        }

        [Fact]
        public void NewPlayerSignsInStartsTheTutorialAndResumesItAfterARestart()
        {
            string dir = HostRun.NewDataDir();
            // The first launch asks for consent before anything else, and stores only the answer.
            string[] chunks = HostRun.Run(dir, "wait 1\nscreen\nconsent accept analytics.toggle=1\nwait 3\nscreen\ntap Token 4\nwait 6").Split("ok\n");
            Assert.Contains("consent toggle analytics.toggle: Analytics = 0", chunks[1]);
            Assert.DoesNotContain("Login/", chunks[1]);
            Assert.Contains("questText: Touch the marked tokens", chunks[4]);
            string prefs = File.ReadAllText(Path.Combine(dir, "PlayerPrefs.json"));
            Assert.Contains("\"advertising.toggle\":0", prefs);
            Assert.Contains("\"analytics.toggle\":1", prefs);

            // The tutorial saves at each new board, to the saved game and to the local file.
            PlayerData local = UnityEngine.JsonUtility.FromJson<PlayerData>(File.ReadAllText(Path.Combine(dir, GameConstants.FILE_NAME_PLAYER_DATA)));
            Assert.Equal(1, local.tutorialPuzzleStep);
            Assert.Equal(1, HostRun.SavedPlayer(dir).tutorialPuzzleStep);

            string second = HostRun.Run(dir, "wait 3\nscreen");
            Assert.Contains("questText: The star counter shows", second);
        }

        [Fact]
        public void SavedDataAndSettingsSurviveARestart()
        {
            string dir = HostRun.SeededDataDir(p =>
            {
                Seed(p);
                p.coins = 5000;
                p.freezeItems = 4;
                p.fortunaCoins = 2;
                p.superFortunaCoins = 1;
                p.starsNovice = 130;
                p.difficultyStates = new[] { true, true, false, false, false };
            });
            File.WriteAllText(Path.Combine(dir, "SavedGames", "My_Saved_Game.time"), "1000");
            // Mute both, refuse marketing, unlock Master for 3000 coins (that purchase saves).
            HostRun.Run(dir, "wait 3\ntap musicButton\ntap soundButton\ntap privacyButton\nconsent accept marketing.toggle=0\nwait 1\n" +
                "tap positiveButton\nwait 1\ntap MasterPortal/Button\nwait 1\ntap buyButton\nwait 2");

            string again = HostRun.Run(dir, "wait 3\nscreen\ntap privacyButton\nscreen\nconsent dismiss\nwait 1\ntap shopButton\nwait 2\nscreen\n" +
                "tap FreezeTab\nwait 2\ntap FreezeOffer3/buyButton\nwait 1\ntap BuyDialog/buyButton\nwait 2");
            Assert.Contains("MasterPortal/PortalText: Start", again);
            Assert.Contains("NovicePortal/ProgressText: 5/250", again);
            Assert.Contains("consent toggle marketing.toggle: Marketing = 0", again);
            Assert.Contains("consent toggle analytics.toggle: Analytics = 1", again);
            Assert.Contains("Shop/coinsDisplayText: 2000", again);
            Assert.Contains("Shop/freezesDisplayText: 04", again);
            Assert.Contains("Shop/superFortunasDisplayText: 01", again);

            // The second run's own save still holds what the first run set.
            PlayerData saved = HostRun.SavedPlayer(dir);
            Assert.True(saved.backgroundMusicMuted && saved.soundsMuted && saved.tutorialPuzzleCompleted && saved.difficultyStates[2]);
            Assert.Equal(new[] { 1250, 7, 2, 1, 130 }, new[] { saved.coins, saved.freezeItems, saved.fortunaCoins, saved.superFortunaCoins, saved.starsNovice });
            // The saved game's play time adds each run's time to what was loaded.
            Assert.True(double.Parse(File.ReadAllText(Path.Combine(dir, "SavedGames", "My_Saved_Game.time")), System.Globalization.CultureInfo.InvariantCulture) > 1000);
        }

        [Fact]
        public void LoadAndSavesGoOnWhenTheSavedGameFails()
        {
            // The saved game cannot be opened: the local file is loaded.
            string dir = HostRun.SeededDataDir(Seed);
            string savedGames = Path.Combine(dir, "SavedGames");
            File.Move(Path.Combine(savedGames, "My_Saved_Game.dat"), Path.Combine(dir, GameConstants.FILE_NAME_PLAYER_DATA));
            Directory.Delete(savedGames);
            File.WriteAllText(savedGames, "");
            Assert.Contains("NovicePortal/Button", HostRun.Run(dir, "wait 3\nscreen"));

            // Saved game and local file do not parse: a new player starts the tutorial.
            dir = HostRun.SeededDataDir(Seed);
            File.WriteAllText(Path.Combine(dir, "SavedGames", "My_Saved_Game.dat"), "{");
            File.WriteAllText(Path.Combine(dir, GameConstants.FILE_NAME_PLAYER_DATA), "{");
            Assert.Contains("questText: Touch the marked tokens", HostRun.Run(dir, "wait 3\nscreen"));

            // Every write of the saved game fails: the saves after the first still reach the local file.
            dir = HostRun.SeededDataDir(p => { Seed(p); p.coins = 5000; p.difficultyStates = new[] { true, true, false, false, false }; });
            Directory.CreateDirectory(Path.Combine(dir, "SavedGames", "My_Saved_Game.time"));
            HostRun.Run(dir, "wait 3\ntap MasterPortal/Button\nwait 1\ntap buyButton\nwait 2\ntap shopButton\nwait 2\n" +
                "tap FreezeTab\nwait 2\ntap FreezeOffer3/buyButton\nwait 1\ntap BuyDialog/buyButton\nwait 2");
            PlayerData local = UnityEngine.JsonUtility.FromJson<PlayerData>(File.ReadAllText(Path.Combine(dir, GameConstants.FILE_NAME_PLAYER_DATA)));
            Assert.True(local.difficultyStates[2]);
            Assert.Equal(3, local.freezeItems);
        }

        [Fact]
        public void UnderAGermanLocaleEveryShownTextIsGerman()
        {
            string dir = HostRun.SeededDataDir(p => { Seed(p); p.coins = 500; p.fortunaCoins = 2; });
            string output = HostRun.Run(dir, "wait 0.0167\nscreen\nwait 3\nkey Alpha7\nwait 0.5\nscreen\ntap ExpertPortal/Button\nwait 1\nscreen\n" +
                "tap cancelButton\nwait 1\ntap privacyButton\nscreen\nconsent dismiss\nwait 1\ntap shopButton\nwait 2\nscreen", "de_DE.UTF-8");
            Assert.Contains("Login/StatusText: Anmeldung", output);

            var german = new HashSet<string>(File.ReadLines(Path.Combine(AppContext.BaseDirectory, "Resources", "Localization.tsv")).Skip(1)
                .SelectMany(line => Words(line.Split('\t')[2])));
            german.Add("EUR"); // the store's currency code
            var texts = output.Split('\n').Where(l => (l.StartsWith("Scene/") || l.StartsWith("consent")) && l.Contains(": "))
                .Select(l => Regex.Replace(l.Substring(l.IndexOf(": ") + 2), "<[^>]*>", "")).ToList();
            Assert.True(texts.Count > 30, output);
            Assert.DoesNotContain(texts, t => Words(t).Any(w => !german.Contains(w)));
        }

        private static IEnumerable<string> Words(string text)
        {
            return Regex.Matches(text, "\\p{L}{2,}").Select(m => m.Value);
        }

        [Fact]
        public void DebugKeysShowQueuedToastsPlayTheStarSoundAndHighlightTheHint()
        {
            string dir = HostRun.SeededDataDir(p => { Seed(p); p.difficultyStates[0] = true; });
            string keys = string.Concat(Enumerable.Range(1, 8).Select(i => "key Alpha" + i + "\n"));
            string watch = string.Concat(Enumerable.Repeat("wait 0.5\nscreen\n", 40));
            string output = HostRun.Run(dir, "wait 3\n" + keys + watch + "key Alpha9\nscreen\ntap NovicePortal/Button\nwait 6\nscreen\nkey N\nscreen");

            var toasts = new List<string>();
            foreach (Match m in Regex.Matches(output, "RewardToast/Description: (.*)\n"))
            {
                if (toasts.Count == 0 || toasts[toasts.Count - 1] != m.Groups[1].Value)
                {
                    toasts.Add(m.Groups[1].Value);
                }
            }
            Assert.Equal(new[] { "100 Coins", "200 Coins", "500 Coins", "1 Freeze", "1 Teleport", "1 Lightning", "1 Fortuna voucher", "1 Super Fortuna voucher" }, toasts);

            // One chunk per command; the last ones are: key 9, screen, tap, wait, screen, key N, screen.
            string[] chunks = output.Split("ok\n");
            int n = chunks.Length - 1;
            Assert.Contains("sound StarDrop\n", chunks[n - 6]);
            Assert.Matches("hintButton  \\[\\w+\\]\n", chunks[n - 3]);
            Assert.Matches("hintButton  \\[\\w+\\] highlight\n", chunks[n - 1]);
        }

        [Fact]
        public void DebugKeyMResetsTheFireworksSoTheirLiveRocketsLaunchAgain()
        {
            // One dust short of level 11, so the won board levels up and the fireworks start.
            string dir = HostRun.SeededDataDir(p => { Seed(p); p.difficultyStates[0] = true; p.xp = 1979; });
            using (var host = new HostSession(dir))
            {
                host.Do("wait 3\ntap NovicePortal/Button\nwait 6");
                HostRun.WinByHints(host);
                host.Do("wait 3\ntap collectButton");
                for (int i = 0; i < 100 && !host.Do("wait 0.1\nscreen").Contains("sound FireworkStart"); i++)
                {
                }
                // Half a second after a launch the rockets are up and the next launch is 1.5 s away.
                Assert.DoesNotContain("sound FireworkStart", host.Do("wait 0.5\nscreen"));
                Assert.Contains("sound FireworkStart", host.Do("key M\nscreen"));
            }
        }
    }
}
