// Stands in for the engine's own loop (no Unity type): the host builds the scene and the assets,
// loads, and runs frames. It holds the world and sends the life cycle messages by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        internal static bool loaded, inFixedStep;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Component> physics = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(Object obj, double at)> destroys = new List<(Object, double)>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static double fixedPending;

        /// <summary>A new prefab asset root: it and everything under it never get messages and are not in the scene.</summary>
        public static GameObject CreatePrefab(string name) => new GameObject(name) { asset = true };

        /// <summary>Sets a field by name, private ones too, searching base types.</summary>
        public static void SetField(object target, string fieldName, object value)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(fieldName, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null) { f.SetValue(target, value); return; }
            }
            throw new MissingFieldException(target.GetType().Name, fieldName);
        }

        /// <summary>What Resources.Load returns for path.</summary>
        public static void RegisterResource(string path, Object asset) => resources[path] = asset;

        /// <summary>Moves the mouse; a change of the button makes Down or Up true for the next frame.</summary>
        public static void SetMouse(Vector3 position, bool leftButtonHeld)
        {
            Input.mousePosition = position;
            if (Input.held == leftButtonHeld) return;
            Input.held = leftButtonHeld;
            Input.down = leftButtonHeld;
            Input.up = !leftButtonHeld;
        }

        /// <summary>Every live scene object, roots and children, in hierarchy order.</summary>
        public static IEnumerable<GameObject> SceneObjects =>
            Roots().SelectMany(Tree).ToList();

        static List<GameObject> Roots() => objects.Where(o => o.transform.parent is null && !o.asset).ToList();

        static IEnumerable<GameObject> Tree(GameObject go) =>
            new[] { go }.Concat(go.transform.children.SelectMany(c => Tree(c.gameObject)));

        /// <summary>
        /// Loads the scene: BeforeSceneLoad initializers, Awake and OnEnable of every active scene
        /// object, then the AfterSceneLoad ones.
        /// </summary>
        public static void Load()
        {
            var stubs = typeof(EngineHost).Assembly;
            var methods = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a == stubs || a.GetReferencedAssemblies().Any(n => n.Name == stubs.GetName().Name))
                .SelectMany(a => a.GetTypes())
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Select(m => (m, a: m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()))
                .Where(x => x.a != null).ToList();
            void Initialize(RuntimeInitializeLoadType when)
            {
                foreach (var (m, a) in methods)
                    if (a.loadType == when) Call(() => m.Invoke(null, BindingFlags.DoNotWrapExceptions, null, null, null));
            }
            Initialize(RuntimeInitializeLoadType.BeforeSceneLoad);
            loaded = true;
            foreach (var go in Roots()) Sync(go);
            Initialize(RuntimeInitializeLoadType.AfterSceneLoad);
        }

        /// <summary>Frames for seconds of game time at 1/60 s each.</summary>
        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds * 60); i > 0; i--) RunFrame();
        }

        /// <summary>
        /// One frame of 1/60 s: fixed steps of 0.02 s (FixedUpdate, then physics), Update,
        /// coroutines, LateUpdate, WaitForEndOfFrame, then the due destroys. Start comes before a
        /// behaviour's first FixedUpdate or Update.
        /// </summary>
        public static void RunFrame()
        {
            Time.frameCount++;
            Time.unscaledTime += 1 / 60f;
            Time.frameDelta = Time.timeScale / 60f;
            Time.now += Time.frameDelta;
            fixedPending += Time.frameDelta;
            while (fixedPending >= Time.fixedDeltaTime - 1e-6)
            {
                fixedPending -= Time.fixedDeltaTime;
                Starts();
                inFixedStep = true;
                Each("FixedUpdate");
                Call(Physics.Step);
                inFixedStep = false;
            }
            Starts();
            Each("Update");
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || c.frame == Time.frameCount || c.Waiting is WaitForEndOfFrame) continue;
                if (c.Waiting is WaitForSeconds && Time.now < c.until - 1e-5) continue;
                if (c.Waiting is WaitUntil w && !Call(() => w.predicate())) continue;
                c.Step();
            }
            Each("LateUpdate");
            foreach (var c in coroutines.ToArray())
                if (!c.done && c.Waiting is WaitForEndOfFrame) c.Step();
            coroutines.RemoveAll(c => c.done);
            foreach (var d in destroys.ToArray())
                if (d.at <= Time.now + 1e-5)
                {
                    destroys.Remove(d);
                    DestroyNow(d.obj);
                }
            Input.down = Input.up = false;
        }

        static void Starts()
        {
            foreach (var b in behaviours.ToArray())
                if (b.m_On && !b.m_Started)
                {
                    b.m_Started = true;
                    Send(b, "Start");
                }
        }

        static void Each(string message)
        {
            foreach (var b in behaviours.ToArray())
                if (b.m_On && b.m_Started) Send(b, message);
        }

        // Brings go's tree in line with its state: Awake and OnEnable when it is live, OnDisable
        // and its coroutines stopped when not.
        internal static void Sync(GameObject go)
        {
            foreach (var c in go.components.ToArray()) Sync(c);
            if (!go.activeInHierarchy)
                foreach (var c in coroutines) if (c.owner.gameObject == go) c.done = true;
            foreach (var child in go.transform.children.ToArray()) Sync(child.gameObject);
        }

        internal static void Sync(Component c)
        {
            if (!(c is Behaviour b) || b.m_Destroyed) return;
            if (!b.m_Awoken && b.gameObject.Live)
            {
                b.m_Awoken = true;
                Send(b, "Awake");
            }
            bool on = b.enabled && b.gameObject.Live;
            if (on == b.m_On) return;
            b.m_On = on;
            Send(b, on ? "OnEnable" : "OnDisable");
        }

        // Destroys now: OnDisable and OnDestroy through the tree, then it is gone (== null).
        static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed || obj is Transform) return;
            if (obj is GameObject go)
            {
                go.transform.parent?.children.Remove(go.transform);
                Kill(go);
            }
            else if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
                Kill(c);
            }
            else obj.m_Destroyed = true;
        }

        static void Kill(GameObject go)
        {
            foreach (var c in go.components.ToArray()) Kill(c);
            foreach (var child in go.transform.children.ToArray()) Kill(child.gameObject);
            go.m_Destroyed = true;
            objects.Remove(go);
        }

        static void Kill(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.m_On) { b.m_On = false; Send(b, "OnDisable"); }
                if (b.m_Awoken) Send(b, "OnDestroy");
                behaviours.Remove(b);
            }
            foreach (var r in coroutines) if (r.owner == c) r.done = true;
            physics.Remove(c);
            c.m_Destroyed = true;
        }

        // Sends a physics message to every script of a live object, disabled ones too, as Unity does.
        internal static void SendTo(GameObject go, string message, object argument)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour && go.Live) Send(c, message, argument);
        }

        // Calls the method of that name found on the most derived type first, private ones too.
        static void Send(Object target, string message, object argument = null)
        {
            var type = target.GetType();
            if (!messages.TryGetValue((type, message), out var m))
            {
                for (var t = type; m == null && t != typeof(Object); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .FirstOrDefault(x => x.Name == message && x.GetParameters().Length <= 1);
                messages[(type, message)] = m;
            }
            if (m != null) Call(() => m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { argument }, null));
        }

        // Runs a game callback; an exception is printed on one line and the loop goes on, as in Unity.
        static bool Call(Func<bool> call)
        {
            try { return call(); }
            catch (Exception e) { Report(e); return false; }
        }

        static void Call(Action call) => Call(() => { call(); return true; });

        internal static void Report(Exception e) =>
            Console.WriteLine($"{e.GetType().Name}: {e.Message} {e.StackTrace?.Split('\n')[0].Trim()}");
    }
}
