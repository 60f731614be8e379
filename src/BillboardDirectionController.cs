/*
 * Each frame after movement, works out which side of this object the camera is looking at,
 * measured around the vertical axis only, and sends it to the Animator as a 0–1 fraction so a
 * direction can be chosen from it. Angles from 180 up also mirror the sprite. Start fills in any
 * unassigned camera, renderer or animator, and LateUpdate relies on all three being set.
 */
using UnityEngine;

public class BillboardDirectionController : MonoBehaviour
{
    [Tooltip("Defaults to the main camera if left unassigned.")]
    public Transform trackingCamera;
    public SpriteRenderer spriteRenderer;
    public Animator animator;

    private void Start()
    {
        //If you forget to assign the camera
        if (trackingCamera == null)
        {
            trackingCamera = Camera.main.transform;
        }
        //If you forgor to assign the renderer
        if (spriteRenderer == null)
        {
            spriteRenderer = GetComponentInChildren<SpriteRenderer>();
            if (spriteRenderer == null)
            {
                Debug.LogError(this.name + " has no valid sprite renderer assigned!");
            }
        }
        //If you foragot to put the animator somewhere
        if (animator == null)
        {
            animator = GetComponentInChildren<Animator>();
            if (animator == null)
            {
                Debug.LogError(this.name + " has no valid animator assigned!");
            }
        }
    }

    private void LateUpdate()
    {
        // Points from the camera to this object. It is flattened onto the XZ plane below, so the
        // camera's height does not change the angle.
        Vector3 camPos = this.transform.position - trackingCamera.position;
        Vector3 dirCamWS = new Vector3(camPos.x, 0, camPos.z).normalized;
        Vector3 dirMonsterForwardWS = new Vector3(this.transform.forward.x, 0, this.transform.forward.z).normalized;
        Vector3 dirMonsterRightWS = new Vector3(this.transform.right.x, 0, this.transform.right.z).normalized;

        // Vector3.Angle is unsigned (0–180), so the angle to the right axis is what tells the two
        // sides apart.
        float forwardAngle = Vector3.Angle(dirCamWS, dirMonsterForwardWS);
        float rightAngle = Vector3.Angle(dirCamWS, dirMonsterRightWS);

        float drawAngle;
        // Joins the two unsigned angles into one 0–360 value. Along forward: forward 0, right 90,
        // giving 0. Along back: forward 180, right 90, giving 180. Along left: right 180, forward
        // 90, giving 360-90 = 270. Halfway between back and left: both 135, giving 135+90 = 225,
        // which matches 360-135, so the value has no jump.
        if (rightAngle <= 90)
        {
            drawAngle = forwardAngle;
        }
        else
        {
            if (forwardAngle <= 90)
            {
                drawAngle = 360 - forwardAngle;
            }
            else
            {
                drawAngle = rightAngle + 90;
            }
        }

        // The second half of the circle reuses the first half's frames, mirrored horizontally.
        if (drawAngle < 180)
        {
            spriteRenderer.flipX = false;
        }
        else
        {
            spriteRenderer.flipX = true;
        }

        // For example, 270 degrees is sent as 0.75.
        animator.SetFloat("DrawDirection", drawAngle / 360); //feed drawangle into the sprite's animator as a 0-1 value
    }
}
