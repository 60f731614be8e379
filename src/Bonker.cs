/*
 * A trigger collider that passes the first non-trigger IBonkable it touches to GetBonked, plays a
 * random hit sound if any are set, and then disables itself. Each swing therefore lands at most
 * one hit until something turns the collider back on.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class Bonker : MonoBehaviour
{
    [Header("Components")]
    [SerializeField] BonkieController bonkieController;
    [SerializeField] AudioSource audioSource;
    Collider bonkCollider;

    [Header("Audio")]
    [SerializeField] AudioClip[] randomBonkSounds;

    private void Awake()
    {
        bonkCollider = GetComponent<Collider>();
    }

    private void OnTriggerEnter(Collider other)
    {
        // Other trigger volumes are ignored, so only solid colliders count as hits.
        if (other.isTrigger) { return; }

        IBonkable bonkable = other.GetComponent<IBonkable>();
        if (bonkable == null) { return; } //If its not bonkable, whatever you hit doesn't matter

        bonkable.GetBonked(bonkieController);

        if (audioSource != null && randomBonkSounds.Length >= 1)
        {
            audioSource.PlayOneShot(randomBonkSounds[UnityEngine.Random.Range(0, randomBonkSounds.Length)]);
        }

        // Only a hit turns the collider off; a miss leaves it as it was.
        bonkCollider.enabled = false;
    }
}
