using System.Collections;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Drives the NavMeshAgent for the AI behaviours. Its special behaviour is patrolling its path:
/// each waypoint in list order, looping. Behaviours stop it, point the agent at a target with
/// SetTarget and SetState, and start it again.
/// </summary>
[RequireComponent(typeof(NavMeshAgent))]
public class AINavigation : MonoBehaviour {

    public enum AIState {
        Idle,
        Chasing,
        Patrolling
    }

    #region Components

    [HideInInspector] public NavMeshAgent agent;
    [HideInInspector] public Animator animator;

    #endregion Components

    #region Navigation

    [Header("AI Navigation")]
    [Tooltip("The path patrolled as the special behaviour")]
    public Path path;
    [Tooltip("Moved around by behaviours that steer to a point; made in Awake when none is set")]
    public Transform moveTarget;
    [Tooltip("How much of a turn is done per second")]
    public float rotateSpeed = 1.0f;
    [HideInInspector] public float agentDefaultSpeed;

    protected AIState state = AIState.Idle;
    protected Transform target;
    protected int currentWaypointIndex = 0;
    protected Coroutine currentSpecialBehaviour;
    protected Coroutine currentRotation;

    #endregion Navigation

    #region MonoBehaviour Methods

    void Awake() {
        agent = GetComponent<NavMeshAgent>();
        animator = GetComponentInChildren<Animator>();
        agentDefaultSpeed = agent.speed;

        if(moveTarget == null) {
            moveTarget = new GameObject(name + " Move Target").transform;
            moveTarget.position = transform.position;
        }
    }

    void Start() {
        StartSpecialBehaviour();
    }

    void Update() {
        UpdateAgent();
    }

    #endregion MonoBehaviour Methods

    #region Navigation Methods

    public void SetTarget(Transform newTarget) {
        target = newTarget;
    }

    /// <summary>
    /// Chasing drives the agent to the target every frame (and stops it while there is none); Idle
    /// stops it. With updateNow the agent takes the new state at once instead of on the next frame.
    /// </summary>
    public void SetState(AIState newState, bool updateNow) {
        state = newState;

        if(updateNow) {
            UpdateAgent();
        }
    }

    protected void UpdateAgent() {
        if(state == AIState.Chasing && target != null) {
            agent.isStopped = false;
            agent.SetDestination(target.position);
        } else if(state != AIState.Patrolling) {
            agent.isStopped = true;
        }
    }

    public void SetAgentSpeed(float newSpeed) {
        agent.speed = newSpeed;
    }

    /// <summary>
    /// Also called by name through Invoke.
    /// </summary>
    public void RestoreAgentSpeed() {
        agent.speed = agentDefaultSpeed;
    }

    public void RotateTowardsPoint(Vector3 point) {
        Vector3 direction = point - transform.position;
        direction.y = 0.0f;

        if(direction.sqrMagnitude > 0.0f) {
            if(currentRotation != null) {
                StopCoroutine(currentRotation);
            }

            currentRotation = StartCoroutine(RotateTo(Quaternion.LookRotation(direction)));
        }
    }

    #endregion Navigation Methods

    #region Special Behaviour

    public void StartSpecialBehaviour() {
        StopSpecialBehaviour();
        currentSpecialBehaviour = StartCoroutine(Patrol());
    }

    /// <summary>
    /// Stops the patrol and the agent; the patrol resumes at the waypoint it was heading for.
    /// </summary>
    public void StopSpecialBehaviour() {
        if(currentSpecialBehaviour != null) {
            StopCoroutine(currentSpecialBehaviour);
        }

        if(currentRotation != null) {
            StopCoroutine(currentRotation);
        }

        SetState(AIState.Idle, true);
    }

    protected IEnumerator Patrol() {
        state = AIState.Patrolling;

        while(path != null && path.Waypoints.Count > 0) {
            currentWaypointIndex %= path.Waypoints.Count;
            PathWaypoint waypoint = path.Waypoints[currentWaypointIndex];

            agent.isStopped = false;
            agent.SetDestination(waypoint.transform.position);

            while(agent.remainingDistance > agent.stoppingDistance) {
                yield return null;
            }

            if(waypoint.rotate) {
                currentRotation = StartCoroutine(RotateTo(waypoint.transform.rotation));
                yield return currentRotation;
            }

            waypoint.OnWaypointReached.Invoke();

            yield return new WaitForSeconds(waypoint.waitTime);

            currentWaypointIndex++;
        }
    }

    /// <summary>
    /// Turns at rotateSpeed of the whole turn per second, as HideAndWatch turns.
    /// </summary>
    protected IEnumerator RotateTo(Quaternion newRotation) {
        Quaternion oldRotation = transform.rotation;
        float progress = 0.0f;

        while(progress < 1.0f) {
            transform.rotation = Quaternion.Lerp(oldRotation, newRotation, progress);
            progress += rotateSpeed * Time.deltaTime;
            yield return null;
        }

        transform.rotation = newRotation;
    }

    #endregion Special Behaviour
}
