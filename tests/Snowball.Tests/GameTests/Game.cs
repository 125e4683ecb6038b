// Plays the built example as a child process, as a user starts the game: a command script on
// standard input, a data folder of its own, and what it prints as the result.
using System;
using System.Diagnostics;
using System.IO;

namespace Snowball.Tests.GameTests
{
    static class Game
    {
        /// <summary>A fresh data folder; pass it to several Play calls to restart over the same save.</summary>
        public static string NewData()
        {
            var dir = Path.Combine(Path.GetTempPath(), "snowball-game-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Runs the commands (one per line) in a new process and returns what it printed.</summary>
        public static string Play(string commands, string data = null)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            start.Environment["XDG_CONFIG_HOME"] = data ?? NewData();
            using var process = Process.Start(start);
            var output = process.StandardOutput.ReadToEndAsync();
            process.StandardInput.Write(commands.Replace("; ", "\n") + "\nquit\n");
            process.StandardInput.Close();
            if (!process.WaitForExit(60000)) process.Kill();
            return output.Result;
        }
    }
}
