/*
 * Every 0.1 seconds of physics time, averages the absolute values of an AudioSource's latest
 * output samples and scales that loudness into a sphere collider's radius.
 */
using UnityEngine;

public class SetColliderRadiusByLoudness : MonoBehaviour
{
    public AudioSource audioSource;
    public SphereCollider sphere;

    public int sampleDataLength = 1024;
    public float noiseSizeMult = 1f;

    private const float updateStep = 0.1f;
    private float currentUpdateTime;
    public float clipLoudness;
    private float[] clipSampleData;

    private void Awake()
    {
        if (!audioSource)
        {
            Debug.LogError(GetType() + ".Awake: there was no audioSource set.");
        }
        clipSampleData = new float[sampleDataLength];
    }
    private void Start()
    {
        // Starting at -1 delays the first measurement to about 1.1 seconds of fixed time after
        // Start.
        currentUpdateTime = -1;
    }
    private void FixedUpdate()
    {
        currentUpdateTime += Time.fixedDeltaTime;
        if (currentUpdateTime >= updateStep)
        {
            currentUpdateTime = 0f;
            audioSource.GetOutputData(clipSampleData, 0);
            clipLoudness = 0f;

            foreach (var sample in clipSampleData)
            {
                clipLoudness += Mathf.Abs(sample);
            }

            // Example: 1024 samples whose absolute values sum to 102.4 give a loudness of 0.1, and
            // a multiplier of 5 then gives a radius of 0.5.
            clipLoudness /= sampleDataLength;
            sphere.radius = clipLoudness * noiseSizeMult;
        }
    }

    
}
