/*
 * Tests the keypad room end to end: a generated five-digit code whose digits the notes spell out,
 * the keypad that accepts it, the secret code path, and the note pickup and gallery UI. The
 * constructor wires every component through Host with named field values, activates the objects
 * and takes one Host.Step so the code exists before any test reads it. Tests then drive the keypad
 * by typing digits and advance time with Host.Run. They check sounds, animator flags, fades and
 * the active scene at points between the configured delays.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class KeypadTests : HostTest
{
    readonly FirstPersonAIO player;
    readonly CodeNote[] notes;
    readonly Button[] noteButtons;
    readonly CodeGenerator generator;
    readonly Keypad keypad;
    readonly Text display;
    readonly GameObject keypadUI, crosshair;
    readonly Animator animatorUI, animator3D;
    readonly CanvasGroup fade;
    /// <summary>
    /// Each clip is distinct, so tests can tell from Sounds which keypad sound played and in what
    /// order.
    /// </summary>
    readonly AudioClip invalid = Clip("invalid"), success = Clip("success"), backspace = Clip("backspace"), knife = Clip("knife");

    /// <summary>The keypad room: a player, five code notes with gallery buttons, the code generator and the keypad.</summary>
    public KeypadTests()
    {
        // The player starts at z = 10, away from every note (notes sit at x = 0, 3, 6, 9, 12 on z
        // = 0), so no note prompt shows until a test moves the player.
        GameObject playerObject = Host.Build("Player", new Vector3(0, 0, 10));
        playerObject.tag = "Player";
        Host.Add<BoxCollider>(playerObject);
        player = Host.Add<FirstPersonAIO>(playerObject, "playerCamera", Host.Add<Camera>(Host.Build("Camera", default, playerObject.transform)));
        playerObject.SetActive(true);

        noteButtons = Enumerable.Range(0, 5).Select(i => Make<Button>("Note Button " + i)).ToArray();
        notes = Enumerable.Range(0, 5).Select(i =>
        {
            GameObject go = Host.Build("Note " + i, new Vector3(i * 3, 0, 0));
            Host.Add<BoxCollider>(go, "isTrigger", true);
            // Every note gets the same wording, so only the digit and the singular or plural word
            // differ, which the first test checks.
            CodeNote note = Host.Add<CodeNote>(go, "uiNote", noteButtons[i], "interactorTags", new[] { "Player" }, "text", "Count the",
                "sequelWordSingular", "cat", "sequelWordPlural", "cats", "endText", "in the hall.");
            go.SetActive(true);
            return note;
        }).ToArray();
        // Digits range from 1 to 3, so a five-note code lies between 11111 and 33333.
        generator = Make<CodeGenerator>("Code", "CodeNotes", notes, "codeNumberMin", 1, "codeNumberMax", 3);

        keypadUI = Host.Build("Keypad UI");
        animatorUI = Host.Add<Animator>(keypadUI);
        GameObject keypad3D = Host.Build("Keypad 3D");
        animator3D = Host.Add<Animator>(keypad3D);
        display = Make<Text>("Display");
        crosshair = new GameObject("Crosshair");
        UIFader fader = Make<UIFader>("Fader", "fadeInTime", 0.5f);
        fade = fader.GetComponent<CanvasGroup>();
        Fungus.Flowchart flow = Make<Fungus.Flowchart>("Scene Flow");
        flow.SetStringVariable("sceneToChange", "Ending");
        GameObject keypadObject = Host.Build("Keypad");
        // These delays set the timings the tests check: 1 s from a correct code to the scene load,
        // 0.5 s per secret step, and 0.5 s for the fader to fade in.
        keypad = Host.Add<Keypad>(keypadObject, "keypadUI", keypadUI, "keypad3D", keypad3D, "keypadText", display,
            "toggleWithKeypadUI", new[] { crosshair }, "fader", fader, "TheBlockchain", generator, "sceneFlow", flow,
            "successSceneLoadDelay", 1f, "playerCamViewPosition", Make<Transform>("View"), "playerCamLookTarget", Make<Transform>("Look"),
            "secretSceneName", "Secret", "secretCodeEnterDelay", 0.5f, "secretRevealDelay", 0.5f, "secretSceneLoadDelay", 0.5f,
            "invalidSound", invalid, "successSound", success, "backspaceSound", backspace, "knifeSound", knife);
        foreach (GameObject go in new[] { keypadUI, keypad3D, keypadObject }) { go.SetActive(true); }
        Host.Step();
    }

    /// <summary>
    /// Every clip the keypad played as a one-shot, in play order, so Last() is the most recent one.
    /// </summary>
    List<AudioClip> Sounds => keypad.GetComponent<AudioSource>().playedOneShots;

    void Type(string digits)
    {
        // Feeds one character at a time, as separate button presses would.
        foreach (char digit in digits) { keypad.AddTextToDisplay(digit.ToString()); }
    }

    [Fact]
    public void CodeHasOneDigitPerNoteAndEachNoteTellsItsDigit()
    {
        Assert.Equal(5, generator.codeNumbers.Count);
        Assert.All(generator.codeNumbers, n => Assert.InRange(n, 1, 3));
        // The code is the digits written in note order; for example, digits 2, 1, 3, 3, 1 give
        // 21331.
        Assert.Equal(string.Concat(generator.codeNumbers), generator.TheCode.ToString());
        for (int i = 0; i < 5; i++)
        {
            int n = generator.codeNumbers[i];
            Assert.Equal($"Count the <b>{n}</b> {(n == 1 ? "cat" : "cats")} in the hall.", notes[i].FinalText);
        }
        // These pass only if the generated code holds at least one 1 and at least one digit above
        // 1, so both the singular and the plural wording appear.
        Assert.Contains(generator.codeNumbers, n => n == 1);
        Assert.Contains(generator.codeNumbers, n => n != 1);
    }

    [Fact]
    public void CodeIsNeverTheSecretCode()
    {
        int first = generator.TheCode;
        // Keeps the first code, clears the scene and builds a new generator told that this code is
        // the secret one, so the new code must differ from it.
        Host.Reset();
        CodeNote[] notes = Enumerable.Range(0, 5).Select(i => Make<CodeNote>("Note", "uiNote", Make<Button>("Button"))).ToArray();
        var again = Make<CodeGenerator>("Code", "CodeNotes", notes, "codeNumberMin", 1, "codeNumberMax", 3, "TheSecretCode", first);
        Host.Step();
        Assert.NotEqual(first, again.TheCode);
        Assert.Equal(string.Concat(again.codeNumbers), again.TheCode.ToString());
    }

    [Fact]
    public void KeypadTogglesAndTheCodeLoadsTheFlowchartScene()
    {
        Assert.False(keypadUI.activeSelf);
        keypad.ToggleKeypad();
        Assert.True(keypadUI.activeSelf);
        Assert.False(crosshair.activeSelf);
        Assert.True(player.controllerPauseState);
        keypad.ToggleKeypad();
        Assert.False(keypadUI.activeSelf);
        Assert.True(crosshair.activeSelf);
        Assert.False(player.controllerPauseState);

        int started = 0;
        keypad.OnSuccessSceneInitiated.AddListener(() => started++);
        // Typing the fifth digit checks the code at once: the success event and sound arrive
        // without any time passing.
        Type(generator.TheCode.ToString());
        Assert.Equal(1, started);
        Assert.Contains(success, Sounds);
        // 0.6 s is past the 0.5 s fade but short of the 1 s load delay, so the screen is black
        // while the scene is still Main. Another 0.5 s passes the delay and loads the scene named
        // by the flowchart's sceneToChange variable.
        Host.Run(0.6f);
        Assert.Equal(1f, fade.alpha);
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        Host.Run(0.5f);
        Assert.Equal("Ending", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void SecretCodeStopsAgentsTakesTheCameraAndLoadsTheSecretScene()
    {
        NavMeshAgent agent = Make<NavMeshAgent>("Agent");
        int secret = 0;
        keypad.OnSecretSceneInitiated.AddListener(() => secret++);
        // The first digit 5 lies outside codeNumberMin to codeNumberMax (1 to 3), so this entry
        // can never equal the generated code and only the secret path can answer it.
        Type("51322");
        Assert.Equal(1, secret);
        // Agents in the scene and the player controller stop as soon as the code is entered,
        // before any delay runs.
        Assert.False(agent.enabled);
        Assert.False(player.enabled);
        Host.Run(0.55f);
        Assert.True(animator3D.GetBool("Secret"));
        Assert.False(keypadUI.activeSelf);
        Host.Run(1.1f);
        // The View transform was built with no position, so a zero position shows the camera moved
        // to the configured view point.
        Assert.Equal(Vector3.zero, player.playerCamera.transform.position);
        Assert.Equal(1f, fade.alpha);
        Assert.Equal(knife, Sounds.Last());
        Host.Run(1.1f);
        Assert.Equal("Secret", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void WrongCodeClearsTheDisplayAndBackspaceRemovesDigits()
    {
        // Backspace on an empty display plays no sound.
        keypad.Backspace();
        Assert.Empty(Sounds);
        Type("12");
        keypad.Backspace();
        Assert.Equal("1", display.text);
        Assert.Equal(new[] { backspace }, Sounds);

        // The display still holds 1, so four more digits make a five-digit entry, and 9 lies
        // outside 1 to 3, so the entry is always wrong.
        string wrong = generator.TheCode == 99999 ? "99998" : "99999";
        Type(wrong.Substring(1));
        Assert.Equal("", display.text);
        Assert.Equal(invalid, Sounds.Last());
        Assert.True(animatorUI.GetBool("Fail"));
        // A failed entry never starts a scene load, even after 6 s.
        Host.Run(6f);
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void NotePromptsWhileThePlayerIsNearAndInteractionUnlocksItsButton()
    {
        GameObject prompt = new GameObject("Prompt");
        Host.Set(notes[0], "interactPromptObjects", new[] { prompt });
        int used = 0;
        notes[0].OnInteract.AddListener(() => used++);
        Assert.False(noteButtons[0].interactable);

        player.transform.position = notes[0].transform.position;
        Host.Step(2);
        Assert.True(prompt.activeSelf);
        player.transform.position = new Vector3(0, 0, 10);
        Host.Step(2);
        Assert.False(prompt.activeSelf);
        // Interact does nothing while the player is away from the note, and nothing while
        // InteractingAllowed is false.
        BonkLevel.Press("Interact");
        Assert.Equal(0, used);

        player.transform.position = notes[0].transform.position;
        Host.Step(2);
        Interactable.InteractingAllowed = false;
        BonkLevel.Press("Interact");
        Assert.Equal(0, used);
        Interactable.InteractingAllowed = true;
        // With DisableGameObject the note deactivates itself after the interaction, and only its
        // own gallery button becomes usable.
        notes[0].AfterInteraction = Interactable.AfterInteractionMode.DisableGameObject;
        BonkLevel.Press("Interact");
        Assert.Equal(1, used);
        Assert.True(noteButtons[0].interactable);
        Assert.False(noteButtons[1].interactable);
        Assert.False(notes[0].gameObject.activeSelf);
    }

    [Fact]
    public void NoteGalleryPausesThePlayerAndShowsNoteTexts()
    {
        GameObject gallery = new GameObject("Gallery"), icon = new GameObject("Icon");
        RectTransform mover = new GameObject("Mover", typeof(RectTransform)).GetComponent<RectTransform>();
        Text noteText = Make<Text>("Note Text");
        Button back = Make<Button>("Back");
        var ui = Make<NoteUIFunctions>("Note UI", "noteGallery", gallery, "noteGalleryIcon", icon, "noteDisplayMover", mover,
            "noteReturnButton", back, "noteText", noteText, "noteShowPosition", new Vector3(0, 100, 0), "noteHidePosition", new Vector3(0, -500, 0));
        Host.Step();
        Assert.False(gallery.activeSelf);
        Assert.True(icon.activeSelf);
        Assert.Equal(new Vector3(0, -500, 0), mover.localPosition);

        // Opening the gallery pauses the player and blocks world interaction until the gallery
        // closes.
        BonkLevel.Press("Inventory");
        Assert.True(gallery.activeSelf);
        Assert.False(icon.activeSelf);
        Assert.True(player.controllerPauseState);
        Assert.False(Interactable.InteractingAllowed);

        ui.SetNoteTextFromNote(notes[2]);
        Assert.Equal(notes[2].FinalText, noteText.text);
        // The cast picks the overload for the base Note type at compile time, and that overload
        // shows the plain text without the code digit.
        ui.SetNoteTextFromNote((Note)notes[2]);
        Assert.Equal("Count the", noteText.text);
        ui.AnimateNote(true);
        Assert.True(back.interactable);
        // Partway through the slide the note lies between the hide and show positions, and by 0.35
        // s it has arrived.
        Host.Run(0.15f);
        Assert.InRange(mover.localPosition.y, -500f, 99f);
        Host.Run(0.2f);
        Assert.Equal(new Vector3(0, 100, 0), mover.localPosition);
        ui.AnimateNote(false);
        Host.Run(0.15f);
        Assert.Equal(new Vector3(0, -500, 0), mover.localPosition);
        Assert.False(back.interactable);

        // SetNoteVisibility moves the note at once, and closing the gallery puts it back at the
        // hide position.
        ui.SetNoteVisibility(true);
        Assert.Equal(new Vector3(0, 100, 0), mover.localPosition);
        BonkLevel.Press("Inventory");
        Assert.False(gallery.activeSelf);
        Assert.False(player.controllerPauseState);
        Assert.True(Interactable.InteractingAllowed);
        Assert.Equal(new Vector3(0, -500, 0), mover.localPosition);
    }
}
