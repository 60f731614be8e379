/*
 * Loops every listed SpriteRenderer and Image through the color list, blending each neighbouring
 * pair over the transition time and then holding for the hold time. After the last color, it
 * blends back to the first. The animation starts each time the component is enabled and needs at
 * least two colors.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpriteColorAnimator : MonoBehaviour
{
    [SerializeField] float colorTransitionTime = 1f;
    [SerializeField] SpriteRenderer[] Sprites;
    [SerializeField] Image[] Images;
    [SerializeField] Color[] ColorList;
    [SerializeField] float colorHoldTime;
    int currentColorIndex;
    

    void OnEnable()
    {
        if(ColorList.Length >= 2)
            StartCoroutine(Epilepsy());
        else
            Debug.Log(name + " doesn't have enough colors to animate, dummy.");
    }

    IEnumerator Epilepsy()
    {
        while (true)
        {
            int nextColorIndex = currentColorIndex + 1;
            if(nextColorIndex >= ColorList.Length)
                nextColorIndex = 0;

            float colorTransitionSpeed = (1f / colorTransitionTime);
            float progress = 0;
            while (progress <= 1f)
            {
                Color c = Color.Lerp(ColorList[currentColorIndex], ColorList[nextColorIndex], progress);
                foreach (var sprite in Sprites)
                {
                    sprite.color = c;
                }
                foreach (var image in Images)
                {
                    image.color = c;
                }
                // Uses scaled Time.deltaTime, so the blend freezes while Time.timeScale is 0; a 2
                // second transition adds 0.5 per second.
                progress += colorTransitionSpeed * Time.deltaTime;
                yield return null;
            }

            yield return new WaitForSeconds(colorHoldTime);
            // The index advances only after the hold, so a restarted loop resumes from the color
            // it last reached.
            currentColorIndex = nextColorIndex;
        }
    }
}
