/*
 * Extends a note with text built around a number: SetFinalText stores the result in FinalText,
 * which the note display and the debug menu item read, so FinalText stays unset until SetFinalText
 * has run.
 */
using UnityEngine;

public class CodeNote : Note
{
    [Tooltip("The singular form of the word immediately after the important number")]
    public string sequelWordSingular;

    [Tooltip("The plural form of the word immediately after the important number")]
    public string sequelWordPlural;

    [Tooltip("All the text after the important number and sequel word")]
    public string endText;

    [HideInInspector]
    public string FinalText;

    public void SetFinalText(int codeNumber)
    {
        // Only a codeNumber of exactly 1 takes the singular word, so 0, 3 or -1 take the plural;
        // for 3 the result is the note text, a bold 3, the plural word, then endText.
        FinalText = $"{text} <b>" +
                    $"{codeNumber.ToString()}</b> " +
                    $"{(codeNumber == 1 ? sequelWordSingular : sequelWordPlural)} " +
                    $"{endText}";
    }

    [ContextMenu("Debug Final Text")]
    public void DebugFinalText()
    {
        Debug.Log(FinalText);
    }
}
