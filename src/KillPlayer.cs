/*
 * Kills the player when a collider carrying the first-person controller enters this trigger. It
 * disables the listed objects, turns the AI toward the player, freezes the controller, turns the
 * camera toward the killer and plays a kill animation. It can then hand the camera to a physics
 * prefab after a delay, fire afterRigidbody, fade out and load a kill scene. Most steps are
 * skipped when their field is unset or zero.
 */
using Fungus;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class KillPlayer : MonoBehaviour
{
    [Tooltip("If positive, rotates the player's camera to face the killer")]
    [SerializeField]
    protected float rotateCameraSpeed = 2f;

    [Tooltip("Any GameObjects in this array get disabled when the kill happens")]
    [SerializeField]
    protected GameObject[] disableOnKillObjects;

    [Tooltip("If assigned, plays a kill animation")]
    [SerializeField]
    protected Animator animator;

    [Tooltip("If the player's camera rotates, it looks at the killer's transform position with this offset")]
    [SerializeField]
    protected Vector3 playerLookOffset;

    [Tooltip("If assigned, rotates the AI towards the player")]
    [SerializeField]
    protected AINavigation navigator;

    [Tooltip("If navigator is assigned and this value is greater than 0, this value will override their normal rotate speed")]
    [SerializeField]
    protected float navigatorOverrideRotateSpeed;

    [Tooltip("If assigned, does a rigidbody camera death thing")]
    [SerializeField]
    protected GameObject deathCameraRigidbodyPrefab;

    [Tooltip("If deathCameraRigidbodyPrefab is assigned, waits this many seconds before doing the camera rigidbody death thing")]
    [SerializeField]
    protected float deathCameraRigidbodyDelay = 3f;

    public UnityEvent afterRigidbody;

    [Tooltip("If assigned, fades the scene to black on kill")]
    [SerializeField]
    protected UIFader fader;

    [Tooltip("If assigned, loads this scene on kill")]
    [SerializeField]
    protected string killSceneName;

    [Tooltip("If killSceneName is assigned, waits this many seconds before loading the kill scene")]
    [SerializeField]
    protected float killSceneLoadDelay = 5f;

    protected virtual void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<FirstPersonAIO>() != null)
        {
            StartCoroutine(PerformDeathFunctions(other.transform));
        }
    }

    protected IEnumerator PerformDeathFunctions(Transform playerTransform)
    {
        foreach (GameObject item in disableOnKillObjects)
        {
            item.SetActive(false);
        }

        if (navigator != null)
        {
            // Disabling the NavMeshAgent stops it moving, leaving the AI only to turn toward where
            // the player stood.
            navigator.agent.enabled = false;

            if (navigatorOverrideRotateSpeed > 0)
                navigator.rotateSpeed = navigatorOverrideRotateSpeed;

            navigator.RotateTowardsPoint(playerTransform.position);
        }

        FirstPersonAIO playerController = playerTransform.GetComponent<FirstPersonAIO>();

        if (playerController != null)
        {
            playerController.enabled = false;
            // The cursor is unlocked and the rigidbody's velocity is zeroed, so the frozen player
            // stops sliding and can use the mouse.
            Cursor.lockState = CursorLockMode.None;
            playerController.fps_Rigidbody.velocity = Vector3.zero;

            // A speed of zero or less skips the turn entirely.
            if (rotateCameraSpeed > 0f)
                StartCoroutine(CamLookAtPoint(playerController.playerCamera.transform));
        }

        if (animator != null)
        {
            animator.SetTrigger("Kill");
        }

        // The camera is re-parented under the spawned prefab at its current position, so it
        // follows the prefab from then on; when this step is skipped, afterRigidbody fires at once
        // without the delay.
        if (playerController != null && deathCameraRigidbodyPrefab != null)
        {
            yield return new WaitForSeconds(deathCameraRigidbodyDelay);

            GameObject newDeathCam = Instantiate(deathCameraRigidbodyPrefab);
            newDeathCam.transform.position = playerController.playerCamera.transform.position;
            playerController.playerCamera.transform.SetParent(newDeathCam.transform);
        }

        afterRigidbody.Invoke();

        if (fader != null)
        {
            fader.FadeIn();
        }

        // With the defaults, a kill that uses a death camera loads the scene 3 + 5 = 8 seconds
        // after contact.
        if (killSceneName != "")
        {
            yield return new WaitForSeconds(killSceneLoadDelay);
            SceneManager.LoadScene(killSceneName);
        }
    }

    protected IEnumerator CamLookAtPoint(Transform camTransform)
    {
        Vector3 startLookPoint = camTransform.position + camTransform.forward;
        // The target is computed once, so a killer that keeps moving is not followed; the offset
        // is added in world axes to this object's position.
        Vector3 endLookPoint = transform.position + playerLookOffset;

        float progress = 0f;

        while (progress < 1f)
        {
            camTransform.LookAt(Vector3.Lerp(startLookPoint, endLookPoint, progress));
            // At a speed of 2, progress reaches 1 in about half a second.
            progress += rotateCameraSpeed * Time.deltaTime;
            yield return null;
        }
    }
}
