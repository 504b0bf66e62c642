// Stand-in for Unity's UnityEngine API: colliders, ray casts against their bounds and trigger messages from overlaps.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public virtual Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>
        /// Rotation is ignored here, unlike Unity, whose bounds enclose the rotated box, so a
        /// rotated collider gives a different box.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                var s = Vector3.Scale(size, transform.lossyScale);
                return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    public sealed class Rigidbody : Component { }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
    }

    [Serializable]
    public struct LayerMask
    {
        [SerializeField] private int m_Mask;

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int mask) => new LayerMask { m_Mask = mask };
    }

    public static class Physics
    {
        private static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        private static IEnumerable<Collider> Live(int layerMask) =>
            Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float best = float.PositiveInfinity;
            foreach (var c in Live(layerMask))
            {
                // Triggers are always skipped and only the bounds are tested; Unity tests the true
                // shape and by default also hits triggers.
                if (!c.isTrigger && c.bounds.IntersectRay(ray, out var d) && d <= maxDistance && d < best)
                {
                    best = d;
                    hitInfo = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) };
                }
            }
            return hitInfo.collider != null;
        }

        /// <summary>Sends OnTriggerEnter/Stay/Exit to the scripts of overlapping colliders when one of them is a trigger.</summary>
        internal static void Simulate()
        {
            var all = Live(-1).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++)
            {
                for (int j = i + 1; j < all.Length; j++)
                {
                    var a = all[i];
                    var b = all[j];
                    // No Rigidbody is needed here; Unity sends trigger messages only when at least
                    // one of the two colliders has one.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && a.bounds.Intersects(b.bounds)) now.Add((a, b));
                }
            }
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToArray()) Send(pair, "OnTriggerExit");
            foreach (var pair in now) Send(pair, touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            touching.Clear();
            touching.UnionWith(now);
        }

        private static void Send((Collider a, Collider b) pair, string message)
        {
            if (pair.a == null || pair.b == null) return;
            foreach (var s in pair.a.GetComponents<MonoBehaviour>()) if (s.isActiveAndEnabled) Lifecycle.Call(s, message, pair.b);
            foreach (var s in pair.b.GetComponents<MonoBehaviour>()) if (s.isActiveAndEnabled) Lifecycle.Call(s, message, pair.a);
        }

        internal static void Reset() => touching.Clear();
    }
}
