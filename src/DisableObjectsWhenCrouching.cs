/*
 * Polls the player controller's crouch flag and shows or hides the listed objects, colliders and
 * behaviours to match, so they are off while the player is crouched and back on when standing.
 */
using System.Collections;
using UnityEngine;

public class DisableObjectsWhenCrouching : MonoBehaviour
{
    [SerializeField]
    private FirstPersonAIO controller;

    /// <summary>
    /// Seconds between polls, so a change in crouch state can take up to this long to show.
    /// </summary>
    [SerializeField]
    private float updateTick = 0.1f;

    [SerializeField]
    private GameObject[] objectsToDisableWhileCrouched;

    [SerializeField]
    private Collider[] collidersToDisableWhileCrouched;

    [SerializeField]
    private Behaviour[] behavioursToDisableWhileCrouched;

    private void Start()
    {
        StartCoroutine(UpdateObjects());
    }

    IEnumerator UpdateObjects()
    {
        // Runs for the component's whole lifetime and writes every item on each tick, so it
        // overrides any other code that enables or disables these items.
        while (true)
        {
            if (objectsToDisableWhileCrouched.Length >= 1)
            {
                foreach (GameObject item in objectsToDisableWhileCrouched)
                {
                    item.SetActive(!controller.isCrouching);
                }
            }

            if (collidersToDisableWhileCrouched.Length >= 1)
            {
                foreach (Collider item in collidersToDisableWhileCrouched)
                {
                    item.enabled = !controller.isCrouching;
                }
            }

            if (behavioursToDisableWhileCrouched.Length >= 1)
            {
                foreach (Behaviour item in behavioursToDisableWhileCrouched)
                {
                    item.enabled = !controller.isCrouching;
                }
            }

            yield return new WaitForSeconds(updateTick);
        }
    }
}
