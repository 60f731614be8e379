/*
 * Drives the note UI. The Inventory button toggles a gallery, which pauses the player controller
 * and blocks interactables while it is open. A note panel is either snapped or slid between its
 * hide and show positions, with its return button enabled to match. Note text comes from a string,
 * a plain note or a code note's built text, and every visibility change first cancels any slide in
 * progress.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class NoteUIFunctions : MonoBehaviour
{

    #region Variables - Inspector

    [Header("Note Gallery")]
    [SerializeField]
    private GameObject noteGallery;

    [SerializeField]
    private GameObject noteGalleryIcon;
    private bool galleryVisible = false;

    [Header("Note Display")]
    [SerializeField]
    private RectTransform noteDisplayMover;

    [SerializeField]
    private Button noteReturnButton;

    [SerializeField]
    private Text noteText;
    private Color noteDisplayPanelColor;

    [Header("Note Popup Settings")]
    [SerializeField]
    private float noteShowTime = 0.3f;

    [SerializeField]
    private float noteHideTime = 0.1f;

    [SerializeField]
    private Vector3 noteShowPosition;

    [SerializeField]
    private Vector3 noteHidePosition;

    #endregion

    #region Variables - Locals

    /// <summary>
    /// noteMoveCancelPos holds the end of the last slide that started, and currentMoveNote keeps
    /// the running coroutine so that it can be stopped.
    /// </summary>
    private Vector3 noteMoveCancelPos; private IEnumerator currentMoveNote;

    private FirstPersonAIO playerController;


    #endregion

    #region Functions - Main

    private void Start()
    {
        playerController = FindObjectOfType<FirstPersonAIO>();

        // This must follow the lookup above, because SetGalleryVisibility uses playerController.
        SetGalleryVisibility(false);
        if (noteDisplayMover != null)
        {
            noteDisplayMover.localPosition = noteHidePosition;
        }
    }

    private void Update()
    {
        if (Input.GetButtonDown("Inventory") && isActiveAndEnabled)
        {
            ToggleGalleryVisibility();
        }
    }

    #endregion

    #region Functions - Note Text

    public void SetNoteText(string textToDisplay)
    {
        noteText.text = textToDisplay;
    }

    public void SetNoteTextFromNote(Note note)
    {
        noteText.text = note.text;
    }

    public void SetNoteTextFromNote(CodeNote codeNote)
    {
        // C# picks this overload at compile time only when the argument's static type is CodeNote;
        // a CodeNote passed as a Note gets its plain text.
        noteText.text = codeNote.FinalText;
    }

    #endregion

    #region Functions - Note Visibility

    /// <summary>
    /// Sets note visibility by immediately setting note display position
    /// </summary>
    public void SetNoteVisibility(bool visible)
    {
        CancelNoteMovement();

        if (visible)
        {
            if (noteDisplayMover != null)
            {
                noteDisplayMover.localPosition = noteShowPosition;
            }

            if (noteReturnButton != null)
                noteReturnButton.interactable = true;
        }
        else
        {
            if (noteDisplayMover != null)
            {
                noteDisplayMover.localPosition = noteHidePosition;
            }

            if (noteReturnButton != null)
                noteReturnButton.interactable = false;
        }
    }

    /// <summary>
    /// Sets note visibility by moving visible or offscreen
    /// </summary>
    public void AnimateNote(bool visible)
    {
        CancelNoteMovement();

        if (visible)
        {
            currentMoveNote = MoveNote(noteHidePosition, noteShowPosition, noteShowTime, true);
            noteReturnButton.interactable = true;
        }
        else
        {
            currentMoveNote = MoveNote(noteShowPosition, noteHidePosition, noteHideTime, false);
            noteReturnButton.interactable = false;
        }

        StartCoroutine(currentMoveNote);
    }

    public void ToggleGalleryVisibility()
    {
        SetGalleryVisibility(!galleryVisible);
    }

    public void SetGalleryVisibility(bool visible)
    {

        noteGallery.SetActive(visible);
        noteGalleryIcon.SetActive(!visible);
        galleryVisible = visible;

        // Opening or closing the gallery always snaps the note panel offscreen.
        SetNoteVisibility(false);

        playerController.controllerPauseState = !visible;
        playerController.ControllerPause();

        // While the gallery is open, the Interact button cannot trigger any interactable behind
        // it.
        Interactable.InteractingAllowed = !visible;
    }

    private void CancelNoteMovement()
    {
        if (currentMoveNote != null)
        {
            StopCoroutine(currentMoveNote);
            // Stopping mid-slide jumps the panel to that slide's end position rather than leaving
            // it partway; because the reference is kept, later cancels also snap to the last
            // slide's end.
            noteDisplayMover.localPosition = noteMoveCancelPos;
        }
    }

    #endregion

    #region Coroutines

    private IEnumerator MoveNote(Vector3 startPos, Vector3 endPos, float moveTime, bool transToColor)
    {
        noteMoveCancelPos = endPos;

        // With a noteShowTime of 0.3, the speed is about 3.33 per second, so the slide takes
        // roughly 0.3 s.
        float moveSpeed = 1 / moveTime;
        float progress = 0;

        while (progress < 1)
        {
            noteDisplayMover.localPosition = Vector3.Lerp(startPos, endPos, progress);

            progress += moveSpeed * Time.deltaTime;

            yield return null;
        }

        // progress usually passes 1 between frames while the last lerp stopped short of it, so
        // this final set places the panel exactly at endPos.
        noteDisplayMover.localPosition = endPos;
    }

    #endregion
}
