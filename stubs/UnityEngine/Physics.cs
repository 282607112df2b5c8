// Stand-in for UnityEngine's physics: Physics (raycasts that hit only a flat ground at y = 0, overlap by
// distance, the layer collision matrix), Ray, RaycastHit, LayerMask, colliders and Rigidbody.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }

    public struct Ray
    {
        Vector3 rayOrigin, rayDirection;
        public Ray(Vector3 origin, Vector3 direction) { rayOrigin = origin; rayDirection = direction.normalized; }
        public Vector3 origin { get => rayOrigin; set => rayOrigin = value; }
        public Vector3 direction { get => rayDirection; set => rayDirection = value.normalized; }
        public Vector3 GetPoint(float distance) => rayOrigin + rayDirection * distance;
        public override string ToString() => $"Origin: {rayOrigin}, Dir: {rayDirection}";
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
    }

    public struct LayerMask
    {
        int mask;
        public int value { get => mask; set => mask = value; }
        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int i) => new LayerMask { mask = i };

        /// <summary>Layer names; layers src/ or the game name are set by whoever defines them.</summary>
        public static readonly string[] layerNames = new[] { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" }
            .Concat(Enumerable.Repeat("", 26)).ToArray();
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? layerNames[layer] : "";
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(layerNames, layerName);
        public static int GetMask(params string[] names)
        {
            int m = 0;
            foreach (string n in names) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
        public override string ToString() => mask.ToString();
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;
        public const int AllLayers = ~0;
        public const int IgnoreRaycastLayer = 4;
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        /// <summary>
        /// This stub never reads queriesHitTriggers, so a query that passes UseGlobal reports
        /// trigger colliders as Collide would, whereas Unity decides by this setting.
        /// </summary>
        public static QueryTriggerInteraction queriesHitTriggers = QueryTriggerInteraction.UseGlobal;
        static readonly bool[,] ignoredCollisions = new bool[32, 32];
        static GameObject groundObject;

        /// <summary>The flat ground at y = 0 (a template with a MeshCollider): the only thing a ray hits.</summary>
        public static Collider ground
        {
            get
            {
                if (!groundObject)
                {
                    groundObject = GameObject.CreateTemplate("Ground");
                    groundObject.AddComponent<MeshCollider>();
                }
                return groundObject.GetComponent<MeshCollider>();
            }
        }

        /// <summary>Hits the ground at y = 0 from above, for any non-empty layer mask.</summary>
        static bool HitGround(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, float radius, out RaycastHit hit)
        {
            hit = default;
            Vector3 d = direction.normalized;
            float height = origin.y - radius;
            // Unlike Unity, which tests every collider on the mask's layers, a ray in this stub
            // can hit only the plane y = 0, and only when moving downward from at or above it. Any
            // non-zero mask counts, whatever layer the ground is on, and the trigger argument is
            // ignored. For a sphere cast, the ground is met when the sphere's bottom, origin.y -
            // radius, reaches it.
            if (layerMask == 0 || d.y >= 0f || height < 0f) return false;
            float distance = height / -d.y;
            if (distance > maxDistance) return false;
            Vector3 p = origin + d * distance;
            hit = new RaycastHit { point = new Vector3(p.x, 0f, p.z), normal = Vector3.up, distance = distance, collider = ground };
            return true;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => HitGround(origin, direction, maxDistance, layerMask, 0f, out _);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => HitGround(origin, direction, maxDistance, layerMask, 0f, out hitInfo);
        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => HitGround(ray.origin, ray.direction, maxDistance, layerMask, 0f, out _);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => HitGround(ray.origin, ray.direction, maxDistance, layerMask, 0f, out hitInfo);
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => HitGround(ray.origin, ray.direction, maxDistance, layerMask, 0f, out RaycastHit hit) ? new[] { hit } : Array.Empty<RaycastHit>();
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => RaycastAll(new Ray(origin, direction), maxDistance, layerMask, queryTriggerInteraction);
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => HitGround(start, end - start, (end - start).magnitude, layerMask, 0f, out _);
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => HitGround(start, end - start, (end - start).magnitude, layerMask, 0f, out hitInfo);
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => HitGround(ray.origin, ray.direction, maxDistance, layerMask, radius, out hitInfo);
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => HitGround(origin, direction, maxDistance, layerMask, radius, out hitInfo);

        /// <summary>The live colliders on the mask's layers whose object lies within the radius (plus a sphere collider's own radius).</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => StandIn.World.Live.Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
                .SelectMany(g => g.GetComponents<Collider>())
                .Where(c => c.enabled && (queryTriggerInteraction != QueryTriggerInteraction.Ignore || !c.isTrigger))
                .Where(c => Vector3.Distance(c.transform.position, position) <= radius + (c is SphereCollider s ? s.radius * c.transform.lossyScale.x : 0f))
                .ToArray();
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => (layerMask != 0 && position.y - radius <= 0f) || OverlapSphere(position, radius, layerMask, queryTriggerInteraction).Length > 0;

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { ignoredCollisions[layer1, layer2] = ignore; ignoredCollisions[layer2, layer1] = ignore; }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => ignoredCollisions[layer1, layer2];
        /// <summary>
        /// The body is empty in this stub, so the two colliders are not affected, unlike Unity,
        /// which stops collisions between this pair.
        /// </summary>
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true) { }
        public static void SyncTransforms() { }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        /// <summary>
        /// Gives a zero-size box at the transform's position, unlike Unity, which gives the
        /// world-space box around the collider's shape.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);
        /// <summary>
        /// Returns the transform's position whatever point is passed, unlike Unity, which returns
        /// the point on the collider nearest the argument.
        /// </summary>
        public Vector3 ClosestPoint(Vector3 position) => transform.position;
    }
    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center;
    }
    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;
    }
    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;
        public Vector3 center;
    }
    public class MeshCollider : Collider
    {
        public bool convex;
    }

    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 size { get => extents * 2f; set => extents = value * 0.5f; }
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public bool Contains(Vector3 p) => p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
    }

    /// <summary>Holds its values; no simulation runs (forces change the velocity only).</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;
        public bool freezeRotation;
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
        public void AddForce(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                case ForceMode.VelocityChange: velocity += force; break;
            }
        }
        /// <summary>
        /// Sets the transform at once, unlike Unity, which moves the body during the next physics
        /// step.
        /// </summary>
        public void MovePosition(Vector3 p) => transform.position = p;
        public void MoveRotation(Quaternion r) => transform.rotation = r;
    }
}
