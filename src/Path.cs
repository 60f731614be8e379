/*
 * Keeps an ordered list of PathWaypoint objects and draws it in the Scene view as yellow lines
 * between consecutive waypoints. The list can be edited by index or reference, or rebuilt from the
 * child hierarchy by GenerateList, which can also rename each waypoint by its position. With
 * autoRegen on, that rebuild runs on every gizmo draw.
 */
using System.Collections.Generic;
using UnityEngine;

public class Path : MonoBehaviour
{
    public List<PathWaypoint> Waypoints = new List<PathWaypoint>();

    [Tooltip("WARNING: Not recommended to leave this on! Regenerates path constantly on GUI draw update. Recommended use only while actively editing path.")]
    [SerializeField] bool autoRegen = false;
    [Tooltip("Renames all Path Waypoints each time the list is regenerated with the following convention: PathName_Waypoint_#")]
    public bool autoRename = false;

    private void OnDrawGizmos()
    {
        if (autoRegen) { GenerateList(); }
        // Starting at 1 joins each waypoint to the one before it; a list with zero or one waypoint
        // draws nothing.
        for (int i = 1; i < Waypoints.Count; i++)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(Waypoints[i - 1].transform.position, Waypoints[i].transform.position);
        }
    }

    public void AddWaypoint(PathWaypoint newWaypoint, int index = -1)
    {
        // Any negative index appends to the end of the list.
        if (index < 0) { index = Waypoints.Count; }
        Waypoints.Insert(index, newWaypoint);
    }
    public void RemoveWaypoint(int indexToRemove) { Waypoints.RemoveAt(indexToRemove); }
    public void RemoveWaypoint(PathWaypoint waypointToRemove) { Waypoints.Remove(waypointToRemove); }

    /// <summary>
    /// Gets and regenerates the waypoint list
    /// </summary>
    [ContextMenu("Regenerate List")]
    public void GenerateList()
    {
        Waypoints.Clear();
        // Takes active PathWaypoints on this object and its children, in hierarchy order.
        foreach (PathWaypoint waypoint in GetComponentsInChildren<PathWaypoint>())
        {
            Waypoints.Add(waypoint);
            // IndexOf returns the slot just filled, so the third waypoint found becomes
            // PathName_Waypoint_2.
            if (autoRename) { waypoint.name = this.name + "_Waypoint_" + Waypoints.IndexOf(waypoint); }
        }
    }
}
