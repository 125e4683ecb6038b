// Stands in for Unity's Component and Behaviour (UnityEngine): what is attached to a GameObject,
// and the components that can be enabled and disabled.
namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        // Awake has run; OnEnable has run without a later OnDisable; Start has run.
        internal bool m_Awoken, m_On, m_Started;

        /// <summary>A disabled behaviour gets no Update; turning it on or off sends OnEnable or OnDisable when its object is active.</summary>
        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled == value) return; m_Enabled = value; EngineHost.Sync(this); }
        }
    }
}
