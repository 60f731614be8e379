// Stand-in for the first-person controller asset (FirstPersonAIO): the members the scripts call. No movement
// or look code; pausing frees the cursor and unpausing locks it again.
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class FirstPersonAIO : MonoBehaviour
{
    public Camera playerCamera;
    public float mouseSensitivity = 10;
    public bool isCrouching;
    public bool controllerPauseState;
    [HideInInspector] public Rigidbody fps_Rigidbody;

    void Awake()
    {
        fps_Rigidbody = GetComponent<Rigidbody>();
    }

    /// <summary>Flips the pause state.</summary>
    public void ControllerPause()
    {
        controllerPauseState = !controllerPauseState;
        Cursor.visible = controllerPauseState;
        Cursor.lockState = controllerPauseState ? CursorLockMode.None : CursorLockMode.Locked;
    }
}
