/*
 * Turns target sightings into a chase of the closest visible target. Each acquisition restarts a
 * forget deadline, and Update stops the chase once that deadline passes, then waits
 * delayAfterForget seconds before restarting the navigator's special behaviour. A first sighting
 * can also pause the agent, play a sound and an animation, and run the scare block. A cooldown
 * checked in Update limits how often that can happen. All timers are absolute Time.time deadlines
 * rather than countdowns.
 */
using UnityEngine;
using Fungus;

public class AIBehaviour_Chase : AIBehaviour {

    #region Chasing

    protected bool chasing = false;

    [Header("AI Chase Behaviour - Chasing")]
    [Tooltip("If this number is non-negative, the AI's NavMeshAgent speed will be overridden with this value while the AI is chasing.")]
    public float agentSpeedOverride = -1.0f;

    #endregion Chasing

    #region On Target Spotted

    [Header("AI Chase Behaviour - On Target Spotted")]
    [Tooltip("The number of seconds the AI will pause when the player is first spotted")]
    [Min(0.0f)]
    public float delayOnTargetSpotted = 0.0f;
    /// <summary>
    /// Until Time.time reaches this deadline, OnTargetsAcquired returns at once, so the spotted
    /// pause cannot be cut short by a new acquisition.
    /// </summary>
    protected float currentDelayOnTargetSpottedTimer = 0.0f;

    [Tooltip("How many seconds must pass after a target spotted delay/animation has occured before another can activate")]
    public float targetSpottedCooldown = 10.0f;
    protected float currentTargetSpottedCooldownTimer = 0.0f;
    /// <summary>
    /// Cleared by TargetSpotted and set again by Update once the cooldown deadline has passed.
    /// </summary>
    protected bool targetSpottedEffectsAllowed = true;

    [Tooltip("Whether or not to play an animation when a target is spotted")]
    public bool animationOnTargetSpotted = false;

    #endregion On Target Spotted

    #region Forgetting

    [Header("AI Chase Behaviour - Forget")]
    [Tooltip("How long in seconds the AI must not be able to see its target before it forgets about them and stops chasing")]
    public float forgetTargetTime = 10.0f;
    /// <summary>
    /// Absolute Time.time at which Update gives up the chase; each successful OnTargetsAcquired
    /// pushes it forward.
    /// </summary>
    protected float currentForgetTargetTimer = 0.0f;

    [Tooltip("The number of seconds the AI will pause after forgetting their target before returning to their normal behaviour")]
    [Min(0.0f)]
    public float delayAfterForget = 3.0f;
    protected float currentDelayAfterForgetTimer = 0.0f;
    protected bool delayingAfterForgetting = false;

    #endregion Forgetting

    #region Audio

    [Header("AI Chase Behaviour - Audio")]
    [SerializeField] protected AudioClip targetSpottedSound;
    [SerializeField] protected AudioClip chasingLoop;

    #endregion Audio

    #region Face Animations

    [Header("AI Chase Behaviour - Face Change")]
    public BlockReference anger;
    [Header("AI Chase Behaviour - Face Change")]
    public BlockReference scare;
    [Header("AI Chase Behaviour - Face Change")]
    public BlockReference idle;
    #endregion Face Animations

    #region MonoBehaviour Methods

    protected override void Awake() {
        debugLogTag = "AI Chase Behaviour - ";
        base.Awake();
    }

	void Update () {
        if(chasing) {
            // For example, with forgetTargetTime 10 and a last acquisition at t = 20, StopChasing
            // runs on the first frame at or after t = 30.
            if(Time.time >= currentForgetTargetTimer) {
                ShowDebugLog(name + " forgot target.", LogType.Message);
                StopChasing();
            }
		}

		// With delayAfterForget 3, that chase ending at t = 30 restarts the previous behaviour at
		// t = 33, unless a new acquisition clears the flag first.
		if(delayingAfterForgetting) {
			if(Time.time >= currentDelayAfterForgetTimer) {
				delayingAfterForgetting = false;
				RestartPreviousBehaviour();
            }
		}

        // For example, with targetSpottedCooldown 10 and effects played at t = 5, they become
        // allowed again on the first frame after t = 15.
        if(Time.time > currentTargetSpottedCooldownTimer) {
           targetSpottedEffectsAllowed = true;
        }
	}

