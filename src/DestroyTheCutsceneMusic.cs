/*
 * Removes the object tagged BadMusic when called, for example from an event.
 */
using UnityEngine;

public class DestroyTheCutsceneMusic : MonoBehaviour
{
    public void DestroyThatSong()
    {
        Destroy(GameObject.FindGameObjectWithTag("BadMusic"));
    }
}
