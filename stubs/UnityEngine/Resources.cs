// Stands in for Unity's Resources, ScriptableObject and TextAsset (UnityEngine): Resources hands
// out the assets that the host registered through EngineHost.RegisterResource.
using System;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>The asset registered under path if it is of the type, else null.</summary>
        public static Object Load(string path, Type systemTypeInstance) =>
            EngineHost.resources.TryGetValue(path, out var asset) && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; }
    }
}
