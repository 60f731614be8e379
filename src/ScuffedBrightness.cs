/*
 * Sets the scene's ambient light by blending two colors; Color.Lerp clamps the blend to 0–1.
 */
using UnityEngine;

public class ScuffedBrightness : MonoBehaviour
{
    [SerializeField] Color darkColor, lightColor;

    public void ChangeBrightnessLOL(float blendPercent)
    {
        RenderSettings.ambientLight = Color.Lerp(darkColor, lightColor, blendPercent);
    }
}
