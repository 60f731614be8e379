/*
 * An NPC that reacts to a bonk in one of two ways. If it is marked trashable, it goes into the
 * bonker's hand and its object is deactivated. Otherwise it is eliminated and its Dead animation
 * flag is set. Elimination sets the flag, moves the object to eliminatedLayer, and notifies C#
 * subscribers first and UnityEvent listeners second.
 */
using MoreMountains.Feedbacks;
using UnityEngine;
using UnityEngine.Events;

public class BonkableNPC : MonoBehaviour, IBonkable
{
    public delegate void Eliminated();
    public event Eliminated OnEliminated;

    public bool eliminated { get; private set; } = false;
    public int eliminatedLayer = 10;
    [HideInInspector] public bool getTrashed = false;

    public bool cancelPoliceOnBonk = true;

    public UnityEvent EliminatedEvent;

    private Animator animator;

    private void Awake()
    {
        animator = GetComponentInChildren<Animator>();
        // Starts false, so only something that runs after Awake, such as the quest tracker's
        // Start, can turn it on.
        getTrashed = false;
    }

    public virtual void GetBonked(BonkieController bonkieController)
    {
        // Once eliminated, further bonks do nothing.
        if (eliminated) { return; }

        if (cancelPoliceOnBonk) { PoliceManager.Instance.CancelPoliceCall(this.gameObject); }

        print(this.name + " got bonked.");
        if (bonkieController != null && getTrashed)
        {
            bonkieController.PickUpNPC(this);
            // A picked-up NPC is only hidden here, not eliminated; TrashDropPoint calls Eliminate
            // when it is dropped off.
            this.gameObject.SetActive(false);
        }
        else
        {
            Eliminate();
            animator.SetBool("Dead", true);
        }
    }

    public void Eliminate()
    {
        eliminated = true;
        this.gameObject.layer = eliminatedLayer;

        OnEliminated?.Invoke();
        EliminatedEvent.Invoke();
    }
}
