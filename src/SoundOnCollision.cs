/*
 * Plays a random clip from a list when this object collides with, or enters a trigger of,
 * something on a chosen layer. If the object has a Rigidbody, only hits made while its own speed
 * is at least the threshold play a sound. A minimum gap between sounds stops rapid repeated hits
 * from stacking.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundOnCollision : MonoBehaviour
{
    public LayerMask layerMask;
    public AudioClip[] collisionSounds;
    [Min(0)]public float velocityThreshold;   

    public float volume = 1f;
    public float timeBetweenSounds = 0.1f;

    float timeToNextSound;


    AudioSource audioSource;
    Rigidbody rb;

    void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        rb = GetComponent<Rigidbody>();

    }

    void OnCollisionEnter(Collision c)
    {
        PlaySound(c.transform);
        
    }

    void OnTriggerEnter(Collider c)
    {
        PlaySound(c.transform);
        
    }

    void PlaySound(Transform c)
    {
        // True only when the other object's layer bit is already in the mask; for example, layer 8
        // tests bit 1 << 8 = 256.
        if (layerMask == (layerMask | (1 << c.gameObject.layer)))
        {
            if (rb == null)
            {
                if (Time.time >= timeToNextSound)
                {
                    audioSource.PlayOneShot(collisionSounds[Random.Range(0, collisionSounds.Length)], volume);
                    timeToNextSound = Time.time + timeBetweenSounds;
                }
            }
            else
            {
                // Comparing squared values gives the same result as comparing speeds, without a
                // square root.
                if (rb.velocity.sqrMagnitude >= velocityThreshold * velocityThreshold)
                {
                    if (Time.time >= timeToNextSound)
                    {
                        audioSource.PlayOneShot(collisionSounds[Random.Range(0, collisionSounds.Length)], volume);
                        timeToNextSound = Time.time + timeBetweenSounds;
                    }
                }
            }
        }
    }

}
