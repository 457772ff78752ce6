// Plain stand-in for the Unity engine's navigation: an agent that walks straight to its destination (no nav mesh).
using System.Runtime.CompilerServices;

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        static int pass;
        int seen = -1;
        bool hasPath;
        Vector3 target;

        public float speed { get; set; } = 3.5f;
        public float stoppingDistance { get; set; }
        public bool updateRotation { get; set; } = true;
        public bool isStopped { get; set; }
        public bool pathPending => false;
        public Vector3 velocity { get; private set; }

        public Vector3 destination
        {
            get => hasPath ? target : transform.position;
            set => SetDestination(value);
        }

        public float remainingDistance => hasPath ? Vector3.Distance(transform.position, target) : 0f;

        public Vector3 desiredVelocity =>
            hasPath && remainingDistance > stoppingDistance ? (target - transform.position).normalized * speed : Vector3.zero;

        public bool SetDestination(Vector3 target)
        {
            this.target = target;
            hasPath = true;
            seen = pass;
            // Always true with a straight path here, whereas Unity returns false when the target
            // can't be reached on the nav mesh.
            return true;
        }

        [ModuleInitializer]
        internal static void Hook()
        {
            Host.AfterUpdate += Step;
        }

        // Once a frame, after Update.
        static void Step()
        {
            pass++;
            foreach (var a in FindObjectsOfType<NavMeshAgent>())
            {
                if (!a.enabled || !a.gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (a.seen < pass - 1)
                {
                    // Off since the last frame: like Unity, the agent lost its path.
                    a.hasPath = false;
                }
                a.seen = pass;
                a.Move(Time.deltaTime);
            }
        }

        void Move(float dt)
        {
            Vector3 from = transform.position;
            float left = hasPath ? Vector3.Distance(from, target) - stoppingDistance : 0f;
            if (isStopped || left <= 0f || dt <= 0f)
            {
                velocity = Vector3.zero;
                return;
            }
            // Arrival ends a hair inside stoppingDistance, so remainingDistance <= stoppingDistance holds.
            Vector3 to = Vector3.MoveTowards(from, target, Mathf.Min(speed * dt, left + 1e-4f));
            transform.position = to;
            velocity = (to - from) / dt;
            var flat = new Vector3(velocity.x, 0, velocity.z);
            if (updateRotation && flat.sqrMagnitude > 1e-8f)
            {
                // Full speed is reached at once and the facing snaps here, unlike Unity's agent,
                // which accelerates and turns at angularSpeed.
                transform.rotation = Quaternion.LookRotation(flat);
            }
        }
    }
}
