/*
 * Runs the player's on-screen hand as a state machine with four states, each shown as a
 * frame-by-frame sprite animation on a UI Image. Update turns input into moves between empty hand,
 * hammer and swing. PickUpNPC and DropNPC enter and leave the trash state from outside.
 * ChangeState stores the previous state, restarts the single cached animation coroutine and picks
 * the equip or unequip feedback from the transition. PlayAnimation swaps sprites, plays
 * frame-keyed sounds and toggles frame-keyed colliders. At the end it either changes to a
 * follow-up state or loops.
 */
using System.Collections;
using System.Collections.Generic;
using MoreMountains.Feedbacks;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class BonkieController : MonoBehaviour
{
    /// <summary>
    /// Only ChangeState reads this, to decide which feedback a transition plays.
    /// </summary>
    private BonkieHandState previousHandState;
    public BonkieHandState CurrentHandState { get; private set; }
    public BonkableNPC heldNPC { get; private set; }

    #region Animation Shtuff   
    /// <summary>
    /// duration is the time for one pass over all frames, so each frame is shown for duration /
    /// frames.Length seconds.
    /// </summary>
    [System.Serializable]
    public struct BonkieAnimation
    {
        public bool loop;
        public float duration;
        public Sprite[] frames;
        public AnimationSound[] sfx;
        public AnimationCollider[] frameColliders;
    }
    [System.Serializable]
    public struct AnimationCollider
    {
        /// <summary>
        /// A collider is switched on when startFrameIndex is shown and off at endFrameIndex. For
        /// example, start 2 and end 4 keep it active during frames 2 and 3. If the two are equal,
        /// it is switched on and off in the same frame.
        /// </summary>
        public int startFrameIndex;
        public int endFrameIndex;
        public Collider col;
    }
    [System.Serializable]
    public struct AnimationSound
    {
        /// <summary>
        /// When this frame is reached, one random clip from randomClips plays, once per pass.
        /// </summary>
        public int startFrameIndex;
        public AudioClip[] randomClips;
    }

    [Header("Components")]
    [SerializeField] Image handImage;
    [SerializeField] AudioSource audioSource;

    [Header("Animations")]
    [SerializeField] BonkieAnimation anim_HandEmpty;
    [SerializeField] BonkieAnimation anim_HoldingHammer;
    [SerializeField] BonkieAnimation anim_Bonking;
    [SerializeField] BonkieAnimation anim_HoldingTrash;
    /// <summary>
    /// Holds the running animation so the next state change can stop it before starting its own.
    /// </summary>
    Coroutine currentAnim;

    [Header("Juice")]
    [SerializeField] MMF_Player equipHammerFeedback;
    [SerializeField] MMF_Player unequipHammerFeedback;
    [SerializeField] MMF_Player equipTrashFeedback;
    [SerializeField] MMF_Player unequipTrashFeedback;

    [Header("Events")]
    public UnityEvent OnHandEmptied;
    public UnityEvent OnHammerEquipped;
    public UnityEvent OnTrashEquipped;

    [Header("Debug")]
    [SerializeField] bool showDebugLogs = false;
    private enum LogType
    {
        Message,
        Warning,
        Error
    }
    #endregion

    #region CoolFunctions
    private void Start()
    {
        // CurrentHandState starts at the enum default, HandEmpty, so the previous state is also
        // HandEmpty and no unequip feedback plays.
        ChangeState(BonkieHandState.HandEmpty);
    }

    private void Update()
    {
        // Fire1 equips from an empty hand and swings from the hammer. During Bonking or
        // HoldingTrash it is ignored, so a swing cannot be restarted midway.
        if (Input.GetButtonDown("Fire1")) //IDK, left click or whatever
        {
            if (CurrentHandState == BonkieHandState.HoldingHammer)
            {
                ChangeState(BonkieHandState.Bonking);
            }
            else if (CurrentHandState == BonkieHandState.HandEmpty)
            {
                ChangeState(BonkieHandState.HoldingHammer);
            }
        }

        // Inventory switches between empty hand and hammer. It is ignored while swinging or
        // holding trash.
        if (Input.GetButtonDown("Inventory")) //Tab, by default
        {
            if (CurrentHandState == BonkieHandState.HandEmpty)
            {
                ChangeState(BonkieHandState.HoldingHammer);
            }
            else if (CurrentHandState == BonkieHandState.HoldingHammer)
            {
                ChangeState(BonkieHandState.HandEmpty);
            }
        }
    }

    public void ChangeState(BonkieHandState newState)
    {
        // There is no check for the same state, so re-entering one restarts its animation and
        // plays its feedback again.
        previousHandState = CurrentHandState;
        CurrentHandState = newState;
        ShowDebugLog(this.name + " BonkieController CurrentHandState changed to " + newState.ToString());

        switch (newState)
        {
            case (BonkieHandState.HandEmpty):
                RunCoroutine(ref currentAnim, PlayAnimation(anim_HandEmpty));

                //Don't play the sound when first starting
                if (previousHandState == BonkieHandState.HoldingHammer || previousHandState == BonkieHandState.Bonking)
                {
                    unequipHammerFeedback?.PlayFeedbacks();
                }
                else if (previousHandState == BonkieHandState.HoldingTrash)
                {
                    unequipTrashFeedback?.PlayFeedbacks();
                }
                OnHandEmptied.Invoke();
                break;

            case (BonkieHandState.HoldingHammer):
                RunCoroutine(ref currentAnim, PlayAnimation(anim_HoldingHammer));
                // After a swing returns here, the equip feedback is skipped, but OnHammerEquipped
                // still fires on every swing.
                if (previousHandState != BonkieHandState.Bonking) { equipHammerFeedback?.PlayFeedbacks(); }
                OnHammerEquipped.Invoke();
                break;

            case (BonkieHandState.Bonking):
                // Passing HoldingHammer as the end state makes the swing return to the held hammer
                // when its frames finish.
                RunCoroutine(ref currentAnim, PlayAnimation(anim_Bonking, BonkieHandState.HoldingHammer));
                break;

            case (BonkieHandState.HoldingTrash):
                RunCoroutine(ref currentAnim, PlayAnimation(anim_HoldingTrash));
                equipTrashFeedback?.PlayFeedbacks();
                OnTrashEquipped.Invoke();
                break;
        }
    }

    /// <summary>
    /// Called from BonkableNPC.GetBonked. A second pickup replaces the held NPC without any check.
    /// </summary>
    public void PickUpNPC(BonkableNPC npc)
    {
        heldNPC = npc;
        ChangeState(BonkieHandState.HoldingTrash);
    }

    public void DropNPC()
    {
        if (heldNPC == null)
        {
            // Warnings are logged even when showDebugLogs is off.
            ShowDebugLog("DropNPC() was called on " + this.name + ", but no NPC is currently held!", LogType.Warning);
            return;
        }

        heldNPC = null;
        ChangeState(BonkieHandState.HandEmpty);
    }

    /// <summary>
    /// The ref parameter lets this replace the caller's cached field with the new coroutine.
    /// </summary>
    void RunCoroutine(ref Coroutine cachedCoroutine , IEnumerator coroutineToRun)
    {
        if (cachedCoroutine != null) { StopCoroutine(cachedCoroutine); }
        cachedCoroutine = StartCoroutine(coroutineToRun);
    }

    void ShowDebugLog(string message, LogType logType = LogType.Message)
    {
        // Only plain messages depend on showDebugLogs; warnings and errors always go through.
        if (!showDebugLogs && logType == LogType.Message) { return; }
        switch (logType)
        {
            case (LogType.Message):
                Debug.Log("BonkerLog - " + message);
                break;
            case (LogType.Warning):
                Debug.LogWarning("BonkerLog - " + message);
                break;
            case (LogType.Error):
                Debug.LogError("BonkerLog - " + message);
                break;
        }
    }

    /// <summary>
    /// The default endState of Null means no follow-up state, so the loop flag decides what happens
    /// at the end.
    /// </summary>
    IEnumerator PlayAnimation(BonkieAnimation anim , BonkieHandState endState = BonkieHandState.Null)
    {      
        for (int frameIndex = 0; frameIndex < anim.frames.Length; frameIndex++)
        {
            handImage.sprite = anim.frames[frameIndex];

            //SFX
            for (int i = 0; i < anim.sfx.Length; i++)
            {
                if (frameIndex == anim.sfx[i].startFrameIndex)
                {
                    // The integer Random.Range excludes its maximum, so the index stays inside
                    // randomClips.
                    int clipIndex = Random.Range(0,anim.sfx[i].randomClips.Length);
                    audioSource.PlayOneShot(anim.sfx[i].randomClips[clipIndex]);
                }
            }
            //Colliders
            for (int i = 0; i < anim.frameColliders.Length; i++)
            {
                if (frameIndex == anim.frameColliders[i].startFrameIndex)
                {
                    anim.frameColliders[i].col.enabled = true;
                }
                if (frameIndex == anim.frameColliders[i].endFrameIndex)
                {
                    anim.frameColliders[i].col.enabled = false;
                }
            }

            yield return new WaitForSeconds(anim.duration / anim.frames.Length); //Divide the total time it takes for the animation to play out by the amount of frames to get the time in between each frame. 
        }

        //End of the coroutine, set all colliders to inactive
        for (int i = 0; i < anim.frameColliders.Length; i++)
        {
            // Every listed collider is turned off here, even one whose endFrameIndex was never
            // reached.
            anim.frameColliders[i].col.enabled = false;
        }

        //Check for loop within the animation struct
        if (endState != BonkieHandState.Null) { ChangeState(endState); }
        else if (anim.loop) { currentAnim = StartCoroutine(PlayAnimation(anim)); }
    }
    #endregion

    public enum BonkieHandState
    {
        HandEmpty,
        HoldingHammer,
        Bonking,
        HoldingTrash,
        /// <summary>
        /// Not a real hand state; PlayAnimation uses it to mean "no follow-up state".
        /// </summary>
        Null
    }
}
