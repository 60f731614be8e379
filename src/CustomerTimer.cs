/*
 * Counts down one customer's patience each time the object is enabled, swapping a mood sprite at
 * each third and draining a slider. Running out executes the failure block, while CustomerServed
 * stops the countdown and writes a score from 0 to 100 into the customer flowchart.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Fungus;

public class CustomerTimer : MonoBehaviour
{
    [SerializeField]
    private Flowchart customerFlow;
    [SerializeField]
    private Flowchart sceneFlow;
    [SerializeField]
    private BlockReference customerFailed;
    [SerializeField]
    private Slider timerSlider;
    [SerializeField]
    private Image sliderImage;

    [SerializeField]
    private Sprite[] customerMood;

    [SerializeField]
    private float customerTime;
    [SerializeField]
    private float timeGone;

    [SerializeField]
    private float floatScore;
    private int intScore;


    private void OnEnable()
    {
        // Resetting here lets the same component restart for each new customer when it is
        // re-enabled, with patience read fresh from the scene flowchart.
        timeGone = 0;
        timerSlider.value = 1;
        sliderImage.sprite = customerMood[0];

        customerTime = sceneFlow.GetFloatVariable("patience");

        StartCoroutine(TimerTime(customerTime));
    }

    private IEnumerator TimerTime(float customerTime)
    {
        while (timeGone < customerTime)
        {
            // With a patience of 30, sprite 1 shows from 10 s to 20 s and sprite 2 after 20 s, so
            // customerMood needs at least three entries.
            if (timeGone > (customerTime / 3) && timeGone < ((2 * customerTime) / 3))
            {
                sliderImage.sprite = customerMood[1];
            }
            else if (timeGone > ((2 * customerTime) / 3))
            {
                sliderImage.sprite = customerMood[2];
            }
            timerSlider.value = 1 - (timeGone / customerTime);
            timeGone += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        customerFailed.Execute();
        yield return null;
    }

    public void CustomerServed()
    {
        StopAllCoroutines();
        // Being served after 12 of 30 seconds gives (1 - 0.4) * 100 = 60; the int cast truncates,
        // so 58.3 becomes 58.
        floatScore = (1 - (timeGone / customerTime)) * 100;

        intScore = (int)floatScore;

        customerFlow.SetIntegerVariable("dishScore", intScore);
    }
}
