/*
 * Copies the Fungus flowchart's mouseSlider float into the first-person controller's mouse
 * sensitivity when called.
 */
using UnityEngine;
using Fungus;

public class Stupid3DSettings : MonoBehaviour
{
    public FirstPersonAIO playerThing;
    [SerializeField] Flowchart settingsBrain;

    public void ChangeMouseSensitivity()
    {
        playerThing.mouseSensitivity = settingsBrain.GetFloatVariable("mouseSlider");
    }
}
