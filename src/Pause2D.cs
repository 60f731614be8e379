/*
 * Pauses and resumes the game by setting the global Time.timeScale.
 */
using UnityEngine;

public class Pause2D : MonoBehaviour
{
    public void StopTime()
    {
        Time.timeScale = 0f;
    }

    public void RestartTime()
    {
        Time.timeScale = 1f;
    }
}
