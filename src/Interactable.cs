/*
 * Lets a tagged collider inside this trigger press the Interact button to fire OnInteract, after
 * which the object can disable or destroy itself. Entering shows the prompt objects and leaving
 * hides them. A static flag shared by every instance can block all interaction, and subclasses
 * hook in through the virtual methods.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Collider))]
public class Interactable : MonoBehaviour
{
    #region Variables

    [SerializeField]
    protected GameObject[] interactPromptObjects;

    [SerializeField]
    protected List<string> interactorTags = new List<string>();

    public enum AfterInteractionMode
    {
        DoNothing,
        DisableGameObject,
        DisableScript,
        Destroy
    }
    public AfterInteractionMode AfterInteraction;

    public UnityEvent OnInteract;

    /// <summary>
    /// Because this is static, one switch gates every interactable; the note gallery clears it
    /// while the gallery is open.
    /// </summary>
    public static bool InteractingAllowed = true;

    protected bool interactorInRange;
    protected Collider lastColliderInRange;

    #endregion

    #region Functions

    protected virtual void Start()
    {
        TogglePromptObjects(false);
    }

    protected virtual void Update()
    {
        if (Input.GetButtonDown("Interact") && interactorInRange && InteractingAllowed)
        {
            HandleInteractInput();
        }
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        if (interactorTags.Contains(other.tag))
        {
            interactorInRange = true;
            lastColliderInRange = other;
            TogglePromptObjects(true);
        }
    }

    protected virtual void OnTriggerExit(Collider other)
    {
        // Only the most recent interactor to enter can end the range, so if two tagged colliders
        // overlap, the first one to leave does not hide the prompt.
        if (other == lastColliderInRange)
        {
            interactorInRange = false;
            TogglePromptObjects(false);
        }
    }

    protected void TogglePromptObjects(bool enabled)
    {
        foreach (var item in interactPromptObjects)
        {
            item.SetActive(enabled);
        }
    }

    /// <summary>
    /// The context menu entry lets the interaction run from the editor, skipping the input, range
    /// and InteractingAllowed checks.
    /// </summary>
    [ContextMenu("Force Interaction")]
    protected virtual void HandleInteractInput()
    {
        Interact();
        DoAfterInteraction();
    }

    public virtual void Interact()
    {
        OnInteract.Invoke();
    }

    public virtual void DoAfterInteraction()
    {
        switch (AfterInteraction)
        {
            case AfterInteractionMode.DisableGameObject:
                gameObject.SetActive(false);
                break;
            case AfterInteractionMode.DisableScript:
                enabled = false;
                break;
            case AfterInteractionMode.Destroy:
                Destroy(gameObject);
                break;
            default:
                break;
        }
    }

    #endregion
}
