// Stand-in for Unity's physics, plain: every collider is a box in its object's space (a BoxCollider's
// centre and size, a capsule or character controller its height, other colliders the unit box).
// Rays and overlaps test enabled colliders on active scene objects; there is no simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;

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
            return tmin >= 0 ? tmin : -1;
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
                if (c.enabled) list.Add(c);
            return list;
        }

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
