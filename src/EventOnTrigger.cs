/*
 * Tracks which tagged colliders are inside a trigger and raises events on entry, on exit and when
 * the last tracked one leaves.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class EventOnTrigger : MonoBehaviour
{
    [SerializeField]
    private List<string> triggerTags = new List<string>();
    private List<Transform> currentOccupants = new List<Transform>();

    public UnityEvent
        TriggerEntered,
        TriggerExited,
        TriggerEmpty;

    private void OnTriggerEnter(Collider other)
    {
        if (triggerTags.Contains(other.tag))
        {
            currentOccupants.Add(other.transform);
            TriggerEntered.Invoke();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Only transforms added on entry count, so untagged colliders never fire exit events, and
        // a transform added twice needs two exits before TriggerEmpty fires.
        if (currentOccupants.Contains(other.transform))
        {
            currentOccupants.Remove(other.transform);
            TriggerExited.Invoke();

            if (currentOccupants.Count == 0)
            {
                TriggerEmpty.Invoke();
            }
        }
    }
}
