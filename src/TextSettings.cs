/*
 * Applies text settings stored as integer variables in a Fungus flowchart. Writing speed goes to
 * every listed Writer, and font sizes go to the listed texts and to separate spooky and cutscene
 * texts. Each method reads its variable at call time, so the flowchart value must be set before
 * the call.
 */
using UnityEngine;
using TMPro;
using Fungus;

public class TextSettings : MonoBehaviour
{
    [SerializeField] Writer[] writerTexts;
    [SerializeField] TextMeshProUGUI[] texts;
    [SerializeField] Flowchart settingsFlow;
    [SerializeField] TextMeshProUGUI spookyText;
    [SerializeField] TextMeshProUGUI cutsceneText;

    public void ChangeWriterSpeed()
    {
        if (writerTexts.Length > 0)
        {
            for (int i = 0; i < writerTexts.Length; i++)
            {
                writerTexts[i].SetWriterSpeed(settingsFlow.GetIntegerVariable("textSpeed"));
            }
        }
    }

    public void ChangeTextSize()
    {
        if (texts.Length > 0)
        {
            for (int i = 0; i < texts.Length; i++)
            {
                texts[i].fontSize = settingsFlow.GetIntegerVariable("textSize");
            }
        }
    }

    public void ChangeSpookyTextSize()
    {
        spookyText.fontSize = settingsFlow.GetIntegerVariable("spookyTextSize");
    }

    public void ChangeCutsceneTextSize()
    {
        cutsceneText.fontSize = settingsFlow.GetIntegerVariable("cutsceneTextSize");
    }
}
