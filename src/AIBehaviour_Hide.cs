/*
 * Makes the AI run from the closest target to a randomly chosen hiding spot, then look around
 * there for a random time before resuming its special behaviour. OnTargetsAcquired starts a run
 * once per episode, optionally after a mace attack. WaitUntilHidingSpotReached polls for arrival
 * and calls OnHidingSpotReached, which either sends the AI to a new spot or starts HideAndWatch
 * and counts down toward a police call. targetToFleeFrom marks an episode in progress: it is set
 * when one starts and cleared only on a hide with no visible targets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIBehaviour_Hide : AIBehaviour {

	#region MonoBehaviour Methods

	#region Fleeing

	[Header("AI Hide Behaviour - Fleeing")]
	[Tooltip("How fast the AI moves when running to a hiding spot")]
	[SerializeField] protected float fleeingSpeed = 10.0f;

	#endregion Fleeing

	#region Audio

	[Header("AI Hide Behaviour - Audio")]
	[SerializeField] protected AudioClip targetSpottedSound;
	[SerializeField] protected AudioClip fleeingLoop;
	[SerializeField] protected AudioClip hidingLoop;
	[SerializeField] protected AudioClip callingLoop;

	#endregion Audio

	#region Hiding

	[Header("AI Hide Behaviour - Hiding")]
	[Tooltip("When fleeing, the AI will run to one of these transforms to hide")]
	[SerializeField] protected List<Transform> hidingSpots = new List<Transform>();
	[Tooltip("After running to a hiding spot, wait this many seconds (random between X and Y) in terror before resuming normal behaviour")]
	[SerializeField] protected Vector2 hideTimeMinMax = Vector2.one * 10.0f;
	[Tooltip("How many seconds (random between X and Y) the AI waits between looking around while hiding")]
	[SerializeField] protected Vector2 hidingTurnWaitTimeMinMax = Vector2.one;

	/// <summary>
	/// Upper limit in seconds on the arrival wait. After that, OnHidingSpotReached runs wherever
	/// the AI stands.
	/// </summary>
	private float borkenLoopBreakoutTime = 5.0f;
	private float currentBorkenLoopTimer = 0.0f;
    protected Transform targetToFleeFrom;
	protected Coroutine currentWaitUntilHidingSpotReached;
	protected Coroutine currentHideAndWatch;

	#endregion Hiding

	#region Mace

	[Header("AI Hide Behaviour - Mace")]
	[Tooltip("If assigned, the AI will use mace before fleeing from a player")]
	[SerializeField] protected AIMace mace;
	[Tooltip("If mace is assigned, the AI will only be able to use it on players within this distance")]
	[SerializeField] protected float maceDistance = 4.0f;

	protected Coroutine currentUseMace;

    #endregion Mace

    #region Call

    [Header("AI Hide Behaviour - Call the Police")]
	[Tooltip("How many times the AI will flee and hide before calling the police. Set to -1 or less to disable calling.")]
	[SerializeField] protected int hidesBeforeCall = 3;
    protected bool policeCalled;

    #endregion Call

    protected override void Awake() {
		debugLogTag = "AI Hide Behaviour - ";
		base.Awake();

		// Logged as an error, so it shows even with showBehaviourLogs off.
		if(hidingSpots.Count < 1) {
			ShowDebugLog(name + " has no hidingSpots defined!", LogType.Error);
		}
	}

	public override void OnTargetsAcquired() {
		base.OnTargetsAcquired();

		// If we don't actually see anything, return and continue normal behaviour
        if(los.visibleTargets.Count < 1) {
            return;
        }

		// If the AI has no hiding spots we can't do anything so return and behave normally
		if(hidingSpots.Count < 1) {
			return;
		}

		// Sightings during a run or a re-run are ignored until OnHidingSpotReached clears the
		// target.
		if(targetToFleeFrom != null) {
			return;
		}

		navigator.StopSpecialBehaviour();
        targetToFleeFrom = los.ClosestTarget();

        ShowDebugLog(name + " is now fleeing from " + targetToFleeFrom + ".", LogType.Message);
		
		if(animator != null) {
			animator.SetBool("Scared", true);
		}

        PlaySoundEffect(targetSpottedSound);

		if(mace != null) {
            if(Vector3.Distance(targetToFleeFrom.position, transform.position) <= maceDistance) {
                RunCoroutine(ref currentUseMace, UseMace());
                // The run to a hiding spot is left to UseMace, which starts it once the mace is no
                // longer in use.
                return;
            } else {
                RunToRandomHidingSpot();
            }
		} else {
			RunToRandomHidingSpot();
		}
	}

	#endregion MonoBehaviour Methods

	#region Behaviour Methods

	protected virtual void RunToRandomHidingSpot() {
		if(targetToFleeFrom == null) {
			return;
		}

		// Stopping an earlier hide keeps it from restoring normal behaviour in the middle of this
		// run.
		if(currentHideAndWatch != null) {
			StopCoroutine(currentHideAndWatch);
		}
        
        
        Transform nearestHidingSpot = hidingSpots[0];

        if(hidingSpots.Count > 1) {
            foreach (Transform spot in hidingSpots)
            {
                // The loop finds the spot nearest the threat. For example, with spots A, B and C
                // and A nearest, A is taken out so the random pick is between B and C. With a
                // single spot nothing is excluded and that spot is chosen.
                if (Vector3.Distance(spot.position, targetToFleeFrom.position) < Vector3.Distance(nearestHidingSpot.position, targetToFleeFrom.position))
                {
                    nearestHidingSpot = spot;
                }
            }
            ShowDebugLog("Excluding " + nearestHidingSpot + " from " + name + " 's hidingSpots list.", LogType.Message);
            hidingSpots.Remove(nearestHidingSpot);
	   }
        

        Transform randomHidingSpot = hidingSpots[Random.Range(0, hidingSpots.Count)];
        navigator.SetTarget(randomHidingSpot);
        navigator.SetState(AINavigation.AIState.Chasing, true);

        ShowDebugLog(name + " navigating to " + randomHidingSpot + ".", LogType.Message);

        // The excluded spot is added back at the end of the list, so list order changes after each
        // run.
        if (!hidingSpots.Contains(nearestHidingSpot)) {
            hidingSpots.Add(nearestHidingSpot);
        }

        // The speed is set directly on the agent, and OnHidingSpotReached sets it back to
        // agentDefaultSpeed.
        navigator.agent.speed = fleeingSpeed;

        SetAudioLoop(fleeingLoop);

        RunCoroutine(ref currentWaitUntilHidingSpotReached, WaitUntilHidingSpotReached(randomHidingSpot.position));
	}

	protected virtual void OnHidingSpotReached() {
		ShowDebugLog(name + " reached a hiding spot", LogType.Message);

        // Any visible target sends the AI to another spot.
        if (los.visibleTargets.Count > 0)
        {
            ShowDebugLog(name + " still has visible targets! Running to new hiding spot...", LogType.Message);
            RunToRandomHidingSpot();
            return;
        }

        // Clearing the target ends the episode, so the next sighting can start a new run.
        targetToFleeFrom = null;

		navigator.agent.speed = navigator.agentDefaultSpeed;

        SetAudioLoop(hidingLoop);

		// With hidesBeforeCall 3, the count goes 2, 1, 0 and the call is made on the third hide.
		// Later hides drop it to -1, where policeCalled stops a second call and the countdown
		// stops. Starting at -1 disables it.
		if(hidesBeforeCall >= 0) {
			hidesBeforeCall--;

			if(hidesBeforeCall <= 0) {
				MakeTheCall();
			}
		}

		RunCoroutine(ref currentHideAndWatch, HideAndWatch(Random.Range(hideTimeMinMax.x, hideTimeMinMax.y)));
	}

	protected virtual void MakeTheCall() {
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

	protected void RestartPreviousBehaviour() {
        navigator.StartSpecialBehaviour();
	}
	#endregion Behaviour Methods

	#region Behaviour Loops

	protected virtual IEnumerator WaitUntilHidingSpotReached(Vector3 hidingSpot) {
		// The breakout deadline is set when the wait starts, capping each wait at
		// borkenLoopBreakoutTime seconds.
		currentBorkenLoopTimer = Time.time + borkenLoopBreakoutTime;
		// Arrival means within stoppingDistance plus 0.5, checked every 0.1 seconds from the first
		// wait on, so a run to the spot the AI stands at does not re-enter OnHidingSpotReached at once.
		yield return new WaitForSeconds(0.1f);
		while(Vector3.Distance(transform.position, hidingSpot) > navigator.agent.stoppingDistance+0.5f && Time.time < currentBorkenLoopTimer) {
			yield return new WaitForSeconds(0.1f);
		}

		OnHidingSpotReached();
	}

	protected virtual IEnumerator HideAndWatch(float hideTime) {
		float currentHideTime = Time.time + hideTime;

		while(Time.time < currentHideTime) {
			// The integer overload is used, so each turn is a whole number of degrees from 0 to
			// 179.
			float targetRotation = Random.Range(0, 180);
			Quaternion oldRot = transform.localRotation;
			Quaternion newRot = Quaternion.AngleAxis(targetRotation, transform.up) * oldRot;
			float progress = 0.0f;

			while(progress < 1f) {
				transform.localRotation = Quaternion.Lerp(oldRot, newRot, progress);
				// Progress grows by rotateSpeed per second, so a rotateSpeed of 2 turns in about
				// half a second. Turns are not shortened to fit, so hiding can run past hideTime
				// by up to one turn.
				progress += navigator.rotateSpeed * Time.deltaTime;
				yield return null;
			}

			float waitTime = Random.Range(hidingTurnWaitTimeMinMax.x, hidingTurnWaitTimeMinMax.y);
			// The pause is trimmed to the time left. With 0.4 seconds remaining and a random pick
			// of 1, the wait is 0.4.
			if(waitTime > currentHideTime - Time.time) {
				waitTime = currentHideTime - Time.time;
			}

			yield return new WaitForSeconds(waitTime);
		}

		ShowDebugLog(name + " stopped hiding. Returning to normal behaviour.", LogType.Message);

		navigator.StartSpecialBehaviour();

		if(animator != null) {
			animator.SetBool("Scared", false);
        }

        // The calling loop is kept once the police have been called, as in the flee behaviour.
        if (loopSource != null && loopSource.clip != callingLoop)
        {
            SetAudioLoop(defaultLoop);
        }
	}

	#endregion Behaviour Loops

	#region Mace

	protected virtual IEnumerator UseMace() {
		mace.UseMace();
		// The AI is not told to stop moving here. It checks each frame until the mace is done,
		// then starts the run to a hiding spot.
		while(mace.usingMace) {
			yield return null;
		}

		RunToRandomHidingSpot();
	}

	#endregion Mace
}
