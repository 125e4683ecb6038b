// Shared set-up of the kit tests: a fresh data folder for the whole run, tests one after another
// (the engine's frame loop, PlayerPrefs and the settings singletons are static), and small helpers.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using HyperCasual;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Snowball.Tests.KitTests
{
    [Serializable]
    public class Point
    {
        public int x;
        public string label;
    }

    static class Kit
    {
        [ModuleInitializer]
        internal static void UseTemporaryDataFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), "snowball-kit-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
            AppDomain.CurrentDomain.ProcessExit += (_, _) => { try { Directory.Delete(dir, true); } catch (IOException) { } };
        }

        static bool loaded;

        /// <summary>Loads the (empty) scene once, so that components added later wake at once and frames run.</summary>
        public static void Engine()
        {
            if (loaded) return;
            loaded = true;
            EngineHost.Load();
        }

        /// <summary>A new child object of parent (under a prefab it is part of the asset).</summary>
        public static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>What the action prints to standard output.</summary>
        public static string Output(Action action)
        {
            var old = Console.Out;
            var text = new StringWriter();
            Console.SetOut(text);
            try { action(); }
            finally { Console.SetOut(old); }
            return text.ToString();
        }

        /// <summary>A second instance of a settings object, loaded from the saved data as a new start would.</summary>
        public static T Fresh<T>() where T : SettingsObject<T>, IInitializable
        {
            var fresh = SettingsObject<T>.Load();
            fresh.Init();
            return fresh;
        }
    }
}
