// Stand-in for Unity's physics, plain: every collider is a box in its object's space (a BoxCollider's
// centre and size, a capsule or character controller its height, other colliders the unit box).
// Rays and overlaps test enabled colliders on active scene objects, leaving triggers out (the scripts'
// rays all aim at solid things). No simulation beyond one step a frame that sends OnTriggerEnter.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal virtual Vector3 Center { get { return Vector3.zero; } }
        internal virtual Vector3 Size { get { return Vector3.one; } }

        /// Distance along the ray (direction of length 1) to the box, or -1; a box that holds the
        /// start is missed.
        internal float Intersect(Vector3 origin, Vector3 direction) {
            Quaternion inv = Quaternion.Inverse(transform.rotation);
            Vector3 s = transform.lossyScale;
            Vector3 o = inv * (origin - transform.position), d = inv * direction;
            o = new Vector3(o.x / s.x, o.y / s.y, o.z / s.z);
            d = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
            Vector3 min = Center - Size / 2, max = Center + Size / 2;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++) {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                float lo = i == 0 ? min.x : i == 1 ? min.y : min.z, hi = i == 0 ? max.x : i == 1 ? max.y : max.z;
                if (Math.Abs(di) < 1e-9f) {
                    if (oi < lo || oi > hi) return -1;
                    continue;
                }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
                tmin = Math.Max(tmin, t1);
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return -1;
            }
            return tmin > 1e-4f ? tmin : -1;
        }

        /// The world box around the box's corners.
        internal (Vector3, Vector3) Bounds() {
            Vector3 min = Vector3.one * float.PositiveInfinity, max = Vector3.one * float.NegativeInfinity;
            for (int i = 0; i < 8; i++) {
                Vector3 l = Center + Vector3.Scale(Size / 2, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                Vector3 p = transform.position + transform.rotation * Vector3.Scale(l, transform.lossyScale);
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
            return (min, max);
        }

        internal Vector3 ClosestPoint(Vector3 p) {
            Vector3 s = transform.lossyScale;
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            l = new Vector3(l.x / s.x, l.y / s.y, l.z / s.z);
            Vector3 min = Center - Size / 2, max = Center + Size / 2;
            l = new Vector3(Mathf.Clamp(l.x, min.x, max.x), Mathf.Clamp(l.y, min.y, max.y), Mathf.Clamp(l.z, min.z, max.z));
            return transform.position + transform.rotation * Vector3.Scale(l, s);
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        internal override Vector3 Center { get { return center; } }
        internal override Vector3 Size { get { return size; } }
    }

    public sealed class CapsuleCollider : Collider
    {
        public float height = 2, radius = 0.5f;
        internal override Vector3 Size { get { return new Vector3(2 * radius, height, 2 * radius); } }
    }

    public sealed class CharacterController : Collider
    {
        public float height = 2, radius = 0.5f;
        public bool isGrounded { get; private set; }
        internal override Vector3 Size { get { return new Vector3(2 * radius, height, 2 * radius); } }

        /// Moves the object; walls stop it, and the ground holds it up.
        public void Move(Vector3 motion) {
            Vector3 pos = transform.position;
            Vector3 flat = new Vector3(motion.x, 0, motion.z);
            RaycastHit hit;
            // Walls are found by one ray from the centre along the flat motion, so an obstacle off
            // that line is passed through. Unity sweeps the whole capsule, slides it along walls
            // and lets it climb steps.
            if (flat.sqrMagnitude > 0 && Physics.Raycast(pos, flat.normalized, out hit, flat.magnitude + radius))
                flat = flat.normalized * Math.Max(0, hit.distance - radius);
            pos += flat;
            isGrounded = false;
            if (motion.y <= 0 && Physics.Raycast(pos, Vector3.down, out hit, height / 2 - motion.y)) {
                pos.y = hit.point.y + height / 2;
                isGrounded = true;
            } else pos.y += motion.y;
            transform.position = pos;
        }
    }

    /// A body for the trigger step only: nothing moves it.
    public sealed class Rigidbody : Component
    {
        public bool isKinematic;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
        public Vector3 point { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        static List<Collider> Colliders() {
            List<Collider> list = new List<Collider>();
            foreach (Collider c in Engine.FindAll<Collider>())
                if (c.enabled && !c.isTrigger) list.Add(c);
            return list;
        }

        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Reset() { touching.Clear(); }

        /// The physics step: OnTriggerEnter goes to both objects of each pair of boxes that began to
        /// overlap, where one is a trigger and one has a Rigidbody (not the same one).
        internal static void Step() {
            // No OnTriggerStay or OnTriggerExit is sent when a pair keeps overlapping or stops,
            // unlike Unity.
            List<Collider> all = Engine.FindAll<Collider>().FindAll(c => c.enabled);
            Dictionary<Collider, (Vector3, Vector3)> bounds = new Dictionary<Collider, (Vector3, Vector3)>();
            Dictionary<Collider, Rigidbody> bodies = new Dictionary<Collider, Rigidbody>();
            foreach (Collider c in all) {
                bounds[c] = c.Bounds();
                bodies[c] = c.GetComponentInParent<Rigidbody>();
            }
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++) {
                    Collider a = all[i], b = all[j];
                    if (!(a.isTrigger || b.isTrigger) || bodies[a] == bodies[b]) continue;
                    (Vector3 amin, Vector3 amax) = bounds[a];
                    (Vector3 bmin, Vector3 bmax) = bounds[b];
                    if (amin.x >= bmax.x || bmin.x >= amax.x || amin.y >= bmax.y || bmin.y >= amax.y || amin.z >= bmax.z || bmin.z >= amax.z) continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b))) entered.Add((a, b));
                }
            touching = now;
            foreach ((Collider a, Collider b) in entered) {
                Engine.SendMessage(a.gameObject, "OnTriggerEnter", b);
                Engine.SendMessage(b.gameObject, "OnTriggerEnter", a);
            }
        }

        /// <summary>
        /// Hits come back sorted nearest first, while Unity's RaycastAll gives them in no set
        /// order.
        /// </summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity) {
            Vector3 d = direction.normalized;
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Colliders()) {
                float t = c.Intersect(origin, d);
                if (t >= 0 && t <= maxDistance) hits.Add(new RaycastHit { collider = c, distance = t, point = origin + d * t });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity) {
            RaycastHit[] hits = RaycastAll(origin, direction, maxDistance);
            hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
            return hits.Length > 0;
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity) {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance);
        }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo) {
            return Raycast(start, end - start, out hitInfo, (end - start).magnitude);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius) {
            return Colliders().FindAll(c => (c.ClosestPoint(position) - position).magnitude <= radius).ToArray();
        }
    }
}
