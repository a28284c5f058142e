// Stand-in for Unity's physics (Rigidbody, colliders, Physics.RaycastAll, Ray, RaycastHit, LayerMask) and UnityEngine.AI.NavMesh (engine stand-in, not the real engine).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct RaycastHit
    {
        public float distance { get; set; }
        public Vector3 point { get; set; }
        public Collider collider { get; set; }
        /// <summary>
        /// This is always the collider's transform; Unity gives the Rigidbody's transform when the
        /// hit collider belongs to one.
        /// </summary>
        public Transform transform => collider != null ? collider.transform : null;
    }

    public struct LayerMask
    {
        /// <summary>
        /// Layer names are fixed here; Unity reads them from the project's tag and layer settings.
        /// </summary>
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Floor" };

        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
    }

    // Colliders are world-axis boxes: the local box through the transform, then its bounding box.
    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public Vector3 center;

        protected virtual Vector3 LocalSize => Vector3.one;

        internal void WorldBox(out Vector3 min, out Vector3 max)
        {
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector3 h = LocalSize * 0.5f;
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            max = -min;
            for (int i = 0; i < 8; i++)
            {
                Vector3 p = m.MultiplyPoint3x4(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
        }

        internal bool Live => enabled && this != null && gameObject.activeInHierarchy;

        internal static IEnumerable<Collider> All() => FindObjectsOfType<Collider>().Where(c => c.Live);
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        protected override Vector3 LocalSize => size;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        protected override Vector3 LocalSize => Vector3.one * (2 * radius);
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f, height = 2f;
        protected override Vector3 LocalSize => new Vector3(2 * radius, Math.Max(height, 2 * radius), 2 * radius);
    }

    // Stepped once per frame: gravity, forces, and a floor at the top of the colliders below.
    public class Rigidbody : Component
    {
        readonly HashSet<Collider> touching = new HashSet<Collider>();

        public Vector3 velocity;
        public float mass = 1f;
        public bool useGravity = true, isKinematic;

        static Rigidbody() => Engine.Frame += StepAll;

        // ForceMode.Force: one physics step's worth of force.
        public void AddForce(float x, float y, float z) => AddForce(new Vector3(x, y, z));
        public void AddForce(Vector3 force)
        {
            if (!isKinematic)
                velocity += force * (Time.fixedDeltaTime / mass);
        }

        static void StepAll()
        {
            Rigidbody[] bodies = FindObjectsOfType<Rigidbody>();
            if (bodies.Length == 0)
                return;
            Collider[] colliders = Collider.All().ToArray();
            foreach (Rigidbody b in bodies)
            {
                if (b != null)
                    b.Step(colliders);
            }
        }

        bool Own(Collider c)
        {
            for (Transform t = c.transform; t != null; t = t.parent)
            {
                if (t == transform)
                    return true;
            }
            return false;
        }

        // As Unity, also to disabled scripts; objects without a receiver are skipped quietly.
        static void Send(GameObject go, Collider other)
        {
            if (go != null && go.GetComponents<MonoBehaviour>().Any(b => b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Any(m => m.Name == "OnTriggerEnter")))
                go.SendMessage("OnTriggerEnter", other);
        }

        void Step(Collider[] colliders)
        {
            float dt = Time.deltaTime;
            Vector3 pos = transform.position;
            float bottom = 0;
            foreach (Collider c in colliders.Where(c => Own(c) && !c.isTrigger))
            {
                c.WorldBox(out Vector3 min, out _);
                bottom = Math.Max(bottom, pos.y - min.y);
            }
            if (!isKinematic)
            {
                if (useGravity)
                    velocity += new Vector3(0, -9.81f, 0) * dt;
                Vector3 next = pos + velocity * dt;
                float floor = float.MinValue;
                foreach (Collider c in colliders.Where(c => !c.isTrigger && !Own(c)))
                {
                    c.WorldBox(out Vector3 min, out Vector3 max);
                    if (pos.x >= min.x && pos.x <= max.x && pos.z >= min.z && pos.z <= max.z && max.y <= pos.y - bottom + 0.01f)
                        floor = Math.Max(floor, max.y);
                }
                if (velocity.y <= 0 && next.y - bottom < floor)
                {
                    next.y = floor + bottom;
                    velocity.y = 0;
                }
                if (next != pos)
                    transform.position = next;
            }
            CheckTriggers(colliders);
        }

        // OnTriggerEnter goes to the trigger's object (with this body's collider) and to this body's object.
        void CheckTriggers(Collider[] colliders)
        {
            // Without a live collider of its own, the body tests triggers as a single point, and
            // the trigger receives this body's collider or null; in Unity a Rigidbody needs an
            // enabled collider to touch a trigger.
            Collider mine = GetComponent<Collider>();
            Vector3 bmin = transform.position, bmax = bmin;
            if (mine != null && mine.Live)
                mine.WorldBox(out bmin, out bmax);
            foreach (Collider c in colliders.Where(c => c.isTrigger && !Own(c)))
            {
                c.WorldBox(out Vector3 min, out Vector3 max);
                bool inside = bmin.x <= max.x && bmax.x >= min.x && bmin.y <= max.y && bmax.y >= min.y && bmin.z <= max.z && bmax.z >= min.z;
                if (inside && touching.Add(c))
                {
                    Send(c.gameObject, mine);
                    if (this != null && c != null)
                        Send(gameObject, c);
                }
                else if (!inside)
                    touching.Remove(c);
            }
            touching.RemoveWhere(c => c == null || !c.Live);
        }
    }

    public static class Physics
    {
        // Slab test against each live collider's box; hits come back nearest first.
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            Vector3 d = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (Collider c in Collider.All())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                c.WorldBox(out Vector3 min, out Vector3 max);
                // Starting at 0 makes a ray that begins inside a box hit it at distance 0; Unity's
                // raycasts do not report colliders that contain the origin.
                float near = 0, far = maxDistance;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    float o = i == 0 ? origin.x : i == 1 ? origin.y : origin.z;
                    float v = i == 0 ? d.x : i == 1 ? d.y : d.z;
                    float lo = i == 0 ? min.x : i == 1 ? min.y : min.z, hi = i == 0 ? max.x : i == 1 ? max.y : max.z;
                    if (Math.Abs(v) < 1e-8f)
                    {
                        miss = o < lo || o > hi;
                        continue;
                    }
                    float t1 = (lo - o) / v, t2 = (hi - o) / v;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                    miss = near > far;
                }
                if (!miss)
                    hits.Add(new RaycastHit { distance = near, point = origin + d * near, collider = c });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }
}

namespace UnityEngine.AI
{
    public sealed class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
    }

    // No navigation mesh here: the path is the straight line.
    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.corners = new[] { sourcePosition, targetPosition };
            return true;
        }
    }
}
