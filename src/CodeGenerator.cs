using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class CodeGenerator : MonoBehaviour
{
    [Header("The Code")]
    [Tooltip("Each individual number in the code must be at least this high")]
    [Range(0,9)][SerializeField] int codeNumberMin = 1;
    [Tooltip("Each individual number in the code must not be higher than this")]
    [Range(0,9)][SerializeField] int codeNumberMax = 9;
    public int TheCode { get; private set; }
    public int TheSecretCode = 51322; //this number is only the secret code for this game, the code you give the player MUST be entirely unique.

    public List<int> codeNumbers = new List<int>();

    [Header("The Notes")]
    public List<CodeNote> CodeNotes = new List<CodeNote>();

    [Header("Debug")]
    [SerializeField] bool showDebugLogs = false;

    void Start()
    {
        GenerateCode();
    }

    [ContextMenu("Generate New Code")]
    void GenerateCode()
    {
        codeNumbers = new List<int>();
        TheCode = 0;
        for (int i = 0; i < CodeNotes.Count; i++)
        {
            // Random.Range with ints excludes its max, so +1 makes codeNumberMax reachable.
            int applicableNumber = Random.Range(codeNumberMin, codeNumberMax + 1);
            codeNumbers.Add(applicableNumber);
            // Builds one digit per note, most significant first: digits 4, 2, 7 with three notes
            // give 400 + 20 + 7 = 427.
            TheCode += (int)(codeNumbers[i] * Mathf.Pow(10, (CodeNotes.Count - i - 1)));

            CodeNotes[i].SetFinalText(applicableNumber);
        }

        // On a match, every digit and note text is rerolled recursively until the code differs
        // from TheSecretCode.
        if (TheCode == TheSecretCode) //if its the secret code, the coder messed up and must try again.
        {
            if (showDebugLogs) { Debug.Log("The Code is the secret code?! How can this be??! Try that again!!"); }
            GenerateCode();
        }
        else
        {
            if (showDebugLogs) { Debug.Log("The Code is " + TheCode); }
        }
    }
}
