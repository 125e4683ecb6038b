// Stands in for Unity's physics (UnityEngine): Rigidbody, Collider, BoxCollider, SphereCollider,
// Physics.Raycast, RaycastHit, LayerMask, Collision, ContactPoint and ForceMode. Colliders are
// axis-aligned boxes under the lossy scale, rotation ignored; bodies have mass 1 and rest on top
// of colliders without a Rigidbody.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool useGravity = true;
        [SerializeField] bool m_IsKinematic;

        /// <summary>Turning a body kinematic stops it.</summary>
        public bool isKinematic
        {
            get => m_IsKinematic;
            set { if (value) velocity = angularVelocity = Vector3.zero; m_IsKinematic = value; }
        }

        public Vector3 position { get => transform.position; set => transform.position = value; }

        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;

        /// <summary>Changes the velocity at once as the mode says for one fixed step and a mass of 1; a kinematic body ignores it.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic) velocity += mode == ForceMode.Force || mode == ForceMode.Acceleration ? force * Time.fixedDeltaTime : force;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public Vector3 center;

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        // Half the box's size in the world.
        internal virtual Vector3 Extents(Vector3 scale) => Vector3.zero;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override Vector3 Extents(Vector3 s) => new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) / 2;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override Vector3 Extents(Vector3 s) => Vector3.one * radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public struct ContactPoint
    {
        /// <summary>Points from the other collider toward the one that receives the collision.</summary>
        public Vector3 normal { get; internal set; }
    }

    public class Collision
    {
        internal Collision(GameObject gameObject, Vector3 relativeVelocity, Vector3 normal)
        {
            this.gameObject = gameObject;
            this.relativeVelocity = relativeVelocity;
            contacts = new[] { new ContactPoint { normal = normal } };
        }

        /// <summary>The other object.</summary>
        public GameObject gameObject { get; }
        /// <summary>The other body's velocity less this one's.</summary>
        public Vector3 relativeVelocity { get; }
        public ContactPoint[] contacts { get; }
    }

    public struct LayerMask
    {
        // Unity's built-in layers; a name not yet known takes the next free user layer (from 8),
        // so the host names a layer by calling NameToLayer.
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        public static int NameToLayer(string layerName)
        {
            if (!names.Contains(layerName)) names.Add(layerName);
            return names.IndexOf(layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames) mask |= 1 << NameToLayer(n);
            return mask;
        }
    }

    public static class Physics
    {
        const float Gravity = 9.81f, Touch = 1e-3f;
        // Pairs of colliders that touched after the last step.
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) => Raycast(origin, direction, out _, maxDistance, layerMask);

        /// <summary>The nearest non-trigger collider on the mask's layers that the ray enters within maxDistance; one around the origin is not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            var d = direction.normalized;
            foreach (var c in Colliders())
            {
                if (c.isTrigger || (layerMask & 1 << c.gameObject.layer) == 0) continue;
                var (m, h) = Box(c);
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                bool miss = false;
                for (int i = 0; i < 3; i++)
                {
                    float o = Axis(origin, i), v = Axis(d, i), lo = Axis(m, i) - Axis(h, i), hi = Axis(m, i) + Axis(h, i);
                    if (v == 0) { miss |= o < lo || o > hi; continue; }
                    float t1 = (lo - o) / v, t2 = (hi - o) / v;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (miss || near > far || near < 0 || near > maxDistance || hitInfo.collider != null && near >= hitInfo.distance) continue;
                hitInfo = new RaycastHit { collider = c, point = origin + d * near, distance = near };
            }
            return hitInfo.collider != null;
        }

        static float Axis(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;

        // Enabled colliders of active objects in the loaded scene.
        static List<Collider> Colliders()
        {
            var list = new List<Collider>();
            foreach (var c in EngineHost.physics) if (c is Collider k && k.enabled && k.gameObject.Live) list.Add(k);
            return list;
        }

        // One fixed step: bodies move, fall and land; then colliders that started to touch report.
        internal static void Step()
        {
            const float dt = 0.02f;
            var cs = Colliders();
            var bodies = cs.ConvertAll(c => c.attachedRigidbody);
            var boxes = cs.ConvertAll(Box);
            foreach (var b in EngineHost.physics.ToArray())
            {
                if (!(b is Rigidbody body) || body.isKinematic || !body.gameObject.Live) continue;
                var v = body.velocity;
                if (body.useGravity) v.y -= Gravity * dt;
                var move = v * dt;
                // Lands on the highest top that its bottom, above it before, reaches in this step.
                float? lift = null;
                for (int i = 0; i < cs.Count; i++)
                {
                    if (cs[i].isTrigger || bodies[i] != body) continue;
                    var (oc, oh) = boxes[i];
                    float bottom = oc.y - oh.y;
                    for (int j = 0; j < cs.Count; j++)
                    {
                        if (cs[j].isTrigger || bodies[j] != null) continue;
                        var (fc, fh) = boxes[j];
                        float top = fc.y + fh.y;
                        if (Math.Abs(oc.x + move.x - fc.x) < oh.x + fh.x && Math.Abs(oc.z + move.z - fc.z) < oh.z + fh.z && bottom >= top - Touch * 10 && bottom + move.y <= top)
                            lift = Math.Max(lift ?? float.NegativeInfinity, top - bottom);
                    }
                }
                if (lift.HasValue)
                {
                    move.y = lift.Value;
                    float keep = 1 - 5 * dt;
                    v = new Vector3(v.x * keep, 0, v.z * keep);
                }
                body.velocity = v;
                body.transform.position += move;
            }

            boxes = cs.ConvertAll(Box);
            var now = new HashSet<(Collider, Collider)>();
            var started = new List<(Collider, Collider)>();
            for (int i = 0; i < cs.Count; i++)
                for (int j = i + 1; j < cs.Count; j++)
                {
                    Collider a = cs[i], b = cs[j];
                    if (a.isTrigger && b.isTrigger || a.gameObject == b.gameObject || bodies[i] == bodies[j] || !Overlap(boxes[i], boxes[j], out _)) continue;
                    var pair = a.m_Id < b.m_Id ? (a, b) : (b, a);
                    now.Add(pair);
                    if (!touching.Contains(pair)) started.Add(pair);
                }
            touching = now;
            foreach (var (a, b) in started)
            {
                if (a.isTrigger || b.isTrigger)
                {
                    EngineHost.SendTo(a.gameObject, "OnTriggerEnter", b);
                    EngineHost.SendTo(b.gameObject, "OnTriggerEnter", a);
                }
                else
                {
                    EngineHost.SendTo(a.gameObject, "OnCollisionEnter", Hit(a, b));
                    EngineHost.SendTo(b.gameObject, "OnCollisionEnter", Hit(b, a));
                }
            }
        }

        // The collider's box in the world: center and half size.
        static (Vector3, Vector3) Box(Collider c)
        {
            var s = c.transform.lossyScale;
            return (c.transform.position + new Vector3(c.center.x * s.x, c.center.y * s.y, c.center.z * s.z), c.Extents(s));
        }

        // Whether the boxes touch; normal leaves the other box toward self along the axis of least overlap.
        static bool Overlap((Vector3 c, Vector3 h) self, (Vector3 c, Vector3 h) other, out Vector3 normal)
        {
            normal = Vector3.zero;
            float least = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float gap = Axis(self.c, i) - Axis(other.c, i), depth = Axis(self.h, i) + Axis(other.h, i) - Math.Abs(gap);
                if (depth < -Touch) return false;
                if (depth >= least) continue;
                least = depth;
                float s = gap < 0 ? -1 : 1;
                normal = i == 0 ? new Vector3(s, 0, 0) : i == 1 ? new Vector3(0, s, 0) : new Vector3(0, 0, s);
            }
            return true;
        }

        static Collision Hit(Collider self, Collider other)
        {
            Overlap(Box(self), Box(other), out var normal);
            Vector3 Velocity(Collider c) { var r = c.attachedRigidbody; return r != null ? r.velocity : Vector3.zero; }
            return new Collision(other.gameObject, Velocity(other) - Velocity(self), normal);
        }
    }
}
