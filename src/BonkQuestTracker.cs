/*
 * Ends the level in a win once every NPC in QuestNPCs is eliminated. While enabled it listens to
 * each NPC's OnEliminated and recounts all targets on every notice. On completion it cancels and
 * deactivates the police manager, can freeze the player, plays feedback, raises the UnityEvent,
 * and then fades in the win screen and frees the cursor.
 */
using System.Collections;
using System.Collections.Generic;
using MoreMountains.Feedbacks;
using UnityEngine;
using UnityEngine.Events;

public class BonkQuestTracker : MonoBehaviour
{
    public List<BonkableNPC> QuestNPCs = new List<BonkableNPC>();

    [Header("Winning")]
    [SerializeField] FirstPersonAIO player;
    [SerializeField] bool disablePlayerMovementOnWin = true;
    [SerializeField] MMF_Player allTargetsEliminatedFeedback;
    public UnityEvent OnAllTargetsEliminated;
    [SerializeField] float winUIShowDelay = 1;
    [SerializeField] CanvasGroup winUI;
    [SerializeField] float winUIFadeInTime = 3;

    private void Awake()
    {
        if (player == null) { player = FindObjectOfType<FirstPersonAIO>(); }
    }

    private void Start()
    {
        //Make all NPCs trashable if they aren't already (NPC is trashable if they can be equipped in the trash can hand)
        foreach (BonkableNPC npc in QuestNPCs)
        {
            // BonkableNPC resets this flag to false in its own Awake, so setting it has to happen
            // later, which Start does.
            npc.getTrashed = true;
        }

        // The win UI starts hidden and fully transparent, and only FadeInWinUI brings it back.
        winUI.alpha = 0;
        winUI.gameObject.SetActive(false);
    }

    private void CheckBonkTargets()
    {
        // The count comes from each NPC's eliminated flag, so an NPC that raises its event again
        // is still counted only once.
        int eliminatedTargets = 0;
        for (int i = 0; i < QuestNPCs.Count; i++)
        {
            if (QuestNPCs[i].eliminated) { eliminatedTargets += 1; }
        }

        if (eliminatedTargets == QuestNPCs.Count) { AllTargetsEliminated();}

    }

    void AllTargetsEliminated()
    {
        print("All targets eliminated. Contract complete.");
        // Passing true stops the timer even if other callers are still listed. Deactivating the
        // manager then makes CallThePolice turn away any later calls.
        PoliceManager.Instance.CancelPoliceCall(this.gameObject, true);
        PoliceManager.Instance.gameObject.SetActive(false);

        if (disablePlayerMovementOnWin)
        {
            player.enabled = false;
            player.fps_Rigidbody.Sleep();
        }

        allTargetsEliminatedFeedback?.PlayFeedbacks();
        OnAllTargetsEliminated.Invoke();
        StartCoroutine(FadeInWinUI());

    }

    private void OnEnable()
    {
        foreach (BonkableNPC npc in QuestNPCs)
        {
            // Subscriptions follow the enabled state. An NPC added to the list while this is
            // enabled is not heard from until the next OnEnable.
            npc.OnEliminated += CheckBonkTargets;
        }
    }

    private void OnDisable()
    {
        foreach (BonkableNPC npc in QuestNPCs)
        {
            npc.OnEliminated -= CheckBonkTargets;
        }
    }

    IEnumerator FadeInWinUI()
    {
        yield return new WaitForSeconds(winUIShowDelay);

        winUI.gameObject.SetActive(true);

        // With a 3-second fade, progress grows by about 0.333 per second and the loop ends after
        // about 3 seconds. The alpha is then set to exactly 1, because the last lerp value is
        // below 1.
        float fadeSpeed = 1 / winUIFadeInTime;
        float progress = 0;
        while (progress < 1)
        {
            winUI.alpha = Mathf.Lerp(0, 1, progress);
            progress += fadeSpeed * Time.deltaTime;
            yield return null;
        }
        winUI.alpha = 1;

        // The cursor is unlocked and shown only after the fade has finished.
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }
}
