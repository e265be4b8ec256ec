// Stand-in for the Unity engine (shared/STANDIN.md), not Unity's code: the nav mesh, whose walkable ground
// is the top of the colliders tagged Terrain, and agents that walk straight toward their destination.
using System.Linq;

namespace UnityEngine.AI
{
    public static class NavMesh
    {
        public const int AllAreas = -1;

        // The nearest walkable point within maxDistance.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // This stub ignores areaMask, unlike Unity, which samples only the areas in the mask.
            hit = default;
            bool found = false;
            foreach (var ground in Physics.Colliders().Where(c => c.tag == "Terrain" && !c.isTrigger))
            {
                var b = ground.bounds;
                var top = new Vector3(System.Math.Clamp(sourcePosition.x, b.min.x, b.max.x), b.max.y,
                    System.Math.Clamp(sourcePosition.z, b.min.z, b.max.z));
                float distance = Vector3.Distance(top, sourcePosition);
                if (distance > maxDistance) continue;
                maxDistance = distance;
                hit.position = top;
                found = true;
            }
            return found;
        }
    }

    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public class NavMeshPath
    {
        public NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;
        internal Vector3 end;
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float angularSpeed = 120f;
        public bool isStopped;
        Vector3 target;
        bool hasPath;

        public Vector3 destination
        {
            get => hasPath ? target : transform.position;
            set
            {
                target = value;
                hasPath = true;
            }
        }

        public NavMeshPath path { set => destination = value.end; }

        // Complete when the target lies on walkable ground; else partial, to the walkable point nearest to it.
        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            path.status = NavMeshPathStatus.PathComplete;
            if (!NavMesh.SamplePosition(targetPosition, out var hit, 2f, NavMesh.AllAreas))
            {
                path.status = NavMeshPathStatus.PathPartial;
                if (!NavMesh.SamplePosition(targetPosition, out hit, float.MaxValue, NavMesh.AllAreas))
                    path.status = NavMeshPathStatus.PathInvalid;
            }
            path.end = hit.position;
            return path.status != NavMeshPathStatus.PathInvalid;
        }

        /// <summary>
        /// This stub moves the agent in a straight line at speed and ignores angularSpeed and
        /// obstacles. Unity's agent steers along a nav-mesh path with acceleration.
        /// </summary>
        internal override void Advance()
        {
            if (!enabled || isStopped || !hasPath) return;
            var way = target - transform.position;
            float step = speed * Time.deltaTime;
            transform.position = way.magnitude <= step ? target : transform.position + way.normalized * step;
        }
    }
}
