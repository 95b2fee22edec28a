using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using EasyMobile;
using UnityEngine;
using Xunit;

// In-process tests share the game's singletons (DataManager, PlayerPrefs, the store stand-in).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Runs the host example as a child process with --fast, the given data folder and its commands
    /// on standard input, and returns what it printed. One process holds one scene (DESIGN.md).
    /// </summary>
    public static class HostRun
    {
        public static string NewDataDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// A data folder holding a returning player's saved game, as the game itself saves it, and
        /// the full consent the player gave at the first launch.
        /// </summary>
        public static string SeededDataDir(Action<PlayerData> edit)
        {
            var data = new PlayerData { tutorialPuzzleCompleted = true, tutorialPlayerPanelCompleted = true };
            edit?.Invoke(data);
            var dir = NewDataDir();
            Directory.CreateDirectory(Path.Combine(dir, "SavedGames"));
            File.WriteAllText(Path.Combine(dir, "SavedGames", "My_Saved_Game.dat"), JsonUtility.ToJson(data));
            File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), "{\"consentGiven\":1,\"advertising.toggle\":1,\"analytics.toggle\":1,\"marketing.toggle\":1}");
            return dir;
        }

        public static PlayerData SavedPlayer(string dataDir)
        {
            return JsonUtility.FromJson<PlayerData>(File.ReadAllText(Path.Combine(dataDir, "SavedGames", "My_Saved_Game.dat")));
        }

        public static Process Start(string dataDir, string lang = "en_US.UTF-8", StringBuilder errors = null)
        {
            var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll") + " --fast")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = AppContext.BaseDirectory,
            };
            info.Environment["GAME_DATA_DIR"] = dataDir;
            info.Environment["LANG"] = lang;
            info.Environment["LC_ALL"] = lang;
            var process = Process.Start(info);
            process.ErrorDataReceived += (sender, e) => errors?.AppendLine(e.Data);
            process.BeginErrorReadLine();
            return process;
        }

        /// <summary>
        /// Sends one command to a host started with Start and returns its output up to the closing
        /// "ok", for a player who reads the screen before the next touch.
        /// </summary>
        public static string Send(Process host, string command)
        {
            host.StandardInput.WriteLine(command);
            var output = new StringBuilder();
            for (string line = host.StandardOutput.ReadLine(); line != "ok" && (line != null || command != "quit"); line = host.StandardOutput.ReadLine())
            {
                Assert.True(line != null, "host ended:\n" + output);
                output.AppendLine(line);
            }
            return output.ToString();
        }

        public static string Run(string dataDir, string commands, string lang = "en_US.UTF-8")
        {
            var errors = new StringBuilder();
            using (var process = Start(dataDir, lang, errors))
            {
                process.StandardInput.Write(commands.Replace("\r", "") + "\nquit\n");
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                if (!process.WaitForExit(300000))
                {
                    process.Kill(true);
                    throw new TimeoutException("host did not quit:\n" + output);
                }
                Assert.True(process.ExitCode == 0, "host failed:\n" + output + "\n" + errors);
                return output;
            }
        }

        /// <summary>
        /// Touches the tokens the hint marks, asking for a hint (ad) whenever none is marked, until
        /// the results or a tutorial dialog show; returns that screen.
        /// </summary>
        public static string WinByHints(HostSession host)
        {
            for (int i = 0; i < 60; i++)
            {
                string screen = host.Do("screen");
                if (screen.Contains("Scene/Analysis") || screen.Contains("Scene/TutorialDialog"))
                {
                    return screen;
                }
                Match marked = Regex.Match(screen, @"Token (\d+)  \[tap\] #\d+ \w+ pointer");
                host.Do(marked.Success ? new[] { "tap Token " + marked.Groups[1].Value, "wait 1" } : new[] { "tap hintButton", "wait 1", "tap WatchAdButton", "wait 2" });
            }
            throw new Exception("board not won");
        }

        /// <summary>
        /// In process: the one DataManager of this process, loaded from its own data folder as the
        /// game loads it, holding a fresh PlayerData.
        /// </summary>
        public static PlayerData InProcessPlayer()
        {
            if (DataManager.Instance == null)
            {
                Environment.SetEnvironmentVariable("GAME_DATA_DIR", NewDataDir());
                DataManager manager = new GameObject("DataManager").AddComponent<DataManager>();
                manager.OpeningSaveSuccessful = () => { };
                manager.ReadingDataSuccessful = () => { };
                manager.LoadPlayerData();
                for (int i = 0; i < 3; i++)
                {
                    EngineLoop.Frame();
                }
            }
            RuntimeManager.Init();
            DataManager.Instance.PlayerData = new PlayerData();
            return DataManager.Instance.PlayerData;
        }
    }

    /// <summary>
    /// A host driven one command at a time, for a player who reads the screen before the next touch
    /// (each generated board is random).
    /// </summary>
    public sealed class HostSession : IDisposable
    {
        private readonly Process m_host;
        public readonly StringBuilder Errors = new StringBuilder();

        public HostSession(string dataDir) { m_host = HostRun.Start(dataDir, errors: Errors); }

        /// <summary>Runs the commands, each of which may hold several lines, and returns what they printed.</summary>
        public string Do(params string[] commands)
        {
            return string.Concat(commands.SelectMany(c => c.Split('\n')).Select(c => HostRun.Send(m_host, c)));
        }

        public void Dispose()
        {
            m_host.StandardInput.WriteLine("quit");
            if (!m_host.WaitForExit(60000))
            {
                m_host.Kill(true);
            }
            m_host.WaitForExit();   // all of stderr read
            m_host.Dispose();
        }
    }
}
