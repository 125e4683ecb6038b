// Stands in for Unity's GameObject (UnityEngine): a named node of the hierarchy holding components,
// with its active state, tag and layer.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool asset;

        public Transform transform { get; internal set; }
        public bool activeSelf { get; internal set; } = true;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }

        /// <summary>A new active root with a Transform; built before EngineHost.Load it gets no messages until then.</summary>
        public GameObject(string name)
        {
            this.name = name;
            Attach(typeof(Transform));
            EngineHost.objects.Add(this);
        }

        public GameObject gameObject => this;

        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        // Part of a prefab asset: under a root made by EngineHost.CreatePrefab.
        internal bool IsAsset
        {
            get { var t = transform; while (!(t.parent is null)) t = t.parent; return t.gameObject.asset; }
        }

        // Awake in a loaded scene, not an asset, not m_Destroyed, active in the hierarchy.
        internal bool Live => EngineHost.loaded && !m_Destroyed && activeInHierarchy && !IsAsset;

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            EngineHost.Sync(this);
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds a component; on an active object in a loaded scene it gets Awake and OnEnable at once.</summary>
        public Component AddComponent(Type type)
        {
            var c = Attach(type);
            EngineHost.Sync(c);
            return c;
        }

        // Creates a component without any message. A RectTransform replaces the Transform.
        internal Component Attach(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            if (c is Transform t)
            {
                var old = transform;
                transform = t;
                if (old is null) components.Add(t);
                else
                {
                    components[0] = t;
                    t.Take(old);
                }
            }
            else components.Add(c);
            if (c is Collider || c is Rigidbody) EngineHost.physics.Add(c);
            if (c is Behaviour b) EngineHost.behaviours.Add(b);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        /// <summary>
        /// The components on this object, then depth first on its children; below this object an
        /// inactive child and its tree are skipped unless includeInactive. This object is searched
        /// whatever its own state (MatchingUI finds the icon of a slot it has just hidden).
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            foreach (var c in go.components) if (c is T t) found.Add(t);
            foreach (var child in go.transform.children)
                if (includeInactive || child.gameObject.activeSelf) Collect(child.gameObject, includeInactive, found);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; !(t is null); t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
    }
}
