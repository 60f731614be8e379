/*
 * Every 0.15 seconds, sets the intensity of each listed light from the player's distance, so the
 * lights are brightest when the player is near and dimmest when far.
 */
using System.Collections;
using UnityEngine;

public class FadeLightByDistance : MonoBehaviour
{
    [SerializeField]
    private Light[] lightsToFade;

    [SerializeField]
    private Vector2 brightnessMinMax = Vector2.up;
    [SerializeField]
    private Vector2 playerProximityMinMax = Vector2.up;

    private const float timeBetweenChecks = 0.15f;

    private GameObject player;

    private float AdjustedProximityValue(float proximityValue)
    {
        // Maps a clamped distance to the range 0 to 1; with a minimum of 2 and a maximum of 10, a
        // distance of 6 gives (6 - 2) / 8 = 0.5.
        return (proximityValue - playerProximityMinMax.x) / (playerProximityMinMax.y - playerProximityMinMax.x);
    }

    private void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        StartCoroutine(FadeLights());
    }

    private IEnumerator FadeLights()
    {
        while (true)
        {
            float playerProximityValue = Mathf.Clamp(Vector3.Distance(transform.position, player.transform.position), playerProximityMinMax.x, playerProximityMinMax.y);

            float adjustedProximityValue = AdjustedProximityValue(playerProximityValue);

            foreach (var item in lightsToFade)
            {
                // The lerp runs from the maximum brightness to the minimum, so 0 (at or inside the
                // minimum distance) gives brightnessMinMax.y and 1 gives brightnessMinMax.x.
                item.intensity = Mathf.Lerp(brightnessMinMax.y, brightnessMinMax.x, adjustedProximityValue);
            }

            yield return new WaitForSeconds(timeBetweenChecks);
        }
    }
}
