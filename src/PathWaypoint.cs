/*
 * Settings for one stop on a Path: whether an agent matches its rotation, how long it waits, and
 * an event raised on arrival.
 */
using UnityEngine;
using UnityEngine.Events;

public class PathWaypoint : MonoBehaviour
{
    [Tooltip("Whether or not an agent should rotate to match the angle of the waypoint when they reach it")]
    public bool rotate;
    [Tooltip("The time an agent following this path should stop and wait when they reach this waypoint.")]
    public float waitTime;
    [Tooltip("The event that is called when this waypoint is reached")]
    public UnityEvent OnWaypointReached;
}
