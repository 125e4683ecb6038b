// Stands in for Unity's Debug, Application, Screen, Handheld and PlayerPrefs (UnityEngine), with the platform enums they use.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
    public enum ScreenOrientation { Portrait = 1, AutoRotation = 5 }

    /// <summary>Each call prints one line to standard output; lines are not drawn.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogError(object message) => Log("Error: " + message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    /// <summary>A Linux player of the product; the data folder follows the user's config folder (XDG_CONFIG_HOME), made or not.</summary>
    public static class Application
    {
        public static string companyName => "DefaultCompany";
        public static string productName => "Snowball";
        public static string identifier => "com.DefaultCompany.Snowball";
        public static string version => "1.0";
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        public static string persistentDataPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "unity3d", companyName, productName);
        public static void OpenURL(string url) => Console.WriteLine("Open URL: " + url);
    }

    /// <summary>A portrait phone screen of fixed size with no notch.</summary>
    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static ScreenOrientation orientation => ScreenOrientation.Portrait;
    }

    public static class Handheld
    {
        public static void Vibrate() => Console.WriteLine("Handheld.Vibrate");
    }

    /// <summary>Keys kept in one JSON file in the data folder: read on first use, written on each change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> keys;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, string> Keys => keys ??= File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
        public static void SetString(string key, string value) { Keys[key] = value; Save(); }
        public static string GetString(string key, string defaultValue = "") => Keys.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => Keys.ContainsKey(key);
        public static void DeleteKey(string key) { if (Keys.Remove(key)) Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Keys));
        }
    }
}
