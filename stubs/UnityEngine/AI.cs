// Stand-in for Unity's navigation (UnityEngine.AI): a NavMeshAgent that walks straight over flat
// ground toward its destination. There is no NavMesh. Written from the game's callers; not Unity.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        const float Arrived = 1e-4f; // float slack: an agent stopped at stoppingDistance counts as there
        bool path;

        public float speed { get; set; } = 3.5f;
        public float stoppingDistance { get; set; }
        public bool isStopped { get; set; }
        public Vector3 destination { get; private set; }
        public Vector3 velocity { get; private set; }
        public float remainingDistance { get; private set; }
        public bool hasPath => path && isActiveAndEnabled;

        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled) return false;
            destination = target;
            path = true;
            remainingDistance = Remaining(Flat(target - transform.position).magnitude);
            return true;
        }

        public void ResetPath() { path = false; remainingDistance = 0f; velocity = Vector3.zero; }
        public void Stop() => isStopped = true;
        public void Resume() => isStopped = false;

        static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0f, v.z);
        float Remaining(float dist) => dist <= stoppingDistance + Arrived ? 0f : dist;

        internal override void EngineUpdate(float dt)
        {
            velocity = Vector3.zero;
            if (!path) return;
            Vector3 to = Flat(destination - transform.position);
            float dist = to.magnitude;
            if (!isStopped && dist > stoppingDistance + Arrived && dt > 0f)
            {
                // The agent moves at full speed from the first frame and faces the new direction
                // at once; Unity's agent speeds up by acceleration and turns by angularSpeed.
                float step = Mathf.Min(speed * dt, dist - stoppingDistance);
                Vector3 dir = to / dist;
                transform.position += dir * step;
                transform.rotation = Quaternion.LookRotation(dir);
                velocity = dir * (step / dt);
                dist -= step;
            }
            remainingDistance = Remaining(dist);
        }
    }
}
