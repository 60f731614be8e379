using System.Collections;
using UnityEngine;

/// <summary>
/// Sprays mace for maceTime seconds. usingMace is true and the spray object is shown meanwhile.
/// </summary>
public class AIMace : MonoBehaviour {

    [Header("AI Mace")]
    [Tooltip("How many seconds one spray lasts")]
    public float maceTime = 2.0f;
    [Tooltip("If assigned, shown while spraying")]
    [SerializeField] protected GameObject maceSpray;

    public bool usingMace { get; private set; } = false;

    protected Coroutine currentSpray;

    void Awake() {
        if(maceSpray != null) {
            maceSpray.SetActive(false);
        }
    }

    public void UseMace() {
        // A new spray restarts the timer. The old coroutine stops first, so its end cannot clear
        // usingMace or hide the spray partway through the new one.
        if(currentSpray != null) {
            StopCoroutine(currentSpray);
        }

        currentSpray = StartCoroutine(Spray());
    }

    protected IEnumerator Spray() {
        usingMace = true;

        if(maceSpray != null) {
            maceSpray.SetActive(true);
        }

        yield return new WaitForSeconds(maceTime);

        if(maceSpray != null) {
            maceSpray.SetActive(false);
        }

        usingMace = false;
    }
}
