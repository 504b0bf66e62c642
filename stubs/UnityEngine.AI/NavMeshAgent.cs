// Stand-in for UnityEngine.AI.NavMeshAgent: while enabled, walks its transform straight to its destination
// at its speed, one step each frame.
namespace UnityEngine.AI
{
    public sealed class NavMeshAgent : Behaviour
    {
        [SerializeField] private float m_Speed = 3.5f;

        private Vector3 target;
        private bool hasPath;

        /// <summary>
        /// Speed is read-only here, unlike Unity, where NavMeshAgent.speed can also be set.
        /// </summary>
        public float speed => m_Speed;
        public int avoidancePriority { get; set; } = 50;
        public bool isOnNavMesh => isActiveAndEnabled;
        /// <summary>
        /// This stub always gives false, because the path is set at once; Unity's agent gives true
        /// while a requested path is still being computed.
        /// </summary>
        public bool pathPending => false;
        public Vector3 velocity { get; private set; }
        public Vector3 nextPosition => transform.position;
        public float remainingDistance => hasPath ? Vector3.Distance(transform.position, target) : 0f;

        public Vector3 destination
        {
            get => hasPath ? target : transform.position;
            set => SetDestination(value);
        }

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh) return false;
            this.target = target;
            hasPath = true;
            return true;
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            hasPath = false;
            velocity = Vector3.zero;
            return true;
        }

        internal override void OnEngineEnable(bool on)
        {
            Host.OnFrame -= Tick;
            if (on)
            {
                Host.OnFrame += Tick;
                return;
            }
            hasPath = false;
            velocity = Vector3.zero;
        }

        private void Tick()
        {
            if (!hasPath) return;
            var step = m_Speed * Time.deltaTime;
            var offset = target - transform.position;
            if (offset.magnitude <= step)
            {
                transform.position = target;
                hasPath = false;
                velocity = Vector3.zero;
                return;
            }
            velocity = offset.normalized * m_Speed;
            transform.position += velocity * Time.deltaTime;
        }
    }
}
