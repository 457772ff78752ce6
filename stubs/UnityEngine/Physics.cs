// Plain stand-in for the Unity engine's physics: box colliders (axis-aligned), ray casts and trigger enter/exit.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
    }

    // Axis-aligned box in world space.
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public Vector3 extents => size * 0.5f;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;

        // Boxes that only touch do not intersect.
        public bool Intersects(Bounds o)
        {
            // Unity's Bounds.Intersects counts touching boxes as intersecting, and these strict
            // comparisons do not.
            Vector3 a0 = min, a1 = max, b0 = o.min, b1 = o.max;
            return a0.x < b1.x && b0.x < a1.x && a0.y < b1.y && b0.y < a1.y && a0.z < b1.z && b0.z < a1.z;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Bounds bounds => WorldBox();

        /// <summary>
        /// Colliders other than BoxCollider get a zero-size box at the transform's position in this
        /// stub, unlike Unity, where each collider type has its own shape.
        /// </summary>
        internal virtual Bounds WorldBox() => new Bounds(transform.position, Vector3.zero);

        internal bool Live => this && enabled && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        // Rotation is ignored: the box is the scaled size around the scaled centre offset.
        internal override Bounds WorldBox()
        {
            Vector3 s = transform.lossyScale;
            Vector3 d = Vector3.Scale(size, s);
            return new Bounds(transform.position + Vector3.Scale(center, s),
                new Vector3(Math.Abs(d.x), Math.Abs(d.y), Math.Abs(d.z)));
        }
    }

    public static class Physics
    {
        const int IgnoreRaycastLayer = 2;
        static List<(Collider a, Collider b)> touching = new List<(Collider, Collider)>();

        [ModuleInitializer]
        internal static void Hook()
        {
            Host.AfterStart += StepTriggers;
            Host.Resetting += () => touching.Clear();
        }

        // Enabled colliders of active objects in the loaded scenes.
        internal static List<Collider> LiveColliders()
        {
            var list = new List<Collider>();
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (c.Live)
                {
                    list.Add(c);
                }
            }
            return list;
        }

        public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray, out hit, float.PositiveInfinity);

        // Nearest hit; as in Unity, a box that holds the ray's origin is not hit, nor is layer 2 (Ignore Raycast).
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = default;
            bool found = false;
            foreach (var c in LiveColliders())
            {
                if (c.gameObject.layer == IgnoreRaycastLayer || !Enter(ray, c.WorldBox(), out float t))
                {
                    continue;
                }
                if (t <= maxDistance && (!found || t < hit.distance))
                {
                    hit = new RaycastHit { point = ray.origin + ray.direction * t, distance = t, collider = c };
                    found = true;
                }
            }
            return found;
        }

        // Slab test: the distance at which the ray enters the box.
        static bool Enter(Ray ray, Bounds b, out float t)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            Vector3 lo = b.min, hi = b.max;
            t = 0;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i];
                if (Math.Abs(d) < 1e-9f)
                {
                    if (o < lo[i] || o > hi[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[i] - o) / d, t2 = (hi[i] - o) / d;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far)
                {
                    return false;
                }
            }
            t = near;
            return near >= 0;
        }

        // Once a frame: pairs with a trigger that started or stopped overlapping message both objects.
        static void StepTriggers()
        {
            var cs = LiveColliders();
            var now = new List<(Collider a, Collider b)>();
            for (int i = 0; i < cs.Count; i++)
            {
                for (int j = i + 1; j < cs.Count; j++)
                {
                    Collider a = cs[i], b = cs[j];
                    // Any overlapping pair with a trigger counts here, with no Rigidbody needed as
                    // Unity requires, it is checked per frame rather than on Unity's fixed physics
                    // step, and no OnTriggerStay is ever sent.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && a.WorldBox().Intersects(b.WorldBox()))
                    {
                        now.Add((a, b));
                    }
                }
            }
            var before = touching;
            touching = now;
            foreach (var p in now)
            {
                if (!before.Contains(p) && !before.Contains((p.b, p.a)))
                {
                    Send(p, "OnTriggerEnter");
                }
            }
            foreach (var p in before)
            {
                // A collider that was disabled, deactivated or destroyed leaves without a message, as in Unity.
                if (p.a.Live && p.b.Live && !now.Contains(p) && !now.Contains((p.b, p.a)))
                {
                    Send(p, "OnTriggerExit");
                }
            }
        }

        static void Send((Collider a, Collider b) p, string message)
        {
            if (p.a && p.b)
            {
                Host.Message(p.a.gameObject, message, p.b);
            }
            if (p.a && p.b)
            {
                Host.Message(p.b.gameObject, message, p.a);
            }
        }
    }
}
