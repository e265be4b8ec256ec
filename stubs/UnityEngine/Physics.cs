// Stand-in for the Unity engine (shared/STANDIN.md), not Unity's code: colliders as axis-aligned boxes in
// world space, raycasts, trigger messages and the character controller. No physics solver.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 min, max;

        public Bounds(Vector3 center, Vector3 size)
        {
            min = center - size * 0.5f;
            max = center + size * 0.5f;
        }

        internal bool Intersects(Bounds b) =>
            min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;

        public virtual Bounds bounds => new Bounds(transform.position + center, Vector3.zero);

        public Vector3 ClosestPoint(Vector3 position)
        {
            var b = bounds;
            return new Vector3(System.Math.Clamp(position.x, b.min.x, b.max.x), System.Math.Clamp(position.y, b.min.y, b.max.y),
                System.Math.Clamp(position.z, b.min.z, b.max.z));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        /// <summary>
        /// Rotation and scale of the transform are ignored here, unlike Unity, whose bounds enclose
        /// the scaled, rotated box.
        /// </summary>
        public override Bounds bounds => new Bounds(transform.position + center, size);
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        /// <summary>
        /// The radius is not scaled by the transform in this stub, unlike Unity.
        /// </summary>
        public override Bounds bounds => new Bounds(transform.position + center, Vector3.one * (2 * radius));
    }

    // A marker: trigger messages need it (or a character controller) on one of the two objects.
    public class Rigidbody : Component { }

    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class CharacterController : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        public float slopeLimit = 45f;
        float fallSpeed;

        public bool isGrounded { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }

        public override Bounds bounds => new Bounds(transform.position + center, new Vector3(2 * radius, height, 2 * radius));

        // Moves, and stops on the top of a collider tagged Terrain that it would sink into.
        public CollisionFlags Move(Vector3 motion)
        {
            // Only Terrain-tagged colliders stop it, and only from below; unlike Unity, other
            // colliders, walls and slopeLimit never block the move.
            transform.position += motion;
            isGrounded = false;
            collisionFlags = CollisionFlags.None;
            foreach (var ground in Physics.Colliders().Where(c => c.tag == "Terrain" && !c.isTrigger))
            {
                Bounds g = ground.bounds, b = bounds;
                var p = transform.position;
                if (p.x < g.min.x || p.x > g.max.x || p.z < g.min.z || p.z > g.max.z || b.min.y > g.max.y || b.min.y < g.min.y) continue;
                transform.position = new Vector3(p.x, p.y + g.max.y - b.min.y, p.z);
                isGrounded = true;
                collisionFlags = CollisionFlags.Below;
            }
            return collisionFlags;
        }

        public bool SimpleMove(Vector3 speed)
        {
            fallSpeed = isGrounded ? 0f : fallSpeed - 9.81f * Time.deltaTime;
            Move(new Vector3(speed.x, fallSpeed, speed.z) * Time.deltaTime);
            return isGrounded;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static IEnumerable<Collider> Colliders() => World.Live().SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled);

        // The nearest non-trigger collider on the ray whose layer is in the mask; one the ray starts in is not hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            var d = direction.normalized;
            // Triggers are always skipped here; in Unity a raycast hits them too by default, as
            // Physics.queriesHitTriggers starts true.
            foreach (var c in Colliders().Where(c => !c.isTrigger && (layerMask & 1 << c.gameObject.layer) != 0).ToList())
            {
                var b = c.bounds;
                float near = float.MinValue, far = float.MaxValue;
                for (int i = 0; i < 3; i++)
                {
                    if (System.Math.Abs(d[i]) < 1e-7f)
                    {
                        if (origin[i] < b.min[i] || origin[i] > b.max[i]) far = float.MinValue;
                        continue;
                    }
                    float t1 = (b.min[i] - origin[i]) / d[i], t2 = (b.max[i] - origin[i]) / d[i];
                    near = System.Math.Max(near, System.Math.Min(t1, t2));
                    far = System.Math.Min(far, System.Math.Max(t1, t2));
                }
                if (near < 0 || near > far || near > maxDistance) continue;
                maxDistance = near;
                hitInfo.collider = c;
            }
            return hitInfo.collider != null;
        }

        // OnTriggerEnter on the first frame of an overlap, OnTriggerStay on each, to both objects.
        internal static void Triggers()
        {
            var all = Colliders().Where(c => c.gameObject.started).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    if (!(a.isTrigger || b.isTrigger) || !(Body(a) || Body(b)) || !a.bounds.Intersects(b.bounds)) continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b))) Tell(a, b, "OnTriggerEnter");
                    Tell(a, b, "OnTriggerStay");
                }
            // Pairs that stop overlapping get no OnTriggerExit here, unlike Unity, which sends it.
            touching = now;
        }

        static bool Body(Collider c) => c.GetComponentInParent<Rigidbody>() != null || c.GetComponentInParent<CharacterController>() != null;

        static void Tell(Collider a, Collider b, string message)
        {
            foreach (var m in a.gameObject.components.OfType<MonoBehaviour>().ToList()) World.Send(m, message, b);
            foreach (var m in b.gameObject.components.OfType<MonoBehaviour>().ToList()) World.Send(m, message, a);
        }
    }
}
