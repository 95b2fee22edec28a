using System;
using System.Diagnostics;
using System.IO;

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
        /// A data folder holding a returning player's saved game, as the game itself saves it.
        /// </summary>
        public static string SeededDataDir(Action<PlayerData> edit)
        {
            var data = new PlayerData { tutorialPuzzleCompleted = true, tutorialPlayerPanelCompleted = true };
            edit?.Invoke(data);
            var dir = NewDataDir();
            Directory.CreateDirectory(Path.Combine(dir, "SavedGames"));
            File.WriteAllText(Path.Combine(dir, "SavedGames", "My_Saved_Game.dat"), UnityEngine.JsonUtility.ToJson(data));
            return dir;
        }

        public static PlayerData SavedPlayer(string dataDir)
        {
            return UnityEngine.JsonUtility.FromJson<PlayerData>(File.ReadAllText(Path.Combine(dataDir, "SavedGames", "My_Saved_Game.dat")));
        }

        public static Process Start(string dataDir, string lang = "en_US.UTF-8", System.Text.StringBuilder errors = null)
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
            var output = new System.Text.StringBuilder();
            string line;
            while ((line = host.StandardOutput.ReadLine()) != null && line != "ok")
            {
                output.AppendLine(line);
            }
            return output.ToString();
        }

        public static string Run(string dataDir, string commands, string lang = "en_US.UTF-8")
        {
            var errors = new System.Text.StringBuilder();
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
    }
}
