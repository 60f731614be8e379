/*
 * A component whose Start and Update contain no code.
 */
using UnityEngine;

public class ChangeCursor : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
        
    }
}
