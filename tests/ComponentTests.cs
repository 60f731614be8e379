/*
 * Tests for the game's smaller components: scene loading, customer and level timers, settings, UI
 * fading and panels, trigger zones, positioning, billboards, colour and light animation, collision
 * and noise colliders, crouching and a rotary spawner. Each test builds what it needs with Make or
 * Host.Build and Host.Add, drives time with Host.Step and Host.Run, and checks public state.
 * Flowchart variables feed values to components that read settings, and blocks made with Block
 * record event order in a list.
 */
using System.Collections.Generic;
using System.Linq;
using Fungus;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ComponentTests : HostTest
{
    [Fact]
    public void SceneLoadsBehindTheLoadingScreenAndTheManagerPersists()
    {
        GameObject managerObject = Host.Build("Scene Loader");
        CanvasGroup screen = Host.Add<CanvasGroup>(Host.Build("Loading Screen", default, managerObject.transform));
        LoadSceneManager manager = Host.Add<LoadSceneManager>(managerObject, "loadingScreenFadeTime", 0.5f);
        managerObject.SetActive(true);
        GameObject old = new GameObject("Old");
        Host.Step();
        Assert.Equal(0f, screen.alpha);

        // One step after Shirogany starts the load, the loading screen shows, Kitchen is active
        // and Old is destroyed, so it compares equal to null as destroyed Unity objects do. The
        // 0.6 s run outlasts the 0.5 s fade.
        Make<LoadSceneSpaghetti>("Button").Shirogany("Kitchen");
        Host.Step();
        Assert.True(screen.alpha > 0f);
        Assert.Equal("Kitchen", SceneManager.GetActiveScene().name);
        Assert.True(old == null);
        Host.Run(0.6f);
        Assert.Equal(0f, screen.alpha);

        GameObject kitchen = new GameObject("Kitchen Object");
        // In this mode the screen stays at alpha 0. Yet after two steps Sky is active and
        // Kitchen's objects are gone, so the previous scene is unloaded as well.
        manager.LoadScene("Sky", LoadSceneManager.LoadMode.AdditiveWithoutLoadScreen);
        Host.Step(2);
        Assert.Equal(0f, screen.alpha);
        Assert.Equal("Sky", SceneManager.GetActiveScene().name);
        Assert.True(kitchen == null);
        GameObject sky = new GameObject("Sky Object");
        manager.LoadScene("Menu", LoadSceneManager.LoadMode.Single);
        Host.Step();
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.True(sky == null);
        Assert.Same(manager, LoadSceneManager.Instance);
        // After a Single load the manager is neither destroyed nor replaced, so it survives scene
        // changes.
        Assert.False(manager == null);

        GameObject duplicate = Host.Build("Scene Loader");
        Host.Add<CanvasGroup>(Host.Build("Loading Screen", default, duplicate.transform));
        Host.Add<LoadSceneManager>(duplicate);
        duplicate.SetActive(true);
        Host.Step();
        // A second manager is destroyed within a step, and Instance still points to the first.
        Assert.True(duplicate == null);
        Assert.Same(manager, LoadSceneManager.Instance);
    }

    [Fact]
    public void CustomerPatienceShowsMoodFailsAndScoresServedTime()
    {
        var log = new List<string>();
        Flowchart sceneFlow = Make<Flowchart>("Scene Flow"), customerFlow = Make<Flowchart>("Customer Flow");
        sceneFlow.SetFloatVariable("patience", 9f);
        Sprite[] moods = { new Sprite(), new Sprite(), new Sprite() };
        Slider slider = Make<Slider>("Bar");
        Image mood = Make<Image>("Mood");
        CustomerTimer timer = Make<CustomerTimer>("Customer", "customerFlow", customerFlow, "sceneFlow", sceneFlow,
            "customerFailed", Block(log, "failed"), "timerSlider", slider, "sliderImage", mood, "customerMood", moods);

        // The slider shows remaining patience as a fraction: 2 s into 9, it reads 1 - 2/9 ≈ 0.78,
        // checked to one decimal. The mood sprite advances as patience runs down, and failure
        // comes only after the 9 s are used up.
        Host.Run(2f);
        Assert.Same(moods[0], mood.sprite);
        Assert.Equal(1 - 2 / 9f, slider.value, 1);
        Host.Run(2f);
        Assert.Same(moods[1], mood.sprite);
        Host.Run(3f);
        Assert.Same(moods[2], mood.sprite);
        Assert.Empty(log);
        Host.Run(2.1f);
        Assert.Equal(new[] { "failed" }, log);

        sceneFlow.SetFloatVariable("patience", 10f);
        // Deactivating and reactivating restarts the countdown, which reads the new patience of
        // 10.
        timer.gameObject.SetActive(false);
        timer.gameObject.SetActive(true);
        Host.Step(149);
        // Serving after 149 frames scores 70. The following 10 s run adds no second failure, so
        // serving stops the countdown.
        timer.CustomerServed();
        Assert.Equal(70, customerFlow.GetIntegerVariable("dishScore"));
        Host.Run(10f);
        Assert.Single(log);
    }

    [Fact]
    public void LevelTimerLosesThirtySecondsPerFailedCustomerAndEnds()
    {
        var log = new List<string>();
        Slider slider = Make<Slider>("Bar");
        LevelTimer timer = Make<LevelTimer>("Level Timer", "timerOver", Block(log, "over"), "timerSlider", slider, "levelLength", 100f);
        BlockReference failed = Block(log, "customer failed");
        // FailedCustomer is added to the block's command list, so each Execute of that block calls
        // it.
        failed.block.CommandList.AddListener(timer.FailedCustomer);

        Host.Run(10f);
        // The slider shows remaining time over levelLength: 90/100 = 0.9 after 10 s. Two failures
        // cost 30 s each, leaving 30/100 = 0.3.
        Assert.Equal(0.9f, slider.value, 2);
        failed.Execute();
        failed.Execute();
        Host.Step();
        Assert.Equal(0.3f, slider.value, 2);
        // About 30 s remain, so the timer is still running after 29.5 s and is over after another
        // 1 s. The over block runs, the slider reads 0 and the timer object is deactivated.
        Host.Run(29.5f);
        Assert.True(timer.gameObject.activeSelf);
        Host.Run(1f);
        Assert.Equal("over", log.Last());
        Assert.Equal(0f, slider.value);
        Assert.False(timer.gameObject.activeSelf);
    }

    [Fact]
    public void ScreenSettingsApplySaveAndComeBackOnTheNextWake()
    {
        SettingsController Wake(out Toggle[] toggles, out Toggle fullscreen)
        {
            toggles = Enumerable.Range(0, 4).Select(i => Make<Toggle>("Resolution " + i)).ToArray();
            fullscreen = Make<Toggle>("Fullscreen");
            return Make<SettingsController>("Settings", "resolutionToggles", toggles, "fullscreenToggle", fullscreen,
                "screenWidths", new[] { 640, 1280, 1600, 1920 });
        }

        SettingsController settings = Wake(out Toggle[] toggles, out Toggle fullscreen);
        // The first wake selects the widest toggle and fullscreen. The resolution toggles cannot
        // be used while fullscreen is on.
        Assert.True(toggles[3].isOn && fullscreen.isOn);
        Assert.All(toggles, t => Assert.False(t.interactable));
        Assert.True(Screen.fullScreen);

        fullscreen.isOn = false;
        settings.SetFullscreen();
        Assert.All(toggles, t => Assert.True(t.interactable));
        Assert.False(Screen.fullScreen);
        toggles[3].isOn = false;
        settings.SetScreenResolution(3);
        toggles[1].isOn = true;
        settings.SetScreenResolution(1);
        // Toggle 3 off and toggle 1 on gives a width of 1280. The height of 720 keeps 16:9, as
        // 1920 gives 1080 below.
        Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));

        // Forcing the screen into another mode first shows that the next wake restores the saved
        // toggles and reapplies 1280 by 720 windowed.
        Screen.SetResolution(1920, 1080, true);
        settings = Wake(out toggles, out fullscreen);
        Assert.True(toggles[1].isOn && !toggles[3].isOn && !fullscreen.isOn && toggles[0].interactable);
        Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));

        fullscreen.isOn = true;
        settings.SetFullscreen();
        // Going fullscreen uses 1920 by 1080 even though toggle 1 is on, and stores 1 under the
        // fullscreen key.
        Assert.Equal((1920, 1080, true), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.Equal(1, PlayerPrefs.GetInt("fullscreen"));
    }

    [Fact]
    public void TextMouseAndBrightnessSettingsComeFromTheFlowchart()
    {
        Flowchart flow = Make<Flowchart>("Settings Flow");
        flow.SetIntegerVariable("textSpeed", 30);
        flow.SetIntegerVariable("textSize", 40);
        flow.SetIntegerVariable("spookyTextSize", 50);
        flow.SetIntegerVariable("cutsceneTextSize", 60);
        flow.SetFloatVariable("mouseSlider", 3.5f);
        Writer[] writers = { Make<Writer>("Say"), Make<Writer>("Menu") };
        TextMeshProUGUI[] texts = { Make<TextMeshProUGUI>("Say Text"), Make<TextMeshProUGUI>("Menu Text") };
        TextMeshProUGUI spooky = Make<TextMeshProUGUI>("Spooky"), cutscene = Make<TextMeshProUGUI>("Cutscene");
        var text = Make<TextSettings>("Text Settings", "writerTexts", writers, "texts", texts, "settingsFlow", flow, "spookyText", spooky, "cutsceneText", cutscene);
        text.ChangeWriterSpeed();
        text.ChangeTextSize();
        text.ChangeSpookyTextSize();
        text.ChangeCutsceneTextSize();
        Assert.All(writers, w => Assert.Equal(30f, w.writingSpeed));
        Assert.All(texts, t => Assert.Equal(40f, t.fontSize));
        Assert.Equal((50f, 60f), (spooky.fontSize, cutscene.fontSize));

        FirstPersonAIO player = Make<FirstPersonAIO>("Player");
        Make<Stupid3DSettings>("Mouse", "playerThing", player, "settingsBrain", flow).ChangeMouseSensitivity();
        Assert.Equal(3.5f, player.mouseSensitivity);

        // Halfway, 0.5, between dark (0,0,0) and light (1,0.5,0) gives (0.5,0.25,0) as the ambient
        // light.
        Make<ScuffedBrightness>("Brightness", "darkColor", new Color(0, 0, 0), "lightColor", new Color(1, 0.5f, 0)).ChangeBrightnessLOL(0.5f);
        Assert.Equal(new Color(0.5f, 0.25f, 0), RenderSettings.ambientLight);
    }

    [Fact]
    public void FaderFadesAndTogglesPanelsPauseTimeAndButtonsMakeNoise()
    {
        UIFader fader = Make<UIFader>("Fader", "fadeInTime", 0.5f, "fadeOutTime", 0.25f);
        CanvasGroup group = fader.GetComponent<CanvasGroup>();
        Host.Step();
        Assert.Equal((0f, false), (group.alpha, group.blocksRaycasts));
        // Raycast blocking turns on at once, while alpha climbs over fadeInTime: 0.3 s of 0.5 s
        // puts it near 0.6.
        fader.FadeIn();
        Assert.True(group.blocksRaycasts);
        Host.Run(0.3f);
        Assert.InRange(group.alpha, 0.5f, 0.7f);

        Pause2D pause = Make<Pause2D>("Pause");
        // The alpha holds while time is stopped, so the fade follows scaled time. After
        // restarting, 0.3 s more completes it at 1.
        pause.StopTime();
        Host.Run(1f);
        Assert.InRange(group.alpha, 0.5f, 0.7f);
        pause.RestartTime();
        Host.Run(0.3f);
        Assert.Equal(1f, group.alpha);
        // Fading out drops raycast blocking at once and reaches 0 within 0.3 s, past the 0.25 s
        // fadeOutTime. SetVisible applies alpha and blocking with no fade.
        fader.ToggleFade();
        Assert.False(group.blocksRaycasts);
        Host.Run(0.3f);
        Assert.Equal(0f, group.alpha);
        fader.SetVisible(true);
        Assert.Equal((1f, true), (group.alpha, group.blocksRaycasts));

        GameObject panel = new GameObject("Panel");
        PanelActivation panels = Make<PanelActivation>("Panels", "panel", panel);
        panels.DeactivatePanel();
        Assert.False(panel.activeSelf);
        panels.ActivatePanel();
        Assert.True(panel.activeSelf);

        AudioSource source = Make<AudioSource>("UI Sound");
        AudioClip hover = Clip("hover"), click = Clip("click");
        // Both sounds use one source, so its one-shot log shows them in call order.
        var noises = Make<ButtonNoises>("Noises", "buttonClickSound", source, "buttonHoverSound", source, "hover", hover, "click", click);
        noises.ButtonHover();
        noises.ButtonClick();
        Assert.Equal(new[] { hover, click }, source.playedOneShots);

        GameObject music = new GameObject("Cutscene Music") { tag = "BadMusic" };
        Make<DestroyTheCutsceneMusic>("Music Killer").DestroyThatSong();
        // The step gives the deferred destroy of the BadMusic-tagged object time to happen.
        Host.Step();
        Assert.True(music == null);
    }

    [Fact]
    public void TriggerZonesRaiseEventsAndShowObjectsWhilePlayerInside()
    {
        GameObject zone = Host.Build("Zone");
        // A 4 by 4 by 4 trigger box at the origin. The bodies are unit boxes parked at x 10,
        // outside it.
        Host.Add<BoxCollider>(zone, "isTrigger", true, "size", new Vector3(4, 4, 4));
        GameObject lamp = new GameObject("Lamp");
        Host.Add<EnableWhenPlayerNear>(zone, "objectsToEnable", new[] { lamp });
        var events = Host.Add<EventOnTrigger>(zone, "triggerTags", new[] { "Player" });
        var log = new List<string>();
        events.TriggerEntered.AddListener(() => log.Add("entered"));
        events.TriggerExited.AddListener(() => log.Add("exited"));
        events.TriggerEmpty.AddListener(() => log.Add("empty"));
        zone.SetActive(true);
        Assert.False(lamp.activeSelf);

        Transform Body(string tag)
        {
            BoxCollider body = Make<BoxCollider>(tag);
            body.tag = tag;
            body.transform.position = new Vector3(10, 0, 0);
            return body.transform;
        }
        Transform player = Body("Player"), other = Body("Player"), cat = Body("Untagged");
        foreach (Transform t in new[] { player, other, cat }) { t.position = Vector3.zero; }
        Host.Step();
        Assert.True(lamp.activeSelf);
        other.position = cat.position = new Vector3(10, 0, 0);
        Host.Step();
        // Two Player-tagged bodies entered and one left; the untagged cat raised nothing. The lamp
        // is off after this step even though player is still inside.
        Assert.Equal(new[] { "entered", "entered", "exited" }, log);
        Assert.False(lamp.activeSelf);
        player.position = new Vector3(10, 0, 0);
        Host.Step();
        // The last tagged body leaving gives exited and then empty.
        Assert.Equal(new[] { "exited", "empty" }, log.Skip(3));
    }

    [Fact]
    public void PositionerSetsAndResetsGlobalAndLocalPositions()
    {
        GameObject parent = Host.Build("Parent", new Vector3(10, 0, 0));
        GameObject go = Host.Build("Thing", new Vector3(11, 0, 0), parent.transform);
        Positioner positioner = Host.Add<Positioner>(go);
        parent.SetActive(true);
        // The child starts at world (11,0,0), which is local (1,0,0) under the parent at (10,0,0).
        // Global (0,0,5) gives local (-10,0,5). A local position equal to the parent's (10,0,0)
        // puts the child at world (20,0,0). The resets return world (11,0,0) and local (1,0,0).
        positioner.SetGlobalPosition(new Vector3(0, 0, 5));
        Assert.Equal(new Vector3(-10, 0, 5), go.transform.localPosition);
        positioner.SetLocalPosition(parent.transform);
        Assert.Equal(new Vector3(20, 0, 0), go.transform.position);
        positioner.ResetGlobalPosition();
        Assert.Equal(new Vector3(11, 0, 0), go.transform.position);
        positioner.SetGlobalPosition(parent.transform);
        positioner.ResetLocalPosition();
        Assert.Equal(new Vector3(1, 0, 0), go.transform.localPosition);
    }

    [Fact]
    public void BillboardsColourCyclesAndLightsFollowTheirViewers()
    {
        Camera camera = Make<Camera>("Main Camera");
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(-5, 0, 0);
        GameObject monster = Host.Build("Monster");
        SpriteRenderer sprite = Host.Add<SpriteRenderer>(Host.Build("Sprite", default, monster.transform));
        Animator animator = Host.Add<Animator>(monster);
        Host.Add<BillboardDirectionController>(monster);
        monster.SetActive(true);
        Host.Step();
        // The monster faces +z. With the camera on its -x side, DrawDirection is 0.25 unflipped;
        // on its +x side it is 0.75 with the sprite flipped.
        Assert.Equal((0.25f, false), (animator.GetFloat("DrawDirection"), sprite.flipX));
        camera.transform.position = new Vector3(5, 0, 0);
        Host.Step();
        Assert.Equal((0.75f, true), (animator.GetFloat("DrawDirection"), sprite.flipX));

        Image image = Make<Image>("Image");
        Make<SpriteColorAnimator>("Colours", "Sprites", new[] { sprite }, "Images", new[] { image }, "ColorList", new[] { Color.red, Color.blue }, "colorHoldTime", 0.5f);
        // Blending from red to blue, blue is about half at 0.5 s and near full at 1.5 s. At 2 s
        // red is back to about half, so the list loops. Sprite and image get the same colour.
        Host.Run(0.5f);
        Assert.InRange(image.color.b, 0.45f, 0.55f);
        Assert.Equal(image.color, sprite.color);
        Host.Run(1f);
        Assert.True(image.color.b > 0.95f);
        Host.Run(0.5f);
        Assert.InRange(image.color.r, 0.45f, 0.55f);

        Light light = Make<Light>("Lamp");
        GameObject player = new GameObject("Player") { tag = "Player" };
        player.transform.position = new Vector3(6, 0, 0);
        Make<FadeLightByDistance>("Fade", "lightsToFade", new[] { light }, "brightnessMinMax", new Vector2(0, 2), "playerProximityMinMax", new Vector2(2, 10));
        Host.Step();
        // The player at 6 units is halfway through the 2 to 10 range: (10 - 6) / (10 - 2) = 0.5,
        // which gives intensity 1 of the 0 to 2 range. At 1 unit, nearer than 2, the light is at
        // its full 2.
        Assert.Equal(1f, light.intensity);
        player.transform.position = new Vector3(1, 0, 0);
        Host.Run(0.2f);
        Assert.Equal(2f, light.intensity);
    }

    [Fact]
    public void CollisionSoundsAndNoiseCollidersFollowSpeedAndLoudness()
    {
        GameObject wall = Host.Build("Wall");
        wall.layer = 9;
        Host.Add<BoxCollider>(wall);
        wall.SetActive(true);
        GameObject ball = Host.Build("Ball", new Vector3(5, 0, 0));
        Host.Add<SphereCollider>(ball);
        Rigidbody rb = Host.Add<Rigidbody>(ball);
        SphereCollider noise = Host.Add<SphereCollider>(Host.Build("Noise", default, ball.transform), "isTrigger", true);
        AudioClip thud = Clip("thud");
        Host.Add<SoundOnCollision>(ball, "layerMask", 1 << 9, "collisionSounds", new[] { thud }, "velocityThreshold", 2f, "timeBetweenSounds", 0.5f);
        SetColliderRadiusBySpeed bySpeed = Host.Add<SetColliderRadiusBySpeed>(ball, "rb", rb, "sphere", noise, "speedSizeMult", 0.5f);
        ball.SetActive(true);
        List<AudioClip> played = ball.GetComponent<AudioSource>().playedOneShots;

        void Bump(float speed)
        {
            rb.velocity = new Vector3(speed, 0, 0);
            ball.transform.position = Vector3.zero;
            Host.Step();
            ball.transform.position = new Vector3(5, 0, 0);
            Host.Step();
        }
        Bump(1f);
        Assert.Empty(played);
        // Speed 1 is under the threshold of 2. Of two quick bumps at speed 4, only the first plays
        // because of the 0.5 s spacing; after 0.5 s another plays.
        Bump(4f);
        Bump(4f);
        Assert.Single(played);
        Host.Run(0.5f);
        Bump(4f);
        Assert.Equal(2, played.Count);
        // The noise radius is speed times multiplier: 4 × 0.5 = 2, then 4 × 1 = 4 after
        // SetMultiplier, and 2 again after the reset.
        Assert.Equal(2f, noise.radius);
        bySpeed.SetMultiplier(1f);
        Host.Run(0.1f);
        Assert.Equal(4f, noise.radius);
        bySpeed.ResetMultiplier();
        Host.Run(0.1f);
        Assert.Equal(2f, noise.radius);

        AudioClip hum = AudioClip.Create("hum", 1000, 1, 1000, false);
        hum.SetData(Enumerable.Repeat(0.2f, 1000).ToArray(), 0);
        AudioSource voice = Make<AudioSource>("Voice");
        Host.Set(voice, "clip", hum);
        voice.loop = true;
        voice.Play();
        SphereCollider loudness = Make<SphereCollider>("Loudness");
        Make<SetColliderRadiusByLoudness>("Noise By Loudness", "audioSource", voice, "sphere", loudness, "noiseSizeMult", 5f);
        // Every sample of the looped clip is 0.2, so with noiseSizeMult 5 the radius settles at
        // 0.2 × 5 = 1. It reads 0.5 after 1 s, and 0 within 0.15 s of stopping.
        Host.Run(1f);
        Assert.Equal(0.5f, loudness.radius);
        Host.Run(0.2f);
        Assert.Equal(1f, loudness.radius, 4);
        voice.Stop();
        Host.Run(0.15f);
        Assert.Equal(0f, loudness.radius);
    }

    [Fact]
    public void CrouchingSwitchesListedObjectsCollidersAndBehavioursOff()
    {
        FirstPersonAIO player = Make<FirstPersonAIO>("Player");
        GameObject lamp = new GameObject("Lamp");
        BoxCollider box = Make<BoxCollider>("Box");
        Light light = Make<Light>("Light");
        Make<DisableObjectsWhenCrouching>("Crouch", "controller", player, "objectsToDisableWhileCrouched", new[] { lamp },
            "collidersToDisableWhileCrouched", new Collider[] { box }, "behavioursToDisableWhileCrouched", new Behaviour[] { light });
        player.isCrouching = true;
        Host.Run(0.15f);
        Assert.False(lamp.activeSelf || box.enabled || light.enabled);
        player.isCrouching = false;
        Host.Run(0.15f);
        Assert.True(lamp.activeSelf && box.enabled && light.enabled);
    }

    [Fact]
    public void RotarySpawnerPlacesNamedCopiesOnTheArc()
    {
        Transform thing = new GameObject("Thing").transform;
        RotarySpawner spawner = Make<RotarySpawner>("Spawner", "thing", thing, "incrementAngle", 45f, "spawnBackThing", true);
        spawner.transform.position = new Vector3(1, 0, 0);
        Host.Step();
        var spawned = spawner.transform.Cast<Transform>().ToDictionary(t => t.name, t => t.position);
        // The names follow the order of the spawner's children. Each side gets copies at 45 and 90
        // degrees, 3 units from (1,0,0): 3 sin 45° ≈ 2.1213, so left 1 is at (1 - 2.1213, 2.1213),
        // left 2 at (-2, 0) and back at (1, -3).
        Assert.Equal(new[] { "front thing", "left thing 1", "left thing 2", "right thing 1", "right thing 2", "back thing" }, spawned.Keys);
        var expected = new[] { (1f, 3f), (1 - 2.1213f, 2.1213f), (-2f, 0f), (1 + 2.1213f, 2.1213f), (4f, 0f), (1f, -3f) };
        Assert.All(spawned.Values.Zip(expected), p => Assert.True(Vector3.Distance(p.First, new Vector3(p.Second.Item1, 0, p.Second.Item2)) < 1e-3f));
    }
}
