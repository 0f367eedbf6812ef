// Stand-in for Unity: colliders, raycasts, trigger events and the character controller.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class Collider : Component {
        public bool isTrigger { get; set; }

        internal virtual void Bounds(out Vector3 min, out Vector3 max) { min = max = transform.position; }
        internal virtual bool Raycast(Ray ray, out float distance) { distance = 0; return false; }
        internal bool Live { get { return !destroyed && gameObject.activeInHierarchy; } }

        // An oriented box of this size around a local centre, in this collider's transform.
        internal void BoxBounds(Vector3 centre, Vector3 size, out Vector3 min, out Vector3 max) {
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            max = -min;
            for (int i = 0; i < 8; i++) {
                Vector3 corner = centre + new Vector3((i & 1) == 0 ? -size.x / 2 : size.x / 2, (i & 2) == 0 ? -size.y / 2 : size.y / 2, (i & 4) == 0 ? -size.z / 2 : size.z / 2);
                Vector3 p = transform.TransformPoint(corner);
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
        }

        // A ray against a box of this size in local space; no hit from inside, as in Unity.
        internal bool BoxRaycast(Ray ray, Vector3 size, Quaternion rotation, Vector3 scale, out float distance) {
            Quaternion inverse = rotation.Inverse();
            Vector3 o = inverse * (ray.origin - transform.position), d = inverse * ray.direction;
            float[] origin = { o.x / scale.x, o.y / scale.y, o.z / scale.z }, dir = { d.x / scale.x, d.y / scale.y, d.z / scale.z };
            float[] half = { size.x / 2, size.y / 2, size.z / 2 };
            float near = float.MinValue, far = float.MaxValue;
            distance = 0;
            for (int i = 0; i < 3; i++) {
                if (Math.Abs(dir[i]) < 1e-9f) {
                    if (Math.Abs(origin[i]) > half[i]) {
                        return false;
                    }
                    continue;
                }
                float t1 = (-half[i] - origin[i]) / dir[i], t2 = (half[i] - origin[i]) / dir[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            return near <= far && near >= 0;
        }
    }

    public class BoxCollider : Collider {
        public Vector3 size { get; set; } = new Vector3(1, 1, 1);

        internal override void Bounds(out Vector3 min, out Vector3 max) { BoxBounds(Vector3.zero, size, out min, out max); }
        internal override bool Raycast(Ray ray, out float distance) {
            return BoxRaycast(ray, size, transform.rotation, transform.lossyScale, out distance);
        }
    }

    public class MeshCollider : Collider {
        public Mesh sharedMesh { get; set; }

        internal override void Bounds(out Vector3 min, out Vector3 max) {
            sharedMesh.Bounds(out Vector3 lo, out Vector3 hi);
            BoxBounds((lo + hi) / 2, hi - lo, out min, out max);
        }
        internal override bool Raycast(Ray ray, out float distance) {
            distance = float.MaxValue;
            Vector3[] v = sharedMesh.verticesArray;
            int[] tris = sharedMesh.trianglesArray;
            Vector3[] world = new Vector3[v.Length];
            for (int i = 0; i < v.Length; i++) {
                world[i] = transform.TransformPoint(v[i]);
            }
            for (int i = 0; i + 2 < tris.Length; i += 3) {
                if (Triangle(ray, world[tris[i]], world[tris[i + 1]], world[tris[i + 2]], out float t) && t < distance) {
                    distance = t;
                }
            }
            return distance < float.MaxValue;
        }

        /// <summary>
        /// Both faces of a triangle are hit in this stub, unlike Unity, where raycasts skip mesh
        /// back faces by default.
        /// </summary>
        static bool Triangle(Ray ray, Vector3 a, Vector3 b, Vector3 c, out float t) {
            t = 0;
            Vector3 e1 = b - a, e2 = c - a, p = Vector3.Cross(ray.direction, e2);
            float det = Vector3.Dot(e1, p);
            if (Math.Abs(det) < 1e-9f) {
                return false;
            }
            Vector3 s = ray.origin - a;
            float u = Vector3.Dot(s, p) / det;
            Vector3 q = Vector3.Cross(s, e1);
            float w = Vector3.Dot(ray.direction, q) / det;
            t = Vector3.Dot(e2, q) / det;
            return u >= 0 && w >= 0 && u + w <= 1 && t >= 0;
        }
    }

    // An upright body of its height, standing on the highest surface under it after each move.
    public class CharacterController : Collider {
        /// <summary>
        /// The radius is fixed at 0.5 and the skin at 0.1 in this stub, unlike Unity, where radius
        /// and skinWidth are settable properties.
        /// </summary>
        const float Radius = 0.5f, Skin = 0.1f;
        public float height { get; set; } = 2;
        public bool isGrounded { get; private set; }

        Vector3 Size { get { return new Vector3(Radius * 2, height, Radius * 2); } }
        /// <summary>
        /// The bounds are an axis-aligned box, unlike Unity, where a CharacterController is a
        /// capsule.
        /// </summary>
        internal override void Bounds(out Vector3 min, out Vector3 max) {
            Vector3 half = Size / 2;
            min = transform.position - half;
            max = transform.position + half;
        }
        internal override bool Raycast(Ray ray, out float distance) {
            return BoxRaycast(ray, Size, Quaternion.identity, new Vector3(1, 1, 1), out distance);
        }

        /// <summary>
        /// In this stub the body is moved the full motion without being stopped by colliders and
        /// nothing is returned. Unity instead slides it along what it meets and returns
        /// CollisionFlags.
        /// </summary>
        public void Move(Vector3 motion) {
            transform.position = transform.position + motion;
            Vector3 top = transform.position + new Vector3(0, height / 2, 0);
            Transform root = Physics.Root(transform);
            // Here isGrounded comes from one downward ray from the top of the body, rather than
            // from contacts made during the move.
            isGrounded = Physics.Cast(new Ray(top, new Vector3(0, -1, 0)), height + Skin, c => !c.isTrigger && Physics.Root(c.transform) != root, out RaycastHit hit);
            if (isGrounded) {
                transform.position = new Vector3(transform.position.x, hit.point.y + height / 2, transform.position.z);
            }
        }
    }

    public static class Physics {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
            return Cast(ray, maxDistance, c => c.gameObject.layer != 2, out hitInfo);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance);
        }

        internal static Transform Root(Transform t) {
            while (t.parent != null) {
                t = t.parent;
            }
            return t;
        }

        static List<Collider> Colliders() {
            return Engine.objects.SelectMany(g => g.components).OfType<Collider>().Where(c => c.Live).ToList();
        }

        internal static bool Cast(Ray ray, float maxDistance, Func<Collider, bool> filter, out RaycastHit hitInfo) {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            foreach (Collider c in Colliders()) {
                if (filter(c) && c.Raycast(ray, out float distance) && distance <= maxDistance && distance < hitInfo.distance) {
                    // Only collider, distance and point are filled in this stub; the normal and
                    // the other RaycastHit fields stay at their defaults, unlike Unity.
                    hitInfo = new RaycastHit { collider = c, distance = distance, point = ray.origin + ray.direction * distance };
                }
            }
            return hitInfo.collider != null;
        }

        // Once a frame: OnTriggerEnter/OnTriggerExit where a trigger starts or stops overlapping a collider of another hierarchy.
        internal static void Triggers() {
            List<Collider> all = Colliders();
            Dictionary<Collider, (Vector3, Vector3)> bounds = all.ToDictionary(c => c, c => { c.Bounds(out Vector3 lo, out Vector3 hi); return (lo, hi); });
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++) {
                for (int j = i + 1; j < all.Count; j++) {
                    Collider a = all[i], b = all[j];
                    if ((a.isTrigger || b.isTrigger) && Overlap(bounds[a], bounds[b]) && Root(a.transform) != Root(b.transform)) {
                        now.Add((a, b));
                    }
                }
            }
            foreach ((Collider a, Collider b) in now.Where(p => !touching.Contains(p)).ToList()) {
                Tell(a, b, "OnTriggerEnter");
            }
            foreach ((Collider a, Collider b) in touching.Where(p => !now.Contains(p) && p.Item1 && p.Item2).ToList()) {
                Tell(a, b, "OnTriggerExit");
            }
            touching = now;
        }

        static bool Overlap((Vector3 lo, Vector3 hi) a, (Vector3 lo, Vector3 hi) b) {
            const float e = 1e-4f;
            return a.lo.x < b.hi.x - e && b.lo.x < a.hi.x - e && a.lo.y < b.hi.y - e && b.lo.y < a.hi.y - e && a.lo.z < b.hi.z - e && b.lo.z < a.hi.z - e;
        }

        static void Tell(Collider a, Collider b, string message) {
            foreach (MonoBehaviour m in a.gameObject.components.OfType<MonoBehaviour>().ToList()) {
                Engine.Send(m, message, b);
            }
            foreach (MonoBehaviour m in b.gameObject.components.OfType<MonoBehaviour>().ToList()) {
                Engine.Send(m, message, a);
            }
        }
    }
}
