/*
 * Shows or hides the assigned panel GameObject by setting its active state.
 */
using UnityEngine;

public class PanelActivation : MonoBehaviour
{
    public GameObject panel;
    public void ActivatePanel()
    {
        panel.SetActive(true);
    }
    public void DeactivatePanel()
    {
        panel.SetActive(false);
    }
}
