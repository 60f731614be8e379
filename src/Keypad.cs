/*
 * Runs a code keypad: button presses append characters to the display, and once it holds enough
 * characters the entry is compared with the generator's main and secret codes. The main code fades
 * out and loads a scene named by the scene flowchart. The secret code freezes agents and the
 * player, steers the camera, plays a reveal animation and loads the secret scene. Any other entry
 * is cleared.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
public class Keypad : MonoBehaviour
{
    [SerializeField]
    private GameObject keypadUI;
    private Animator animatorUI;

    [SerializeField]
    private GameObject keypad3D;
    private Animator animator3D;

    [SerializeField]
    private Text keypadText;

    [SerializeField]
    private GameObject[] toggleWithKeypadUI;

    [SerializeField]
    private UIFader fader;

    [SerializeField]
    private CodeGenerator TheBlockchain;

    [SerializeField]
    private Fungus.Flowchart sceneFlow;

    [Tooltip("If successSceneName is assigned, waits this many seconds before loading the success scene")]
    [SerializeField]
    private float successSceneLoadDelay = 5f;

    [Header("Success Scene")]
    public UnityEvent OnSuccessSceneInitiated;

    [Tooltip("If assigned, loads this scene on kill")]
    public string successSceneName;

    [Tooltip("Waits this many seconds after entering the secret code")]
    [SerializeField]
    private float secretCodeEnterDelay = 1f;

    [Tooltip("Waits this many seconds after revealing the secret")]
    [SerializeField]
    private float secretRevealDelay = 1f;

    [Header("Secret Scene")]
    public UnityEvent OnSecretSceneInitiated;

    [Tooltip("Where the player camera should be forced to go when the secret is revealed")]
    [SerializeField]
    private Transform playerCamViewPosition;

    [Tooltip("Where the player camera should be forced to look when the secret is revealed")]
    [SerializeField]
    private Transform playerCamLookTarget;

    [Tooltip("How fast the player camera should be forced into position when the secret is revealed")]
    [SerializeField]
    private float playerCamMoveSpeed = 1f;

    [Tooltip("If successSceneName is assigned, waits this many seconds before loading the success scene")]
    [SerializeField]
    private float secretSceneLoadDelay = 5f;

    [Tooltip("If assigned, loads this scene on kill")]
    public string secretSceneName;

    [Header("Sound")]
    [SerializeField]
    private AudioClip backspaceSound;

    [SerializeField]
    private AudioClip invalidSound;

    [SerializeField]
    private AudioClip successSound;

    [SerializeField]
    private AudioClip secretSound;

    [SerializeField]
    private AudioClip knifeSound;

    // Cache
    private AudioSource audioSource;
    private FirstPersonAIO playerController;

    // Initialize/Topup
    private void Awake()
    {
        // These caches are filled in Awake, before Start hides keypadUI, so the UI animator is
        // looked up while that object is still active.
        audioSource = GetComponent<AudioSource>();
        playerController = FindObjectOfType<FirstPersonAIO>();
        animatorUI = keypadUI.GetComponentInChildren<Animator>();
        animator3D = keypad3D.GetComponentInChildren<Animator>();
    }

    private void Start()
    {
        keypadUI.SetActive(false);
    }

    public void AddTextToDisplay(string text)
    {
        keypadText.text += text;

        // The check fires once the text holds as many digits as there are codeNumbers.
        if (keypadText.text.Length >= TheBlockchain.codeNumbers.Count)
        {
            CheckSuccess();
        }
    }

    public void Backspace()
    {
        // On an empty display, Backspace does nothing and plays no sound.
        if (keypadText.text.Length >= 1)
        {
            keypadText.text = keypadText.text.Substring(0, keypadText.text.Length - 1);
            PlaySound(backspaceSound);
        }
    }

    public void CheckSuccess()
    {
        // The main code is checked first, so the secret branch runs only when the entry differs
        // from the main code; a wrong entry empties the display for a new attempt.
        if (keypadText.text == TheBlockchain.TheCode.ToString())
        {
            StartCoroutine(PerformSuccessFunctions());
        }
        else if (keypadText.text == TheBlockchain.TheSecretCode.ToString())
        {
            StartCoroutine(PerformSecretFunctions());
        }
        else
        {
            PerformInvalidFunctions();
        }
    }

    public void PerformInvalidFunctions()
    {
        PlaySound(invalidSound);
        keypadText.text = "";

        if (animatorUI != null)
        {
            animatorUI.SetTrigger("Fail");
        }
    }

    /// <summary>
    /// Coroutine for success-related functions
    /// </summary>
    IEnumerator PerformSuccessFunctions()
    {
        OnSuccessSceneInitiated.Invoke();
        PlaySound(successSound);

        if (fader != null)
        {
            fader.FadeIn();
        }

        // The inspector value is replaced on every success by the flowchart's sceneToChange
        // string, and an empty string skips both the delay and the load.
        successSceneName = sceneFlow.GetStringVariable("sceneToChange");
        
        if (successSceneName != "")
        {
            yield return new WaitForSeconds(successSceneLoadDelay);
            SceneManager.LoadScene(successSceneName);
        }
    }

    /// <summary>
    /// Coroutine for secret-related functions
    /// </summary>
    IEnumerator PerformSecretFunctions()
    {
        OnSecretSceneInitiated.Invoke();

        PlaySound(successSound);
        PlaySound(secretSound);

        // Every NavMeshAgent in the scene is disabled, so nothing keeps moving during the reveal.
        foreach (NavMeshAgent agent in FindObjectsOfType<NavMeshAgent>())
        {
            agent.enabled = false;
        }

        FirstPersonAIO firstPerson = FindObjectOfType<FirstPersonAIO>();

        if (firstPerson != null)
        {
            firstPerson.enabled = false;
            // Passing true for permaTrack keeps the camera looking at the target every frame after
            // it arrives, until the scene changes or the coroutine stops.
            StartCoroutine(CamLookAtPoint(firstPerson.playerCamera.transform, true));
        }

        // With the default delays, the secret scene loads 1 + 1 + 5 seconds plus the knife clip's
        // length after a correct entry.
        yield return new WaitForSeconds(secretCodeEnterDelay);

        keypadUI.SetActive(false);
        animator3D.SetTrigger("Secret");

        yield return new WaitForSeconds(secretRevealDelay);

        if (fader != null)
        {
            fader.FadeIn();
        }

        yield return new WaitForSeconds(secretSceneLoadDelay);

        PlaySound(knifeSound);
        
        // The wait uses the clip length, so the knife sound finishes before the scene change.
        if (knifeSound != null)
        {
            yield return new WaitForSeconds(knifeSound.length);
        }
        
        if (secretSceneName != "")
        {
            SceneManager.LoadScene(secretSceneName);
        }
    }

    public void PlaySound(AudioClip soundClip)
    {
        if (soundClip == null) return;
        audioSource.PlayOneShot(soundClip);
    }

    public void ToggleKeypad()
    {
        foreach (var item in toggleWithKeypadUI)
        {
            // The items take the keypad's state before it flips, so they end up opposite to it:
            // opening the keypad hides them and closing it shows them.
            item.SetActive(keypadUI.activeSelf);
        }

        keypadUI.SetActive(!keypadUI.activeSelf);
        playerController.ControllerPause();
    }

    protected IEnumerator CamLookAtPoint(Transform camTransform, bool permaTrack)
    {
        Vector3 startPos = camTransform.position;
        Vector3 startLookPoint = camTransform.position + camTransform.forward;

        float progress = 0f;

        // progress grows by playerCamMoveSpeed each second, so a speed of 1 takes about a second
        // and 2 about half; position and look point move together.
        while (progress < 1f)
        {
            camTransform.position = Vector3.Lerp(startPos, playerCamViewPosition.position, progress);
            camTransform.LookAt(Vector3.Lerp(startLookPoint, playerCamLookTarget.position, progress));

            progress += playerCamMoveSpeed * Time.deltaTime;

            yield return null;
        }

        if (permaTrack)
        {
            while (true)
            {
                camTransform.LookAt(playerCamLookTarget);
                yield return null;
            }
        }
    }
}
