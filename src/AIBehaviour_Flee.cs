/*
 * Makes the AI run away from the closest nearby target, steering by raycasts that look for open
 * ground away from walls. OnTargetsAcquired starts or refreshes a flee and points the navigator at
 * its own moveTarget. FleeLoop, started in Start and running four times a second, moves that
 * moveTarget to a newly computed flee point. It also starts a forget timer once no target is
 * visible and calls StopFleeing when the timer runs out. Time spent fleeing adds up in Update and
 * triggers a one-time police call. An optional mace attack holds the AI idle until it finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIBehaviour_Flee : AIBehaviour {

    #region Flee Methods

    #region Fleeing

    [Header("AI Flee Behaviour - Fleeing")]
    [Tooltip("How fast the AI moves when fleeing")]
    [SerializeField] protected float fleeingSpeed = 10.0f;

    [Tooltip("How far away the AI must be from a chaser to consider itself safe")]
    [SerializeField] protected float fleeingSafeDistance = 10.0f;

    [Tooltip("How long the AI must consider itself safe before returning to normal behaviour")]
    [SerializeField] protected float fleeingSafeTime = 10.0f;

    /// <summary>
    /// Sets the FleeLoop period: 1 / 4 gives a 0.25-second wait. That matches the 0.25-second life
    /// of the debug lines drawn by the wall checks.
    /// </summary>
    protected const float fleeLoopUpdatesPerSecond = 4;
    protected Coroutine currentFleeLoop;

    #endregion Fleeing

    #region Navigation

    [Header("AI Flee Behaviour - Navigation")]
    [Tooltip("How far ahead the AI checks for walls while fleeing")]
    [SerializeField] protected float wallCheckDistance = 10.0f;
    [Tooltip("How many degrees left or right the AI checks in intervals when determining how to avoid walls")]
    [Range(0.0f, 180.0f)]
    [SerializeField] protected float wallCheckAngle = 15.0f;
    [Tooltip("When confronted with a wall, if left or right are both equally viable options past this angle, the AI will stop measuring and randomly decide which way to go.")]
    [SerializeField] protected float maxWallCheckAngle = 90.0f;
    [Tooltip("The AI will only check these layers for walls while fleeing")]
    [SerializeField] protected LayerMask wallLayerMask;
    protected const float wallCheckErrorMargin = 0.2f;
    [Tooltip("The AI will only check these layers for walls while fleeing")]
    [SerializeField] protected Vector3 raycastOffset = Vector3.zero;

    #endregion Navigation

    #region Audio

    [Header("AI Flee Behaviour - Audio")]
    [SerializeField] protected AudioClip targetSpottedSound;
    [SerializeField] protected AudioClip fleeingLoop;
    [SerializeField] protected AudioClip callingLoop;

    #endregion Audio

    protected Transform targetToFleeFrom;
    /// <summary>
    /// Absolute Time.time deadline for giving up the flee. OnTargetsAcquired sets it to infinity,
    /// and FleeLoop sets a real value only once targets are lost.
    /// </summary>
    protected float currentFleeingTimer;
    protected bool fleeing;
    protected bool forgetting;

    /// <summary>
    /// Rays go along the flee direction, forward, pairs to each side, then backward. The first
    /// recorded point at least wallCheckDistance away, less wallCheckErrorMargin for rounding, wins;
    /// otherwise the point furthest from the chaser.
    /// </summary>
    protected Vector3 CalculateFleePoint(Vector3 fleeFrom)
    {
        // First, calculate simple direction
        Vector3 aiPos = transform.position + raycastOffset;
        // The chaser's position is raised or lowered to the ray height, so the flee direction
        // stays horizontal.
        fleeFrom.y = aiPos.y;
        Vector3 rawFleeDirection = (aiPos - fleeFrom).normalized;
        // The list is rebuilt on every call, so each point recorded by WallCheckRaycast belongs to
        // this one evaluation.
        WallChecks = new List<Vector3>();
        WallCheckRaycast(aiPos, rawFleeDirection, Mathf.Infinity, Color.green, true);
        WallCheckRaycast(aiPos, transform.forward, Mathf.Infinity, Color.yellow, true);

        // Look left and right in even increments, building a list of raycast points
        for (int i = 0; i < maxWallCheckAngle / wallCheckAngle; i++)
        {
            // Right check (a positive yaw turns right)
            Vector3 rightFleePoint = aiPos + transform.forward * wallCheckDistance;
            rightFleePoint.y = aiPos.y;
            // Step i rotates by (i + 1) times wallCheckAngle. With 15 and a maximum of 90, the
            // loop runs while i < 6, giving yaws of 15 to 90 on each side, so 2 + 12 + 1 = 15
            // points are recorded in all.
            Vector3 rightFleePointRotation = Vector3.up * (i + 1) * wallCheckAngle;
            rightFleePoint = RotatePointAroundPivot(rightFleePoint, aiPos, rightFleePointRotation);
            Vector3 rightRaycastDirection = (rightFleePoint - aiPos).normalized;
            WallCheckRaycast(aiPos, rightRaycastDirection, Mathf.Infinity, Color.yellow, true);

            // Left check (a negative yaw turns left)
            Vector3 leftFleePoint = aiPos + transform.forward * wallCheckDistance;
            leftFleePoint.y = aiPos.y;
            Vector3 leftFleePointRotation = Vector3.up * (i + 1) * -wallCheckAngle;
            leftFleePoint = RotatePointAroundPivot(leftFleePoint, aiPos, leftFleePointRotation);
            Vector3 leftRaycastDirection = (leftFleePoint - aiPos).normalized;
            WallCheckRaycast(aiPos, leftRaycastDirection, Mathf.Infinity, Color.yellow, true);
        }

        WallCheckRaycast(aiPos, -transform.forward, Mathf.Infinity, Color.blue, true);

        Vector3 fleePoint = CurrentFurthestWallCheck(fleeFrom);
        foreach (Vector3 wallCheck in WallChecks)
        {
            // With wallCheckDistance 10, a point 9.85 away passes the 9.8 cutoff and a wall hit at
            // 6 does not. A ray that misses records a point exactly 10 away, so any open direction
            // qualifies.
            if (Vector3.Distance(aiPos, wallCheck) >= wallCheckDistance - wallCheckErrorMargin)
            {
                fleePoint = wallCheck;
                break;
            }
        }
        Debug.DrawLine(aiPos, fleePoint, Color.red, 0.25f);
        // The chosen point is put back at the AI's own height, dropping the vertical part of
        // raycastOffset.
        fleePoint.y = transform.position.y;
        return fleePoint;
    }

    /// <summary>
    /// Shared scratch list: WallCheckRaycast appends to it and CurrentFurthestWallCheck reads it,
    /// both only within one CalculateFleePoint call.
    /// </summary>
    private List<Vector3> WallChecks = new List<Vector3>();
    protected Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles)
    {
        // For example, a point 10 units along +z from the pivot, rotated by (0, 90, 0), ends up 10
        // units along +x from the pivot.
        return Quaternion.Euler(angles) * (point - pivot) + pivot;
    }

    protected RaycastHit WallCheckRaycast(Vector3 rayOrigin, Vector3 direction, float castDistance, Color debugColor, bool addToList)
    {
        RaycastHit hitInfo;
        // The hit result is ignored here, and a miss is detected below through a null collider.
        Physics.Raycast(rayOrigin, direction, out hitInfo, castDistance, wallLayerMask);
        if (addToList)
        {
            if (hitInfo.collider != null)
            {
                WallChecks.Add(hitInfo.point);
                Debug.DrawLine(rayOrigin, hitInfo.point, debugColor, 0.25f);
            }
            else
            {
                // The ray itself is infinite, but a miss records a point exactly wallCheckDistance
                // out. A hit records the actual hit point, which may be nearer or farther.
                WallChecks.Add(rayOrigin + direction * wallCheckDistance);
                Debug.DrawRay(rayOrigin, direction, debugColor, 0.25f);
            }
        }
        return hitInfo;
    }

    protected Vector3 CurrentFurthestWallCheck(Vector3 furthestFrom)
    {
        // CalculateFleePoint records at least three points before calling this, so index 0 exists.
        // The strict comparison means that on a tie the earliest recorded point is kept.
        Vector3 furthestWallCheck = WallChecks[0];
        foreach (Vector3 wallCheck in WallChecks)
        {
            if (Vector3.Distance(furthestFrom, wallCheck) > Vector3.Distance(furthestFrom, furthestWallCheck))
            {
                furthestWallCheck = wallCheck;
            }
        }

        return furthestWallCheck;
    }
    #endregion Flee Methods

    #region Mace

    [Header("AI Hide Behaviour - Mace")]
    protected AIMace mace;
    protected Coroutine currentUseMace;
	/// <summary>
	/// Seconds spent fleeing, added up across every flee. StopFleeing leaves it unchanged, and
	/// FleeLoop compares it with fleeTimeBeforeCall.
	/// </summary>
	protected float currentPoliceTimer;
    [Tooltip("If mace is assigned, the AI will only be able to use it on players within this distance")]
	[SerializeField] protected float maceDistance = 4.0f;

    #endregion Mace

    #region MonoBehaviour Methods

    protected override void Awake() {
		base.Awake();
		mace = GetComponent<AIMace>();
	}

	protected override void Start() {
		base.Start();

		RunCoroutine(ref currentFleeLoop, FleeLoop());
	}

    protected void Update() {
        if(fleeing) {
			currentPoliceTimer += Time.deltaTime;
		}
	}

	public override void OnTargetsAcquired() {
        base.OnTargetsAcquired();

        

        // If we don't actually see anything, return and continue normal behaviour
        if(los.visibleTargets.Count < 1) {
            return;
        }

        // If the closest target's not near us return
        if(Vector3.Distance(los.ClosestTarget().position, transform.position) > fleeingSafeDistance) {
            return;
        }

        // If target to flee from's null, set up for fleeing
        if(targetToFleeFrom == null) {
            navigator.StopSpecialBehaviour();
            navigator.SetAgentSpeed(fleeingSpeed);
            
            PlaySoundEffect(targetSpottedSound);
            SetAudioLoop(fleeingLoop);
            
            if(animator != null) {
            	animator.SetBool("Scared", true);
            }

            if(mace != null) {
                targetToFleeFrom = los.ClosestTarget();
            	if(Vector3.Distance(targetToFleeFrom.position, transform.position) <= maceDistance) {
            		RunCoroutine(ref currentUseMace, UseMace());
            	}
            }
        }

        targetToFleeFrom = los.ClosestTarget();
        ShowDebugLog(name + " is now fleeing from " + targetToFleeFrom + ".", LogType.Message);
        fleeing = true;
        // Any valid acquisition cancels a running forget countdown and pushes the stop deadline to
        // infinity.
        forgetting = false;
        currentFleeingTimer = Mathf.Infinity;
        
        // The navigator follows its own moveTarget transform, which FleeLoop moves to each new
        // flee point.
        navigator.SetTarget(navigator.moveTarget);
        if(mace != null) {
            // While the mace is in use, the state is left alone so UseMace's Idle holds. UseMace
            // switches to Chasing itself once the mace finishes.
            if(!mace.usingMace) {
                navigator.SetState(AINavigation.AIState.Chasing, true);
            }
        } else {
            navigator.SetState(AINavigation.AIState.Chasing, true);
        }

        
	}

	protected void StopFleeing() {
		targetToFleeFrom = null;

        // Once the calling loop is playing, it is kept, so a finished flee does not drown out the
        // call.
        if (loopSource != null && loopSource.clip != callingLoop)
        {
            SetAudioLoop(defaultLoop);
        }

        fleeing = false;

        if (animator != null) {
			animator.SetBool("Scared", false);
		}

		navigator.RestoreAgentSpeed();
        navigator.StartSpecialBehaviour();

		ShowDebugLog(name + " is no longer fleeing.", LogType.Message);
	}

	protected virtual IEnumerator UseMace() {
		navigator.SetState(AINavigation.AIState.Idle, true);
		mace.UseMace();

		while(mace.usingMace) {
			yield return null;
		}

		navigator.SetState(AINavigation.AIState.Chasing, true);
	}

	protected virtual void MakeTheCall() {
        // policeCalled makes the call happen at most once per AI.
        if (policeCalled)
        {
            return;
        }
        
		ShowDebugLog(name + " is making The Call.", LogType.Message);

		if(animator != null) {
			animator.SetBool("Call", true);
		}

        SetAudioLoop(callingLoop);

        PoliceManager.Instance.CallThePolice(gameObject);
        policeCalled = true;
	}

    #region Behaviour Loops

    protected IEnumerator FleeLoop() {
        while(true) {
    		if(targetToFleeFrom != null) {
                // The countdown starts only once. Targets coming back into view do not reset it
                // unless OnTargetsAcquired accepts them again.
                if (los.visibleTargets.Count < 1 && !forgetting)
                {
                    forgetting = true;
                    currentFleeingTimer = Time.time + fleeingSafeTime;
                }
                // For example, with fleeingSafeTime 10 and targets lost at t = 40, StopFleeing
                // runs on the first tick at or after t = 50.
                if (forgetting && Time.time >= currentFleeingTimer)
                {
                    StopFleeing();
                }
                else {
                    navigator.moveTarget.position = CalculateFleePoint(targetToFleeFrom.position);
                }
    		}

    		// With fleeTimeBeforeCall 60, the call is made on the first tick after 60 seconds of
    		// fleeing in total. A negative value disables it.
    		if(!policeCalled && fleeTimeBeforeCall >= 0 && currentPoliceTimer >= fleeTimeBeforeCall) {
    			MakeTheCall();
			}
            
            yield return new WaitForSeconds(1 / fleeLoopUpdatesPerSecond);
        }
    }

	#endregion Behaviour Loops
	#endregion MonoBehaviour Methods

	#region Call

	[Header("AI Flee Behaviour - Call the Police")]
	[Tooltip("How many times the AI will flee before calling the police. Set to -1 or less to disable calling.")]
	[SerializeField] protected int fleeTimeBeforeCall = 60;
    protected bool policeCalled;

	#endregion Call
}
