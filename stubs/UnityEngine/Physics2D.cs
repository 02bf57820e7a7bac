// Stand-in for Unity's 2D physics: just what the game needs. Rigidbody2D bodies are integrated once per fixed
// step (gravity, forces, impulses, angular drag, torque) and move their transforms; BoxCollider2Ds are
// (possibly rotated) boxes used by Physics2D.Raycast and by the trigger messages OnTriggerEnter2D/OnTriggerExit2D,
// which are sent when a pair of colliders (one a trigger, one on a rigidbody) starts or stops overlapping.
// No contact resolution: solid colliders never push each other, nothing sleeps, there are no joints.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>How a force passed to Rigidbody2D.AddForce/AddTorque is applied.</summary>
    public enum ForceMode2D
    {
        /// <summary>A force (or torque) applied over the next simulation step, scaled by the step's duration.</summary>
        Force = 0,
        /// <summary>An instant change of momentum: velocity += impulse / mass.</summary>
        Impulse = 1,
    }

    /// <summary>A body moved by the 2D physics. It drives the transform of its game object.</summary>
    public sealed class Rigidbody2D : Component
    {
        [NonSerialized] Vector2 _velocity;
        [NonSerialized] float _angularVelocity;
        float _angularDrag = 0.05f;
        float _gravityScale = 1f;
        float _inertia;
        bool _inertiaSet;

        // Forces and torques applied with ForceMode2D.Force, used by the next simulation step then cleared.
        [NonSerialized] internal Vector2 pendingForce;
        [NonSerialized] internal float pendingTorque;

        /// <summary>Linear velocity in world units per second.</summary>
        public Vector2 velocity { get { return _velocity; } set { _velocity = value; } }

        /// <summary>Angular velocity in degrees per second (positive = counter-clockwise).</summary>
        public float angularVelocity { get { return _angularVelocity; } set { _angularVelocity = value; } }

        /// <summary>Angular drag coefficient (default 0.05, as in Unity).</summary>
        public float angularDrag { get { return _angularDrag; } set { _angularDrag = Math.Max(0f, value); } }

        /// <summary>Multiplier of Physics2D.gravity for this body (default 1).</summary>
        public float gravityScale { get { return _gravityScale; } set { _gravityScale = value; } }

        /// <summary>
        /// Rotational inertia used by torques (mass 1). Not computed from the colliders: it is 1 unless set.
        /// </summary>
        public float inertia
        {
            get { return _inertiaSet ? _inertia : 1f; }
            set { _inertia = Math.Max(0.0001f, value); _inertiaSet = true; }
        }

        public void AddForce(Vector2 force)
        {
            AddForce(force, ForceMode2D.Force);
        }

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (mode == ForceMode2D.Impulse)
                _velocity = _velocity + force;
            else
                pendingForce = pendingForce + force;
        }

        /// <summary>Torque in N·m (radians); the resulting change of angularVelocity is converted to degrees.</summary>
        public void AddTorque(float torque, ForceMode2D mode)
        {
            if (mode == ForceMode2D.Impulse)
                _angularVelocity += torque / inertia * Mathf.Rad2Deg;
            else
                pendingTorque += torque;
        }

        // One integration step (semi-implicit Euler with Box2D-style angular drag), then the transform follows the body.
        internal void Integrate(float dt)
        {
            Vector2 v = _velocity;
            Vector2 g = Physics2D.gravity;
            v.x += (g.x * _gravityScale + pendingForce.x) * dt;
            v.y += (g.y * _gravityScale + pendingForce.y) * dt;

            float w = _angularVelocity + pendingTorque / inertia * Mathf.Rad2Deg * dt;
            w *= 1f / (1f + dt * _angularDrag);

            _velocity = v;
            _angularVelocity = w;
            pendingForce = Vector2.zero;
            pendingTorque = 0f;

            Transform t = transform;
            if (v.x != 0f || v.y != 0f)
            {
                Vector3 p = t.position;
                t.position = new Vector3(p.x + v.x * dt, p.y + v.y * dt, p.z);
            }
            if (w != 0f)
            {
                // Rotate about the world z axis.
                double half = w * dt * Math.PI / 360.0;
                var turn = new Quaternion(0f, 0f, (float)Math.Sin(half), (float)Math.Cos(half));
                t.rotation = turn * t.rotation;
            }
        }
    }

    /// <summary>Base of the 2D colliders. Only BoxCollider2D has a shape in this stand-in.</summary>
    public class Collider2D : Behaviour
    {
        bool _isTrigger;

        /// <summary>A trigger reports overlaps (OnTriggerEnter2D/Exit2D) instead of colliding.</summary>
        public bool isTrigger { get { return _isTrigger; } set { _isTrigger = value; } }

        /// <summary>The Rigidbody2D on this game object or the nearest parent that has one (null if none).</summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                if ((object)gameObject == null) return null;
                for (Transform t = transform; (object)t != null; t = t.parent)
                {
                    var body = t.gameObject.GetComponent<Rigidbody2D>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        /// <summary>
        /// World-space axis-aligned bounding box of the shape (z: the transform's z, no depth). Empty (zero)
        /// when the collider is disabled or its game object is inactive, as in Unity.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Physics2D.Box box;
                if (!Physics2D.IsLive(this) || !TryGetBox(out box))
                    return new Bounds(Vector3.zero, Vector3.zero);
                double ex = Math.Abs(box.e1x) + Math.Abs(box.e2x);
                double ey = Math.Abs(box.e1y) + Math.Abs(box.e2y);
                return new Bounds(new Vector3((float)box.cx, (float)box.cy, transform.position.z),
                                  new Vector3((float)(2 * ex), (float)(2 * ey), 0f));
            }
        }

        // The world shape as a parallelogram (a rotated, scaled box). False if the collider has no shape.
        internal virtual bool TryGetBox(out Physics2D.Box box)
        {
            box = default(Physics2D.Box);
            return false;
        }
    }

    /// <summary>A rectangle collider: size (default 1×1) around the transform's origin, scaled and rotated with it.</summary>
    public class BoxCollider2D : Collider2D
    {
        Vector2 _size = new Vector2(1f, 1f);

        public Vector2 size { get { return _size; } set { _size = value; } }

        internal override bool TryGetBox(out Physics2D.Box box)
        {
            Transform t = transform;
            Vector3 p = t.position;
            Quaternion q = t.rotation;
            Vector3 s = t.lossyScale;
            // Half edges, scaled, then rotated by the full world rotation and projected on xy.
            Vector3 e1 = q * new Vector3(_size.x * s.x * 0.5f, 0f, 0f);
            Vector3 e2 = q * new Vector3(0f, _size.y * s.y * 0.5f, 0f);
            box = new Physics2D.Box(p.x, p.y, e1.x, e1.y, e2.x, e2.y);
            return !box.Degenerate;
        }
    }

    /// <summary>What Physics2D.Raycast found. Converts to false when nothing was hit.</summary>
    public struct RaycastHit2D
    {
        Collider2D _collider;

        internal RaycastHit2D(Collider2D collider)
        {
            _collider = collider;
        }

        public Collider2D collider { get { return _collider; } }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return (object)hit._collider != null;
        }
    }

    /// <summary>Global settings and queries of the 2D physics, and the step the frame loop runs.</summary>
    public static class Physics2D
    {
        /// <summary>Acceleration applied to every body, times its gravityScale (Unity's default).</summary>
        internal static readonly Vector2 gravity = new Vector2(0f, -9.81f);

        // Pairs of colliders that overlapped at the end of the last step.
        static HashSet<Pair> s_overlaps = new HashSet<Pair>();

        // No registry of its own: bodies and colliders are found by walking the core's list of live game objects
        // (StandIn.gameObjects, in creation order). Only active game objects are looked at; prefabs kept inactive
        // and destroyed objects (removed from that list) are never simulated or hit.
        static List<T> Collect<T>(bool enabledOnly) where T : Component
        {
            var into = new List<T>();
            foreach (var go in StandIn.gameObjects)
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components)
                {
                    T found = c as T;
                    if (found == null || c.destroyed) continue;
                    if (enabledOnly && c is Behaviour b && !b.enabled) continue;
                    into.Add(found);
                }
            }
            return into;
        }

        /// <summary>Forget every overlap.</summary>
        internal static void Reset()
        {
            s_overlaps.Clear();
        }

        static bool Dead(Component c)
        {
            return (object)c == null || c.destroyed || (object)c.gameObject == null || c.gameObject.destroyed;
        }

        internal static bool IsLive(Collider2D c)
        {
            return !Dead(c) && c.enabled && c.gameObject.activeInHierarchy;
        }

        static bool IsLive(Rigidbody2D b)
        {
            return !Dead(b) && b.gameObject.activeInHierarchy;
        }

        /// <summary>
        /// Advance the simulation by one step: integrate every active body, then send the trigger messages
        /// for overlaps that began or ended. Returns true (the step ran).
        /// </summary>
        public static bool Simulate(float step)
        {
            if (!(step > 0f)) return false;

            foreach (var body in Collect<Rigidbody2D>(false))
            {
                if (IsLive(body)) body.Integrate(step);
            }

            UpdateTriggers();
            return true;
        }

        struct Shape
        {
            public Collider2D collider;
            public Rigidbody2D body;
            public Box box;
        }

        static void UpdateTriggers()
        {
            var shapes = new List<Shape>();
            foreach (var c in Collect<Collider2D>(true))
            {
                Box box;
                if (IsLive(c) && c.TryGetBox(out box))
                {
                    var body = c.attachedRigidbody;
                    if (body != null && !IsLive(body)) body = null;
                    shapes.Add(new Shape { collider = c, body = body, box = box });
                }
            }

            var now = new HashSet<Pair>();
            for (int i = 0; i < shapes.Count; i++)
            {
                for (int j = i + 1; j < shapes.Count; j++)
                {
                    Shape a = shapes[i], b = shapes[j];
                    if (!a.collider.isTrigger && !b.collider.isTrigger) continue;
                    if ((object)a.body == null && (object)b.body == null) continue;
                    if ((object)a.body == (object)b.body) continue;
                    if ((object)a.collider.gameObject == (object)b.collider.gameObject) continue;
                    if (Box.Overlap(a.box, b.box)) now.Add(new Pair(a.collider, b.collider));
                }
            }

            var previous = s_overlaps;
            s_overlaps = now;

            // Ended overlaps first (the survivor of a destroyed/disabled collider is told too), then new ones.
            foreach (var pair in previous)
            {
                if (now.Contains(pair)) continue;
                Send(pair.a, "OnTriggerExit2D", pair.b);
                Send(pair.b, "OnTriggerExit2D", pair.a);
            }
            foreach (var pair in now)
            {
                if (previous.Contains(pair)) continue;
                Send(pair.a, "OnTriggerEnter2D", pair.b);
                Send(pair.b, "OnTriggerEnter2D", pair.a);
            }
        }

        // A trigger message goes to the collider's game object and, if different, to its rigidbody's game
        // object; nothing is sent to an object that is destroyed or inactive.
        static void Send(Collider2D to, string message, Collider2D other)
        {
            if (Dead(to) || !to.gameObject.activeInHierarchy) return;
            GameObject go = to.gameObject;
            Messages.SendToGameObject(go, message, other);
            var body = to.attachedRigidbody;
            if (body != null && (object)body.gameObject != (object)go && !Dead(body) && body.gameObject.activeInHierarchy)
                Messages.SendToGameObject(body.gameObject, message, other);
        }

        // Unordered pair of colliders compared by reference (a destroyed Unity object must not equal another).
        struct Pair : IEquatable<Pair>
        {
            public readonly Collider2D a, b;
            public Pair(Collider2D a, Collider2D b) { this.a = a; this.b = b; }
            public bool Equals(Pair o)
            {
                return (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a));
            }
            public override bool Equals(object o) { return o is Pair p && Equals(p); }
            public override int GetHashCode() { return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b); }
        }

        /// <summary>A world-space box: centre plus two half-edge vectors (a parallelogram in general).</summary>
        internal struct Box
        {
            public readonly double cx, cy, e1x, e1y, e2x, e2y;
            readonly double det;

            public Box(double cx, double cy, double e1x, double e1y, double e2x, double e2y)
            {
                this.cx = cx; this.cy = cy;
                this.e1x = e1x; this.e1y = e1y;
                this.e2x = e2x; this.e2y = e2y;
                det = e1x * e2y - e2x * e1y;
            }

            public bool Degenerate
            {
                get
                {
                    double scale = (Math.Abs(e1x) + Math.Abs(e1y)) * (Math.Abs(e2x) + Math.Abs(e2y));
                    return !(Math.Abs(det) > 1e-12 * Math.Max(scale, 1e-30)) || double.IsNaN(det) || double.IsInfinity(det);
                }
            }

            // World vector → local coordinates where the box is [-1,1]².
            public void VectorToLocal(double x, double y, out double lx, out double ly)
            {
                lx = (x * e2y - y * e2x) / det;
                ly = (e1x * y - e1y * x) / det;
            }

            // Half-width of the box's projection on the axis (nx, ny).
            public double Radius(double nx, double ny)
            {
                return Math.Abs(e1x * nx + e1y * ny) + Math.Abs(e2x * nx + e2y * ny);
            }

            // Separating axis test: the candidate axes are the normals of both boxes' edges.
            public static bool Overlap(Box a, Box b)
            {
                double dx = b.cx - a.cx, dy = b.cy - a.cy;
                return !Separates(a, b, -a.e1y, a.e1x, dx, dy)
                    && !Separates(a, b, -a.e2y, a.e2x, dx, dy)
                    && !Separates(a, b, -b.e1y, b.e1x, dx, dy)
                    && !Separates(a, b, -b.e2y, b.e2x, dx, dy);
            }

            static bool Separates(Box a, Box b, double nx, double ny, double dx, double dy)
            {
                if (nx == 0 && ny == 0) return false;
                double distance = Math.Abs(dx * nx + dy * ny);
                return distance > a.Radius(nx, ny) + b.Radius(nx, ny);
            }
        }

        /// <summary>
        /// The nearest collider (of an active game object whose layer is in layerMask) that the ray meets within
        /// distance; triggers count. A ray starting inside a collider hits it at distance 0.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            double len = Math.Sqrt((double)direction.x * direction.x + (double)direction.y * direction.y);
            if (!(len > 0) || double.IsInfinity(len)) return default(RaycastHit2D);
            double dx = direction.x / len, dy = direction.y / len;
            double maxDistance = float.IsNaN(distance) ? 0 : Math.Max(0.0, distance);

            Collider2D best = null;
            double bestT = double.PositiveInfinity;
            foreach (var c in Collect<Collider2D>(true))
            {
                if (!IsLive(c)) continue;
                if ((layerMask & (1 << (c.gameObject.layer & 31))) == 0) continue;
                Box box;
                if (!c.TryGetBox(out box)) continue;

                double t;
                if (!RayBox(box, origin.x, origin.y, dx, dy, out t)) continue;
                if (t > maxDistance || t >= bestT) continue;
                best = c;
                bestT = t;
            }

            return new RaycastHit2D(best);
        }

        // Ray (unit direction) against a box: the ray is taken into the box's frame ([-1,1]², an affine map that
        // keeps the ray parameter) and clipped by the two slabs. Outputs the entry distance.
        static bool RayBox(Box box, double ox, double oy, double dx, double dy, out double t)
        {
            t = 0;
            double lox, loy, ldx, ldy;
            box.VectorToLocal(ox - box.cx, oy - box.cy, out lox, out loy);
            box.VectorToLocal(dx, dy, out ldx, out ldy);

            if (Math.Abs(lox) <= 1.0 && Math.Abs(loy) <= 1.0)
                return true;

            double tMin = double.NegativeInfinity, tMax = double.PositiveInfinity;
            for (int i = 0; i < 2; i++)
            {
                double o = i == 0 ? lox : loy;
                double d = i == 0 ? ldx : ldy;
                if (Math.Abs(d) < 1e-15)
                {
                    if (Math.Abs(o) > 1.0) return false;
                    continue;
                }
                double t1 = (-1.0 - o) / d, t2 = (1.0 - o) / d;
                if (t1 > t2) { double tmp = t1; t1 = t2; t2 = tmp; }
                if (t1 > tMin) tMin = t1;
                if (t2 < tMax) tMax = t2;
                if (tMin > tMax) return false;
            }
            if (double.IsNegativeInfinity(tMin) || tMax < 0 || tMin < 0) return false;
            t = tMin;
            return true;
        }
    }
}
