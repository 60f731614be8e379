/*
 * Applies display settings from UI toggles and stores them in PlayerPrefs. Awake reads the saved
 * resolution index and fullscreen flag, syncs the toggles, and then applies either fullscreen or
 * the windowed resolution; the public handlers apply a change and save it. Resolution toggles are
 * greyed out while fullscreen is on.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsController : MonoBehaviour
{
    public Toggle[] resolutionToggles;
    public Toggle fullscreenToggle;

    private int activeScreenResIndex;

    public int[] screenWidths;

    private void Awake()
    {
        activeScreenResIndex = PlayerPrefs.GetInt("screen res index", 3);
        bool isFullScreen = PlayerPrefs.GetInt("fullscreen", 1) == 1;

        // With no resolution toggles, nothing is synced or applied, fullscreen included.
        if (resolutionToggles.Length > 0)
        {
            for (int i = 0; i < resolutionToggles.Length; i++)
            {
                resolutionToggles[i].isOn = i == activeScreenResIndex;
                resolutionToggles[i].interactable = !isFullScreen;
            }

            fullscreenToggle.isOn = isFullScreen;

            if (isFullScreen)
            {
                SetFullscreen();
            }
            else
            {
                SetScreenResolution(activeScreenResIndex);
            }
        }
    }

    public void SetScreenResolution(int i)
    {
        // Acts only when toggle i is on, so a toggle switching off leaves the resolution alone.
        if (resolutionToggles[i].isOn)
        {
            activeScreenResIndex = i;
            // Height comes from width at 16:9; for example, a width of 1280 gives 720.
            float aspectratio = 16 / 9f;
            Screen.SetResolution(screenWidths[i], (int)(screenWidths[i] / aspectratio), false);
            PlayerPrefs.SetInt("screen res index", activeScreenResIndex);
            PlayerPrefs.Save();
        }
    }

    public void SetFullscreen()
    {
        bool isFullScreen = fullscreenToggle.isOn;
        for (int i = 0; i < resolutionToggles.Length; i++)
        {
            resolutionToggles[i].interactable = !isFullScreen;
        }

        if (isFullScreen)
        {
            Screen.SetResolution(1920, 1080, true);
            Screen.fullScreen = true;
        }
        else
        {
            Screen.fullScreen = false;
            SetScreenResolution(activeScreenResIndex);
        }

        PlayerPrefs.SetInt("fullscreen", (isFullScreen) ? 1 : 0);
        PlayerPrefs.Save();
    }
}
