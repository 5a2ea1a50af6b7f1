// Stand-in for the Unity engine (UnityEngine): the engine stand-in's physics — Rigidbody, Collider,
// BoxCollider, SphereCollider, ForceMode, Bounds and the physics step. Unity's documented behaviour, only what
// the game calls. Bodies move by their velocity and gravity; colliders do not push each other apart, they only
// raise the trigger messages (OnTriggerEnter).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    /// <summary>An axis-aligned box in world space.</summary>
    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }

        public Vector3 center { get; set; }
        public Vector3 extents { get; set; }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }

        public bool Intersects(Bounds other)
        {
            Vector3 lo = min, hi = max, olo = other.min, ohi = other.max;
            return lo.x <= ohi.x && hi.x >= olo.x && lo.y <= ohi.y && hi.y >= olo.y && lo.z <= ohi.z && hi.z >= olo.z;
        }

        public Vector3 ClosestPoint(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            return new Vector3(Mathf.Clamp(point.x, lo.x, hi.x), Mathf.Clamp(point.y, lo.y, hi.y), Mathf.Clamp(point.z, lo.z, hi.z));
        }

        public float SqrDistance(Vector3 point) { return Vector3.SqrMagnitude(ClosestPoint(point) - point); }

        public override string ToString() { return "Center: " + center + ", Extents: " + extents; }
    }

    /// <summary>
    /// Mass 1 by default. Non-kinematic bodies fall by Physics.gravity and move by their velocity at each physics
    /// step; forces added between steps change the velocity at the next one. Kinematic bodies move only by
    /// MovePosition and position.
    /// </summary>
    public class Rigidbody : Component
    {
        internal static readonly List<Rigidbody> All = new List<Rigidbody>();

        private bool kinematic;
        [NonSerialized] private Vector3 pendingVelocityChange;
        [NonSerialized] private Vector3 pendingAcceleration;
        [NonSerialized] private Vector3? pendingPosition;

        public Rigidbody() { All.Add(this); }

        public float mass { get; set; } = 1f;
        public bool useGravity { get; set; } = true;
        [field: NonSerialized] public Vector3 velocity { get; set; }
        [field: NonSerialized] public Vector3 angularVelocity { get; set; }

        /// <summary>A body made kinematic stops: its velocities are zero.</summary>
        public bool isKinematic
        {
            get { return kinematic; }
            set
            {
                if (value && !kinematic)
                {
                    velocity = Vector3.zero;
                    angularVelocity = Vector3.zero;
                    pendingVelocityChange = pendingAcceleration = Vector3.zero;
                }
                kinematic = value;
            }
        }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; pendingPosition = null; }
        }

        /// <summary>Moves the body to position at the next physics step.</summary>
        public void MovePosition(Vector3 position) { pendingPosition = position; }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

        /// <summary>Force and Acceleration act over the next step; Impulse and VelocityChange at once. No effect on a kinematic body.</summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (kinematic) { return; }
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: pendingAcceleration += force / m; break;
                case ForceMode.Acceleration: pendingAcceleration += force; break;
                case ForceMode.Impulse: pendingVelocityChange += force / m; break;
                case ForceMode.VelocityChange: pendingVelocityChange += force; break;
            }
        }

        internal void Integrate(float dt)
        {
            if (pendingPosition.HasValue)
            {
                transform.position = pendingPosition.Value;
                pendingPosition = null;
            }
            if (kinematic) { return; }
            velocity += pendingVelocityChange + pendingAcceleration * dt + (useGravity ? Physics.gravity * dt : Vector3.zero);
            pendingVelocityChange = pendingAcceleration = Vector3.zero;
            if (velocity != Vector3.zero) { transform.position += velocity * dt; }
            float speed = angularVelocity.magnitude;
            if (speed > 0f)
            {
                transform.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, angularVelocity / speed) * transform.rotation;
            }
        }
    }

    public abstract class Collider : Component
    {
        internal static readonly List<Collider> All = new List<Collider>();

        protected Collider() { All.Add(this); }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The Rigidbody on this object or the nearest parent, which the collider moves with.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
                    if (body != null) { return body; }
                }
                return null;
            }
        }

        internal abstract Bounds WorldBounds();

        internal bool Overlaps(Collider other)
        {
            if (this is SphereCollider a && other is SphereCollider b)
            {
                a.WorldSphere(out Vector3 ca, out float ra);
                b.WorldSphere(out Vector3 cb, out float rb);
                return Vector3.SqrMagnitude(ca - cb) <= (ra + rb) * (ra + rb);
            }
            if (this is SphereCollider sphere) { return sphere.OverlapsBox(other.WorldBounds()); }
            if (other is SphereCollider otherSphere) { return otherSphere.OverlapsBox(WorldBounds()); }
            return WorldBounds().Intersects(other.WorldBounds());
        }
    }

    /// <summary>Its world box is the axis-aligned box around the rotated, scaled box.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds WorldBounds()
        {
            Vector3 half = Vector3.Scale(size * 0.5f, transform.lossyScale);
            Quaternion r = transform.rotation;
            Vector3 ax = r * new Vector3(half.x, 0f, 0f), ay = r * new Vector3(0f, half.y, 0f), az = r * new Vector3(0f, 0f, half.z);
            Vector3 extents = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return new Bounds(transform.TransformPoint(center), extents * 2f);
        }
    }

    /// <summary>Its world radius is radius times the largest scale of the object, as in Unity.</summary>
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        internal void WorldSphere(out Vector3 worldCenter, out float worldRadius)
        {
            Vector3 s = transform.lossyScale;
            worldCenter = transform.TransformPoint(center);
            worldRadius = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
        }

        internal bool OverlapsBox(Bounds box)
        {
            WorldSphere(out Vector3 c, out float r);
            return box.SqrDistance(c) <= r * r;
        }

        internal override Bounds WorldBounds()
        {
            WorldSphere(out Vector3 c, out float r);
            return new Bounds(c, Vector3.one * (2f * r));
        }
    }

    /// <summary>
    /// The physics step, after each FixedUpdate: animators with a controller advance (see Animator), bodies move,
    /// then OnTriggerEnter(Collider other) goes once, on entering, to the MonoBehaviours of both sides of each
    /// newly overlapping pair where one collider is a trigger and one moves with a Rigidbody (kinematic or not).
    /// As in Unity, the message also reaches the Rigidbody's object when the collider is on a child, and
    /// disabled MonoBehaviours get it too. Only enabled colliders on active objects count.
    /// </summary>
    public static partial class Physics
    {
        private sealed class PairComparer : IEqualityComparer<(Collider, Collider)>
        {
            public bool Equals((Collider, Collider) a, (Collider, Collider) b) { return ReferenceEquals(a.Item1, b.Item1) && ReferenceEquals(a.Item2, b.Item2); }
            public int GetHashCode((Collider, Collider) p) { return HashCode.Combine(RuntimeHelpers.GetHashCode(p.Item1), RuntimeHelpers.GetHashCode(p.Item2)); }
        }

        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>(new PairComparer());

        static partial void StepBodies(float dt)
        {
            Animator.StepAll(dt);
            Rigidbody.All.RemoveAll(b => b.destroyed);
            foreach (Rigidbody body in Rigidbody.All.ToArray())
            {
                if (!body.destroyed && body.owner != null && body.gameObject.activeInHierarchy) { body.Integrate(dt); }
            }
            FindTriggers();
        }

        private static bool Counts(Collider c) { return !c.destroyed && c.owner != null && c.enabled && c.gameObject.activeInHierarchy; }

        private static void FindTriggers()
        {
            Collider.All.RemoveAll(c => c.destroyed);
            Collider[] live = Collider.All.Where(Counts).ToArray();
            Rigidbody[] bodies = live.Select(c => c.attachedRigidbody).ToArray();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>(new PairComparer());
            List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
            for (int i = 0; i < live.Length; i++)
            {
                for (int j = i + 1; j < live.Length; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (!a.isTrigger && !b.isTrigger) { continue; }
                    if (bodies[i] == null && bodies[j] == null) { continue; }
                    if (bodies[i] != null && ReferenceEquals(bodies[i], bodies[j])) { continue; }
                    if (!a.Overlaps(b)) { continue; }
                    now.Add((a, b));
                    if (!touching.Contains((a, b))) { entered.Add((a, b)); }
                }
            }
            touching = now;
            foreach (var (a, b) in entered)
            {
                if (Counts(a) && Counts(b)) { SendTrigger(a, "OnTriggerEnter", b); }
                if (Counts(a) && Counts(b)) { SendTrigger(b, "OnTriggerEnter", a); }
            }
        }

        /// <summary>Sends message(other) to the MonoBehaviours on the collider's object, and on its Rigidbody's if that is another.</summary>
        internal static void SendTrigger(Collider collider, string message, Collider other)
        {
            GameObject own = collider.gameObject;
            Rigidbody body = collider.attachedRigidbody;
            SendTo(own, message, other);
            if (body != null && body.gameObject != own) { SendTo(body.gameObject, message, other); }
        }

        private static void SendTo(GameObject go, string message, Collider other)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour && !c.destroyed) { Engine.Send(c, message, other); }
            }
        }
    }
}
