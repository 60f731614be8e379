// The host's part: the bonk level as a scene would hold it. A player with a hand and a hammer, a quest NPC,
// a trash drop point, the police and the quest tracker.
using MoreMountains.Feedbacks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static BonkieController;

public class BonkLevel
{
    public FirstPersonAIO player;
    public BonkieController hand;
    public Image handImage;
    public SphereCollider hammer;
    public AudioSource audio;
    /// <summary>
    /// Three frames, so the anim_Bonking collider window of frames 1 to 2 covers the last two of
    /// them.
    /// </summary>
    public Sprite[] swingFrames = { new Sprite { name = "swing 0" }, new Sprite { name = "swing 1" }, new Sprite { name = "swing 2" } };
    public AudioClip swingSound = AudioClip.Create("swing", 100, 1, 100, false);
    public BonkableNPC npc;
    public MMF_Player trashFeedback, winFeedback, policeFeedback;
    public PoliceManager police;
    public TextMeshProUGUI timerText;
    public CanvasGroup winUI, policeUI;
    public BonkQuestTracker tracker;

    /// <summary>Built and activated; the NPC stands in the hammer's reach and the trash drop point 6 m ahead.
    /// The juice (feedback players) is left out when not asked for.</summary>
    public BonkLevel(bool feedbacks = true, bool questNPC = true)
    {
        // With feedbacks off this returns null, so every feedback field, and the feedback handed
        // to each component, stays null.
        MMF_Player Feedback(GameObject go) => feedbacks ? Host.Add<MMF_Player>(go) : null;

        GameObject playerObject = Host.Build("Player");
        playerObject.tag = "Player";
        Host.Add<BoxCollider>(playerObject, "size", new Vector3(1, 2, 1));
        Camera camera = Host.Add<Camera>(Host.Build("Player Camera", new Vector3(0, 0.8f, 0), playerObject.transform));
        player = Host.Add<FirstPersonAIO>(playerObject, "playerCamera", camera);
        audio = Host.Add<AudioSource>(playerObject);

        GameObject hammerObject = Host.Build("Hammer", new Vector3(0, 0, 1), playerObject.transform);
        // Starts as a disabled trigger; anim_Bonking names it as the collider for frames 1 to 2.
        hammer = Host.Add<SphereCollider>(hammerObject, "isTrigger", true, "enabled", false);
        handImage = Host.Add<Image>(Host.Build("Hand", default, playerObject.transform));
        hand = Host.Add<BonkieController>(playerObject, "handImage", handImage, "audioSource", audio,
            "anim_HandEmpty", Animation(false, new Sprite { name = "hand" }),
            "anim_HoldingHammer", Animation(true, new Sprite { name = "hammer" }),
            "anim_Bonking", new BonkieAnimation
            {
                duration = 0.3f,
                frames = swingFrames,
                sfx = new[] { new AnimationSound { startFrameIndex = 0, randomClips = new[] { swingSound } } },
                frameColliders = new[] { new AnimationCollider { startFrameIndex = 1, endFrameIndex = 2, col = hammer } },
            },
            "anim_HoldingTrash", Animation(true, new Sprite { name = "trash" }));
        Host.Add<Bonker>(hammerObject, "bonkieController", hand);

        // With the player at the origin the hammer sits at z 1, so the NPC stands 0.5 m beyond it.
        GameObject npcObject = Host.Build("Quest NPC", new Vector3(0, 0, 1.5f));
        Host.Add<BoxCollider>(npcObject);
        Host.Add<Animator>(Host.Build("NPC Sprite", default, npcObject.transform));
        npc = Host.Add<BonkableNPC>(npcObject);

        GameObject trash = Host.Build("Trash Drop Point", new Vector3(0, 0, 6));
        // A 2 m trigger cube centred 6 m ahead, so it spans z 5 to 7.
        Host.Add<BoxCollider>(trash, "isTrigger", true, "size", new Vector3(2, 2, 2));
        trashFeedback = Feedback(trash);
        Host.Add<TrashDropPoint>(trash, "trashDropFeedback", trashFeedback);

        GameObject policeObject = Host.Build("Police");
        GameObject timer = Host.Build("Police Timer", default, policeObject.transform);
        timerText = Host.Add<TextMeshProUGUI>(timer);
        policeUI = Host.Add<CanvasGroup>(Host.Build("Police UI", default, policeObject.transform));
        policeFeedback = Feedback(policeObject);
        police = Host.Add<PoliceManager>(policeObject, "timerObject", timer, "timerText", timerText, "policeUI", policeUI,
            "policeArrivedFeedback", policeFeedback, "policeUIFadeInTime", 0.5f);

        GameObject trackerObject = Host.Build("Quest Tracker");
        winUI = Host.Add<CanvasGroup>(Host.Build("Win UI", default, trackerObject.transform));
        winFeedback = Feedback(trackerObject);
        // Without the quest NPC the tracker gets an empty array, not null.
        tracker = Host.Add<BonkQuestTracker>(trackerObject, "QuestNPCs", questNPC ? new[] { npc } : new BonkableNPC[0],
            "allTargetsEliminatedFeedback", winFeedback, "winUI", winUI, "winUIFadeInTime", 0.5f);

        // Activation comes last so that Awake and OnEnable run with every field above already set.
        foreach (GameObject go in new[] { playerObject, npcObject, trash, policeObject, trackerObject }) { go.SetActive(true); }
    }

    /// <summary>
    /// A single-frame animation with no sounds and no colliders, given as empty arrays rather than
    /// null.
    /// </summary>
    static BonkieAnimation Animation(bool loop, Sprite frame) =>
        new BonkieAnimation { loop = loop, duration = 0.2f, frames = new[] { frame }, sfx = new AnimationSound[0], frameColliders = new AnimationCollider[0] };

    /// <summary>Draws the hammer and swings it at the NPC.</summary>
    public void Swing()
    {
        // The first press draws the hammer and the second swings it; each press takes its own two
        // frames, so each is seen as a separate press.
        Press("Fire1");
        Press("Fire1");
        // Half a second outlasts the 0.3 s swing.
        Host.Run(0.5f);
    }

    /// <summary>Presses the button and steps a few frames.</summary>
    public static void Press(string button)
    {
        Host.Press(button);
        // The first step makes GetButtonDown true and the second clears it again, so the press is
        // seen in exactly one frame.
        Host.Step(2);
    }

    public void MovePlayer(Vector3 position)
    {
        player.transform.position = position;
        // Two frames let behaviours run with the new position before the caller checks.
        Host.Step(2);
    }
}
