// Stand-in for Unity's physics (UnityEngine): colliders and rigidbodies as data, sphere-sphere trigger enter/exit.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        /// <summary>
        /// Only MeshCollider overrides this, so every other collider, SphereCollider included,
        /// reports a zero-size box at the transform position; Unity reports the collider's real
        /// world-space box.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        internal Vector3 WorldCenter => transform.TransformPoint(center);
        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
    }

    // World bounds of the MeshFilter's mesh (axis-aligned box around the transformed corners).
    public class MeshCollider : Collider
    {
        public override Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                if (filter == null || filter.sharedMesh == null) return new Bounds(transform.position, Vector3.zero);
                Bounds local = filter.sharedMesh.bounds;
                Bounds world = new Bounds(transform.TransformPoint(local.min), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3(
                        (i & 1) == 0 ? local.min.x : local.max.x,
                        (i & 2) == 0 ? local.min.y : local.max.y,
                        (i & 4) == 0 ? local.min.z : local.max.z);
                    world.Encapsulate(transform.TransformPoint(corner));
                }
                return world;
            }
        }
    }

    // A data holder: forces change the velocities, nothing moves on its own.
    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }

        public void AddForce(Vector3 force, ForceMode mode) => velocity = Change(velocity, force, mode);
        public void AddTorque(Vector3 torque, ForceMode mode) => angularVelocity = Change(angularVelocity, torque, mode);

        Vector3 Change(Vector3 v, Vector3 f, ForceMode mode)
        {
            if (isKinematic) return v;
            switch (mode)
            {
                case ForceMode.Impulse: return v + f / mass;
                case ForceMode.VelocityChange: return v + f;
                // Force and Acceleration are scaled by this frame's Time.deltaTime and change the
                // velocity at once; Unity applies them over the fixed physics step when the
                // simulation runs.
                case ForceMode.Force: return v + f * (Time.deltaTime / mass);
                default: return v + f * Time.deltaTime;
            }
        }
    }

    internal static class Triggers
    {
        static readonly HashSet<(SphereCollider, SphereCollider)> touching = new HashSet<(SphereCollider, SphereCollider)>();

        internal static void Clear() => touching.Clear();

        static bool Usable(SphereCollider c) => !c.isDead && c.enabled && !c.gameObject.isDead && !c.gameObject.isPrefab && c.gameObject.activeInHierarchy;

        // Pairs that start overlapping get OnTriggerEnter, pairs that stop get OnTriggerExit, on both objects.
        // A collider that is gone, disabled or inactive just drops its pairs (no Exit), as in Unity.
        internal static void Step()
        {
            // Unlike Unity, isTrigger and Rigidbody are not checked: any two usable sphere
            // colliders on different objects that overlap get trigger messages. Other collider
            // types never take part, and no OnTriggerStay is sent.
            List<SphereCollider> spheres = new List<SphereCollider>();
            List<(Vector3 center, float radius)> world = new List<(Vector3, float)>();
            foreach (Component c in Engine.components.ToArray())
            {
                if (c is SphereCollider s && Usable(s))
                {
                    spheres.Add(s);
                    world.Add((s.WorldCenter, s.WorldRadius));
                }
            }
            touching.RemoveWhere(p => !Usable(p.Item1) || !Usable(p.Item2));

            HashSet<(SphereCollider, SphereCollider)> now = new HashSet<(SphereCollider, SphereCollider)>();
            for (int i = 0; i < spheres.Count; i++)
            {
                for (int j = i + 1; j < spheres.Count; j++)
                {
                    if (ReferenceEquals(spheres[i].gameObject, spheres[j].gameObject)) continue;
                    float reach = world[i].radius + world[j].radius;
                    if ((world[i].center - world[j].center).sqrMagnitude < reach * reach) now.Add((spheres[i], spheres[j]));
                }
            }
            List<(SphereCollider, SphereCollider)> exited = new List<(SphereCollider, SphereCollider)>();
            List<(SphereCollider, SphereCollider)> entered = new List<(SphereCollider, SphereCollider)>();
            foreach ((SphereCollider, SphereCollider) pair in touching)
            {
                if (!now.Contains(pair)) exited.Add(pair);
            }
            foreach ((SphereCollider, SphereCollider) pair in now)
            {
                if (!touching.Contains(pair)) entered.Add(pair);
            }
            touching.ExceptWith(exited);
            touching.UnionWith(entered);
            foreach ((SphereCollider a, SphereCollider b) in exited) Tell(a, b, "OnTriggerExit");
            foreach ((SphereCollider a, SphereCollider b) in entered) Tell(a, b, "OnTriggerEnter");
        }

        static void Tell(SphereCollider a, SphereCollider b, string message)
        {
            Send(a.gameObject, b, message);
            Send(b.gameObject, a, message);
        }

        // Unity sends trigger messages to disabled behaviours too; the object must still be there and active.
        static void Send(GameObject go, Collider other, string message)
        {
            if (go.isDead || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour && !c.isDead) Engine.Message(c, message, other);
            }
        }
    }
}
