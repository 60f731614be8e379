using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Looks for targets every checkInterval seconds: on targetMask, within viewRadius, within half of
/// viewAngle of forward, and with no obstacleMask collider in between. Raises OnTargetsAcquired
/// whenever any are seen.
/// </summary>
public class LineOfSight : MonoBehaviour {

    public delegate void TargetsAcquired();
    public event TargetsAcquired OnTargetsAcquired;

    [Header("Line Of Sight - View")]
    [Tooltip("How far the AI can see")]
    public float viewRadius = 15.0f;
    [Tooltip("The full width of the view cone in degrees")]
    [Range(0.0f, 360.0f)]
    public float viewAngle = 90.0f;
    [Tooltip("How many seconds pass between checks")]
    public float checkInterval = 0.2f;

    [Header("Line Of Sight - Layers")]
    public LayerMask targetMask;
    public LayerMask obstacleMask;

    [HideInInspector]
    public List<Transform> visibleTargets = new List<Transform>();

    void Start() {
        StartCoroutine(FindTargetsWithDelay());
    }

    IEnumerator FindTargetsWithDelay() {
        while(true) {
            // Waits before the first check, so visibleTargets stays empty for the first
            // checkInterval seconds.
            yield return new WaitForSeconds(checkInterval);
            FindVisibleTargets();
        }
    }

    void FindVisibleTargets() {
        // Rebuilt on every check; between checks it holds what the last check saw.
        visibleTargets.Clear();

        foreach(Collider targetCollider in Physics.OverlapSphere(transform.position, viewRadius, targetMask)) {
            Transform target = targetCollider.transform;
            Vector3 directionToTarget = (target.position - transform.position).normalized;

            // viewAngle is the full cone, so 90 allows 45 degrees either side of forward,
            // vertically as well as sideways.
            if(Vector3.Angle(transform.forward, directionToTarget) <= viewAngle / 2) {
                float distanceToTarget = Vector3.Distance(transform.position, target.position);

                // The ray stops at the target's pivot, so an obstacle beyond the pivot does not
                // hide it.
                if(!Physics.Raycast(transform.position, directionToTarget, distanceToTarget, obstacleMask)) {
                    visibleTargets.Add(target);
                }
            }
        }

        // Raised on every check that sees anything, not only when a target first appears.
        if(visibleTargets.Count > 0) {
            OnTargetsAcquired?.Invoke();
        }
    }

    /// <summary>
    /// The nearest visible target, or null when none is seen.
    /// </summary>
    public Transform ClosestTarget() {
        Transform closestTarget = null;

        foreach(Transform target in visibleTargets) {
            // On equal distance the earlier target in the list is kept.
            if(closestTarget == null || Vector3.Distance(target.position, transform.position) < Vector3.Distance(closestTarget.position, transform.position)) {
                closestTarget = target;
            }
        }

        return closestTarget;
    }
}
