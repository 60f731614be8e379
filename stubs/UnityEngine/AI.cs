// Stand-in for Unity's navigation (UnityEngine.AI), plain: no path finding. Each frame the agent moves its
// transform straight toward the destination at speed, stops within stoppingDistance, and faces the way it moves.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public bool isStopped;
        public Vector3 destination { get; private set; }
        public float remainingDistance { get; private set; }
        bool hasPath;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasPath = true;
            remainingDistance = Vector3.Distance(transform.position, target);
            // This stub always returns true, even for an unreachable point; Unity's SetDestination
            // returns false when the destination cannot be requested.
            return true;
        }

        internal void Move(float deltaTime)
        {
            if (!hasPath || isStopped) { return; }
            Vector3 offset = destination - transform.position;
            float distance = offset.magnitude;
            if (distance <= stoppingDistance)
            {
                remainingDistance = distance;
                return;
            }

            Vector3 direction = offset / distance;
            float step = speed * deltaTime;
            if (step <= 0f) { return; }
            if (step >= distance - stoppingDistance)
            {
                transform.position = destination - direction * stoppingDistance;
                remainingDistance = stoppingDistance;
            }
            else
            {
                transform.position += direction * step;
                remainingDistance = distance - step;
            }

            Vector3 level = new Vector3(direction.x, 0f, direction.z);
            if (level.sqrMagnitude > 0f) { transform.rotation = Quaternion.LookRotation(level); }
        }
    }
}
