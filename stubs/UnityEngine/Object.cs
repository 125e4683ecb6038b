// Stands in for Unity's Object (UnityEngine): the base of everything the engine holds, with
// Unity's null semantics (a m_Destroyed object equals null), Instantiate, Destroy and FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        internal readonly int m_Id = ++lastId;
        internal bool m_Destroyed;
        string objectName = "";

        public string name
        {
            get => this is Component c ? c.gameObject.name : objectName;
            set { if (this is Component c) c.gameObject.name = value; else objectName = value; }
        }

        public static implicit operator bool(Object o) => !(o is null) && !o.m_Destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (a is null) return b is null || b.m_Destroyed;
            if (b is null) return a.m_Destroyed;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => (other == null || other is Object) && this == (Object)other;

        public override int GetHashCode() => m_Id;

        /// <summary>A copy of original placed as a root with the original's world pose.</summary>
        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, true);

        /// <summary>A copy of original under parent, keeping the original's local pose.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object => Clone(original, parent, instantiateInWorldSpace);

        /// <summary>Destroys obj at the end of the frame, or at the end of the first frame t seconds (scaled time) later.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj != null) EngineHost.destroys.Add((obj, Time.now + t));
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        /// <summary>The first component of the type on an active scene object; assets are never found.</summary>
        public static Object FindObjectOfType(Type type)
        {
            foreach (var go in EngineHost.objects)
                if (go.activeInHierarchy && !go.IsAsset)
                    foreach (var c in go.components)
                        if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        // Clones a whole hierarchy (or a ScriptableObject): new objects and components first, then
        // the serialized fields with references into the copy pointed at the clones; the clone
        // wakes once placed.
        static T Clone<T>(T original, Transform parent, bool world) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            if (original is ScriptableObject so)
            {
                var copy = ScriptableObject.CreateInstance(so.GetType());
                map[so] = copy;
                CopyFields(so, copy, map);
                copy.name = so.name + "(Clone)";
                return (T)(Object)copy;
            }
            var source = original is Component k ? k.gameObject : (GameObject)(Object)original;
            var root = CloneTree(source, map);
            foreach (var pair in map)
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            root.name = source.name + "(Clone)";
            var t = root.transform;
            if (world)
            {
                t.localPosition = source.transform.position;
                t.localRotation = source.transform.rotation;
                t.localScale = source.transform.lossyScale;
            }
            if (parent != null) t.SetParent(parent, world);
            EngineHost.Sync(root);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { activeSelf = source.activeSelf, tag = source.tag, layer = source.layer };
            map[source] = copy;
            foreach (var c in source.components) map[c] = c is Transform && !(c is RectTransform) ? copy.transform : copy.Attach(c.GetType());
            foreach (var child in source.transform.children) CloneTree(child.gameObject, map).transform.Attach(copy.transform);
            return copy;
        }

        // Copies the fields Unity serializes: public or [SerializeField], not static, const,
        // readonly or [NonSerialized]. Others keep their initializers.
        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (var t = source.GetType(); t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && CopyValue(f.GetValue(source), map, out var v))
                        f.SetValue(target, v);
        }

        // Objects are remapped into the copy; arrays, lists and [Serializable] classes of the game
        // are copied deeply; values are copied; anything else is not serialized (false).
        static bool CopyValue(object value, Dictionary<Object, Object> map, out object copy)
        {
            copy = value;
            switch (value)
            {
                case null: case string _: case ValueType _: return true;
                case Object o: copy = map.TryGetValue(o, out var m) ? m : o; return true;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) { CopyValue(a.GetValue(i), map, out var e); array.SetValue(e, i); }
                    copy = array;
                    return true;
            }
            var type = value.GetType();
            if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var result = (IList)Activator.CreateInstance(type);
                foreach (var item in list) { CopyValue(item, map, out var e); result.Add(e); }
                copy = result;
                return true;
            }
            if (!type.IsDefined(typeof(SerializableAttribute), false) || type.Assembly == typeof(object).Assembly || value is Delegate) return false;
            copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, copy, map);
            return true;
        }
    }
}
