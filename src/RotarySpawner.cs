/*
 * At start, places copies of a prefab as children of this object on an arc at a fixed distance,
 * turning around the vertical axis. One copy goes in front, equal numbers go left and right at
 * steps of incrementAngle, and one can go behind.
 */
using UnityEngine;

public class RotarySpawner : MonoBehaviour
{
    [SerializeField] Transform thing;
    [SerializeField] float distance = 3;
    [SerializeField] bool spawnBackThing;
    [Range(0, 180)][SerializeField] float incrementAngle = 15;
    [SerializeField] float maxAngle = 90;

    private void Start()
    {
        //Front thing
        Vector3 workingPoint = transform.position + (transform.forward * distance);
        Spawn(workingPoint, "front thing");

        //spawn left things
        for (int i = 0; i < maxAngle / incrementAngle; i++)
        {
            workingPoint = transform.position + (transform.forward * distance);
            // A negative Y angle turns the forward point to the left, and a positive one to the
            // right.
            Vector3 angles = new Vector3(0, (i + 1) * -incrementAngle, 0);
            Vector3 newPoint = RotatePointAroundPivot(workingPoint, transform.position, angles);
            Spawn(newPoint, "left thing " + (i+1));
        }
        //spawn right things
        for (int i = 0; i < maxAngle / incrementAngle; i++)
        {
            workingPoint = transform.position + (transform.forward * distance);
            Vector3 angles = new Vector3(0, (i + 1) * incrementAngle, 0);
            Vector3 newPoint = RotatePointAroundPivot(workingPoint, transform.position, angles);
            Spawn(newPoint, "right thing " + (i + 1));
        }

        //Back thing
        if (spawnBackThing)
        {
            workingPoint = transform.position + (-transform.forward * distance);
            Spawn(workingPoint, "back thing");
        }
    }

    void Spawn(Vector3 position, string name)
    {
        // The copy is parented to this object first and then moved to the world-space position.
        Transform spawnedThing = Instantiate(thing, transform);
        spawnedThing.name = name;
        spawnedThing.position = position;
    }

    protected Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles)
    {
        // Rotates the offset from the pivot by the Euler angles and adds the pivot back.
        return Quaternion.Euler(angles) * (point - pivot) + pivot;
    }
}
