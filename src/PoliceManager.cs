/*
 * Runs one scene-wide police countdown. An object calls CallThePolice to add itself and start the
 * timer, and cancels its own entry later. The timer stops once no callers remain or a cancel is
 * absolute. Update shows the time left. When the ETA passes, ThePoliceAppear ends the game: it can
 * freeze the player, plays feedback, raises the event, and fades in the police UI after a delay,
 * freeing the cursor.
 */
using System.Collections;
using System.Collections.Generic;
using MoreMountains.Feedbacks;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class PoliceManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. A second instance destroys only its own component, not its GameObject.
    /// </summary>
    public static PoliceManager Instance;

    /// <summary>
    /// Adding does not check for duplicates, so a caller added twice needs two cancels before the
    /// count reaches zero.
    /// </summary>
    List<GameObject> Callers = new List<GameObject>();

    [Header("Timer")]
    [SerializeField] GameObject timerObject;
    [SerializeField] TextMeshProUGUI timerText;
    [SerializeField] float policeArrivalTime = 30;

    [Header("Game Over")]
    [SerializeField] FirstPersonAIO player;
    [SerializeField] bool disablePlayerMovementOnPoliceCalled = true;
    [SerializeField] MMF_Player policeArrivedFeedback;
    public UnityEvent OnPoliceArrival;
    [SerializeField] float policeUIShowDelay = 1;
    [SerializeField] CanvasGroup policeUI;
    [SerializeField] float policeUIFadeInTime = 3;

    bool policeCalled = false;
    /// <summary>
    /// An absolute Time.time value, not a remaining duration.
    /// </summary>
    float currentETA;
    bool policeArrived = false;

    private void Awake()
    {
        if (Instance != null && Instance != this) { Destroy(this); }
        else { Instance = this; }

        if (player == null) { player = FindObjectOfType<FirstPersonAIO>(); }
    }

    private void Start()
    {
        timerObject.SetActive(false);
        policeUI.alpha = 0;
        policeUI.gameObject.SetActive(false);
    }

    private void Update()
    {
        // Once the police have arrived this stops running, and nothing shown here resets
        // policeArrived.
        if (policeCalled && !policeArrived)
        {
            if (Time.time >= currentETA) { ThePoliceAppear(); }
            else { UpdateTimer(); }
        }
    }

    public void CallThePolice(GameObject caller, bool overwriteOldTimer = false)
    {
        // A disabled or inactive manager turns away calls; BonkQuestTracker deactivates it on a
        // win.
        if (!this.enabled || !this.gameObject.activeInHierarchy)
        {
            Debug.Log("Sorry, " + caller.name + ". The Police are currently unavailable and unable to take your call. >:)");
            return;
        }


        Callers.Add(caller);
        // A first call at t=10 with a 30-second arrival time sets the ETA to 40. A second call at
        // t=20 keeps 40 unless overwriteOldTimer is set, which moves it to 50. A call after a full
        // cancel starts a fresh countdown.
        if ((!policeCalled && !policeArrived) || overwriteOldTimer) { currentETA = Time.time + policeArrivalTime; }
        policeCalled = true;
        timerObject.SetActive(true);
    }
    public void CancelPoliceCall(GameObject caller, bool absolute = false)
    {
        if (Callers.Contains(caller)) { Callers.Remove(caller); }
        if (Callers.Count == 0 || absolute)
        {
            policeCalled = false;
            timerObject.SetActive(false);
        }
    }

    public void ThePoliceAppear()
    {
        policeArrived = true;
        // Sets the final value directly, because UpdateTimer does not run on the frame the police
        // arrive.
        timerText.text = "0.00";
        if (disablePlayerMovementOnPoliceCalled)
        {
            player.enabled = false;
            player.fps_Rigidbody.Sleep();
        }

        policeArrivedFeedback?.PlayFeedbacks();
        OnPoliceArrival.Invoke();

        StartCoroutine(FadeInPoliceUI());
    }

    void UpdateTimer()
    {
        // Clamped so the display never shows a negative time.
        float timeLeft = Mathf.Max(0, currentETA - Time.time);
        // "#0.00" keeps at least one whole digit and two decimals; 7.456 shows as "7.46".
        timerText.text = timeLeft.ToString("#0.00");
    }

    IEnumerator FadeInPoliceUI()
    {
        yield return new WaitForSeconds(policeUIShowDelay);

        policeUI.gameObject.SetActive(true);

        // Same timing as the win fade: progress rises at 1/policeUIFadeInTime per second, and
        // alpha is forced to 1 at the end.
        float fadeSpeed = 1 / policeUIFadeInTime;
        float progress = 0;
        while (progress < 1)
        {
            policeUI.alpha = Mathf.Lerp(0, 1, progress);
            progress += fadeSpeed * Time.deltaTime;
            yield return null;
        }
        policeUI.alpha = 1;

        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }
}
