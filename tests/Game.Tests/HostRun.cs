using System;
using System.Diagnostics;
using System.IO;

using Xunit;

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

        public static string Run(string dataDir, string commands, string lang = "en_US.UTF-8")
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
            using (var process = Process.Start(info))
            {
                var error = process.StandardError.ReadToEndAsync();
                process.StandardInput.Write(commands.Replace("\r", "") + "\nquit\n");
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                if (!process.WaitForExit(300000))
                {
                    process.Kill(true);
                    throw new TimeoutException("host did not quit:\n" + output);
                }
                Assert.True(process.ExitCode == 0, "host failed:\n" + output + "\n" + error.Result);
                return output;
            }
        }
    }
}
