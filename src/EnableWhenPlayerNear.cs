using UnityEngine;

/// <summary>
/// Shows the listed objects only while a Player-tagged collider is inside this trigger.
/// </summary>
public class EnableWhenPlayerNear : MonoBehaviour
{
    [SerializeField]
    private GameObject[] objectsToEnable;

    /// <summary>
    /// Hidden from Awake so they never show before the player first enters.
    /// </summary>
    private void Awake()
    {
        foreach (var item in objectsToEnable)
        {
            item.SetActive(false);
        }
    }

    /// <summary>
    /// Sets stuff active when the player enters and inactive when the player goes away
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            SetObjectsActive(true);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            SetObjectsActive(false);
        }
    }

    private void SetObjectsActive(bool active)
    {
        foreach (var item in objectsToEnable)
        {
            item.SetActive(active);
        }
    }
}
