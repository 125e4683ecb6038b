// Plays the built example as a child process, as a user starts the game: a command script on
// standard input, a data folder of its own, and what it prints as the result.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using HyperCasual.Storages;
using UnityEngine;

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

        /// <summary>A store of the game's saved data in a data folder, to set what a player has saved before a start.</summary>
        public static KeyValueStore Store(string data, string name)
        {
            return new KeyValueStoreRepository(new ObjectStorage(new Folder(Path.Combine(data, "unity3d", Application.companyName, Application.productName)))).Get(name);
        }

        sealed class Folder : DataPath
        {
            public Folder(string path) => Path = path;
            public string Path { get; }
        }

        static Process Start(string data)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            start.Environment["XDG_CONFIG_HOME"] = data ?? NewData();
            return Process.Start(start);
        }

        /// <summary>Runs the commands (one per line) in a new process and returns what it printed.</summary>
        public static string Play(string commands, string data = null)
        {
            using var process = Start(data);
            var output = process.StandardOutput.ReadToEndAsync();
            process.StandardInput.Write(commands.Replace("; ", "\n") + "\nquit\n");
            process.StandardInput.Close();
            if (!process.WaitForExit(60000)) process.Kill();
            return output.Result;
        }

        /// <summary>A running game that takes commands a batch at a time, to play by what it printed.</summary>
        public sealed class Session : IDisposable
        {
            readonly Process process;

            public Session(string data = null) => process = Start(data);

            /// <summary>Runs the commands, then reads what they printed up to an end marker (a click on a missing object).</summary>
            public string Send(string commands)
            {
                process.StandardInput.Write(commands.Replace("; ", "\n") + "\nclick __end__\n");
                process.StandardInput.Flush();
                var output = new StringBuilder();
                for (string line; (line = process.StandardOutput.ReadLine()) != null && line != "no active object __end__";) output.AppendLine(line);
                return output.ToString();
            }

            public void Dispose()
            {
                process.StandardInput.Close();
                if (!process.WaitForExit(10000)) process.Kill();
                process.Dispose();
            }
        }
    }
}