    public override void OnTargetsAcquired() {
        base.OnTargetsAcquired();

        // If we don't actually see anything, return and continue normal behaviour
        if(los.visibleTargets.Count < 1) {
            return;
        }

		if(Time.time < currentDelayOnTargetSpottedTimer) {
			return;
		}
        
        // The special behaviour is stopped on every acquisition that gets this far, whether or not
        // a chase was already running.
        navigator.StopSpecialBehaviour();

        bool playedTargetSpottedEffects = false;
        // The spotted effects run only when a chase is starting and the cooldown allows them. A
        // target seen again mid-chase goes straight on.
        if(!chasing && targetSpottedEffectsAllowed) {
            TargetSpotted();
            playedTargetSpottedEffects = true;
        }

        navigator.SetTarget(los.ClosestTarget());
        navigator.SetState(AINavigation.AIState.Chasing, true);
        chasing = true;

        // The chasing loop, the speed override and the anger block apply only to targets tagged
        // Player. Other targets are still chased with plain navigation.
        if (los.ClosestTarget().tag == "Player")
        {
            // Comparing the current clip first keeps repeated acquisitions from restarting the
            // loop, since SetAudioLoop stops and replays the source.
            if (loopSource != null && loopSource.clip != chasingLoop && chasingLoop != null)
            {
                SetAudioLoop(chasingLoop);
            }

            // TargetSpotted has just zeroed the speed and scheduled a restore, so the override is
            // skipped on that call. It is applied on a later acquisition of the same chase
            // instead.
            if (!playedTargetSpottedEffects)
            {
                if (agentSpeedOverride >= 0)
                {
                    navigator.SetAgentSpeed(agentSpeedOverride);
                }

                anger.Execute();
            }
        }

        currentForgetTargetTimer = Time.time + forgetTargetTime;
        // A sighting during the post-forget pause cancels the pending restart, so the special
        // behaviour stays stopped while the chase goes on.
        delayingAfterForgetting = false;

        ShowDebugLog(name + " is now chasing " + los.ClosestTarget().gameObject.name, LogType.Message);
    }

    #endregion MonoBehaviour Methods

    #region Chase Methods

    protected virtual void TargetSpotted() {
        // Stop the AI's movement for delayOnTargetSpotted seconds, play the targetSpotted animation
        navigator.SetAgentSpeed(0.0f);
		// Invoke calls the navigator's RestoreAgentSpeed by name after the delay. With
		// delayOnTargetSpotted 2 at t = 5, the agent stands still until t = 7, which matches the
		// deadline set below.
		navigator.Invoke("RestoreAgentSpeed", delayOnTargetSpotted);

		if(animationOnTargetSpotted && navigator.animator != null) {
			navigator.animator.SetTrigger("Aggro");
		}

        PlaySoundEffect(targetSpottedSound);
        scare.Execute();

        currentDelayOnTargetSpottedTimer = Time.time + delayOnTargetSpotted;
        currentTargetSpottedCooldownTimer = Time.time + targetSpottedCooldown;
        targetSpottedEffectsAllowed = false;
    }

    public virtual void StopChasing() {
        chasing = false;
    	navigator.SetTarget(null);

        // Speed is restored only when an override may have changed it. Otherwise the agent keeps
        // whatever speed it has.
        if(agentSpeedOverride >= 0) {
            navigator.RestoreAgentSpeed();
        }

        SetAudioLoop(defaultLoop);

        idle.Execute();

        ShowDebugLog(name + " stopped chasing.", LogType.Message);

        // delayAfterForget has a minimum of zero, so a value of 0 still sets the flag, and Update
        // restarts the behaviour on its next frame.
        if(delayAfterForget >= 0.0f) {
        	currentDelayAfterForgetTimer = Time.time + delayAfterForget;
        	delayingAfterForgetting = true;
        }
    }

   

    protected void RestartPreviousBehaviour() {
        navigator.StartSpecialBehaviour();
    }

    #endregion Chase Methods
}
