/*
 * A trigger zone where a BonkieController carrying an NPC drops it off. The NPC is eliminated, the
 * hand is emptied and feedback plays. A hand in the trash state with no NPC is simply emptied.
 */
using MoreMountains.Feedbacks;
using UnityEngine;

public class TrashDropPoint : MonoBehaviour
{
    [SerializeField] MMF_Player trashDropFeedback;

    public void OnTriggerEnter(Collider other)
    {
        // The controller has to sit on the same object as the collider that enters.
        BonkieController bonkieController = other.GetComponent<BonkieController>();
        if (bonkieController == null) { return; }

        if (bonkieController.heldNPC != null)
        {
            // This must run before DropNPC, which clears heldNPC.
            bonkieController.heldNPC.Eliminate();
            bonkieController.DropNPC();
            trashDropFeedback?.PlayFeedbacks();
        }
        else if (bonkieController.CurrentHandState == BonkieController.BonkieHandState.HoldingTrash)
        {
            bonkieController.ChangeState(BonkieController.BonkieHandState.HandEmpty);
            trashDropFeedback?.PlayFeedbacks();
        }
    }
}
