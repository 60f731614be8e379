/*
 * Every 0.1 seconds of physics time, sets a sphere collider's radius to the rigidbody's speed
 * times a multiplier, which callers can change and reset.
 */
using UnityEngine;

public class SetColliderRadiusBySpeed : MonoBehaviour
{
    public Rigidbody rb;
    public SphereCollider sphere;
    private float initialMult;
    public float speedSizeMult = 1f;

    private const float updateStep = 0.1f;
    private float currentUpdateTime;

    private void Awake()
    {
        // Remembers the inspector value so ResetMultiplier can restore it after SetMultiplier.
        initialMult = speedSizeMult;
    }

    void FixedUpdate()
    {
        currentUpdateTime += Time.fixedDeltaTime;
        if (currentUpdateTime >= updateStep)
        {
            currentUpdateTime = 0f;
            sphere.radius = rb.velocity.magnitude * speedSizeMult;
        }
    }

    public void SetMultiplier(float newMult)
    {
        speedSizeMult = newMult;
    }

    public void ResetMultiplier()
    {
        speedSizeMult = initialMult;
    }
}
