/*
 * Drains a slider over levelLength seconds each time the object is enabled, then executes the
 * timer-over block and disables itself.
 */
using System.Collections;
using Fungus;
using UnityEngine;
using UnityEngine.UI;

public class LevelTimer : MonoBehaviour
{
    [SerializeField]
    private BlockReference timerOver;

    [SerializeField]
    private Slider timerSlider;

    [SerializeField]
    private float levelLength;

    private float timeGone;

    private void OnEnable()
    {
        timeGone = 0;
        timerSlider.value = 1;
        StartCoroutine(TimerTime());

    }

    private IEnumerator TimerTime()
    {
        while (timeGone < levelLength)
        {
            timerSlider.value = 1 - (timeGone / levelLength);
            timeGone += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        timerSlider.value = 0;
        timerOver.Execute();
        gameObject.SetActive(false);
        yield return null;
    }

    public void FailedCustomer()
    {
        // Each failed customer uses up 30 seconds of the remaining time, so in a 180-second level
        // three failures use up 90.
        timeGone += 30f;
    }
}
