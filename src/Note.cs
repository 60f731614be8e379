/*
 * A pickup note whose UI button stays non-interactable until the note is first interacted with,
 * and then stays usable.
 */
using UnityEngine;
using UnityEngine.UI;

public class Note : Interactable
{
    [SerializeField]
    protected Button uiNote;

    [Tooltip("The note's text")]
    public string text;

    protected override void Start()
    {
        base.Start();
        uiNote.interactable = false;
    }

    public override void Interact()
    {
        base.Interact();
        uiNote.interactable = true;
    }
}
