/*
 * Tests the police call countdown and the kill sequence. The police tests build a full level with
 * BonkLevel, add callers and check the shared timer text, the cancel made per caller and the
 * single arrival. The kill test builds a player, a navigating AI and a trigger-box killer by hand.
 * It then follows the kill through its configured delays with Host.Run.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using Xunit;

public class PoliceAndKillTests : HostTest
{
    [Fact]
    public void PoliceCountDownAcrossCallersAndArriveOnce()
    {
        var level = new BonkLevel(questNPC: false);
        Host.Set(level.police, "policeArrivalTime", 3f);
        GameObject timer = level.timerText.gameObject, caller = new GameObject("Caller");
        int arrivals = 0;
        level.police.OnPoliceArrival.AddListener(() => arrivals++);
        Host.Step();
        Assert.False(timer.activeSelf);

        // Two callers share one countdown: after 1 s of a 3 s arrival time the text reads 2.00,
        // and the second call does not restart it.
        level.police.CallThePolice(caller);
        Host.Run(1f);
        Assert.True(timer.activeSelf);
        Assert.Equal("2.00", level.timerText.text);
        level.police.CallThePolice(level.npc.gameObject);
        Host.Run(1f);
        Assert.Equal("1.00", level.timerText.text);
        // The timer stays up while any caller remains; cancelling the last one hides it, and no
        // arrival follows.
        level.police.CancelPoliceCall(caller);
        Assert.True(timer.activeSelf);
        level.police.CancelPoliceCall(level.npc.gameObject);
        Assert.False(timer.activeSelf);
        Host.Run(2f);
        Assert.Equal(0, arrivals);

        // A fresh call starts again from 3 s, so 3.1 s reaches 0.00 with one arrival, and waiting
        // longer brings no second one.
        level.police.CallThePolice(caller);
        Host.Run(3.1f);
        Assert.Equal("0.00", level.timerText.text);
        Assert.Equal(1, arrivals);
        Assert.Equal(1, level.policeFeedback.playCount);
        Assert.False(level.player.enabled);
        Host.Run(2f);
        Assert.Equal(1, arrivals);
        Assert.True(level.policeUI.gameObject.activeSelf && level.policeUI.alpha > 0.9f);
        Assert.True(Cursor.visible);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
    }

    [Fact]
    public void PoliceRefuseCallsWhileSwitchedOff()
    {
        var level = new BonkLevel(questNPC: false);
        Host.Step();
        // A call made while the police object is inactive is dropped and does not start once the
        // object is active again.
        level.police.gameObject.SetActive(false);
        level.police.CallThePolice(level.npc.gameObject);
        level.police.gameObject.SetActive(true);
        Host.Run(31f);
        Assert.False(level.timerText.gameObject.activeSelf);
        Assert.True(level.player.enabled);
    }

    [Fact]
    public void KillFreezesPlayerTurnsToKillerDropsCameraFadesAndLoadsScene()
    {
        GameObject playerObject = Host.Build("Player", new Vector3(0, 0, -5));
        Host.Add<BoxCollider>(playerObject);
        Camera camera = Host.Add<Camera>(Host.Build("Camera", new Vector3(0, 0.8f, -5), playerObject.transform));
        FirstPersonAIO player = Host.Add<FirstPersonAIO>(playerObject, "playerCamera", camera);
        playerObject.SetActive(true);
        // Velocity and cursor lock are set first, so the later zero velocity and unlocked cursor
        // show that the kill reset them.
        player.fps_Rigidbody.velocity = Vector3.one;
        Cursor.lockState = CursorLockMode.Locked;

        GameObject ai = Host.Build("Killer AI", new Vector3(3, 0, 0));
        AINavigation navigator = Host.Add<AINavigation>(ai);
        ai.SetActive(true);
        GameObject hud = new GameObject("HUD"), deathCam = new GameObject("DeathCam");
        deathCam.AddComponent<Rigidbody>();
        UIFader fader = Make<UIFader>("Fader", "fadeInTime", 0.5f);
        GameObject killerObject = Host.Build("Killer");
        // A box 4 units wide reaches 2 units from the killer's centre on x and z, so the player at
        // z = -5 is outside and at z = -1.5 is inside.
        Host.Add<BoxCollider>(killerObject, "isTrigger", true, "size", new Vector3(4, 2, 4));
        Animator animator = Host.Add<Animator>(killerObject);
        KillPlayer kill = Host.Add<KillPlayer>(killerObject, "disableOnKillObjects", new[] { hud }, "animator", animator,
            "playerLookOffset", new Vector3(1, 0.8f, 0), "navigator", navigator, "navigatorOverrideRotateSpeed", 4f,
            "deathCameraRigidbodyPrefab", deathCam, "deathCameraRigidbodyDelay", 0.5f, "fader", fader,
            "killSceneName", "GameOver", "killSceneLoadDelay", 1f);
        int afterRigidbody = 0;
        kill.afterRigidbody.AddListener(() => afterRigidbody++);
        killerObject.SetActive(true);

        playerObject.transform.position = new Vector3(0, 0, -1.5f);
        Host.Step(2);
        Assert.False(hud.activeSelf);
        Assert.False(navigator.agent.enabled);
        Assert.False(player.enabled);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.Equal(Vector3.zero, player.fps_Rigidbody.velocity);
        Assert.True(animator.GetBool("Kill"));
        Assert.Equal(0, afterRigidbody);

        Host.Run(0.5f);
        // After 0.5 s the camera faces the playerLookOffset point, and the AI at (3, 0, 0) faces
        // the player at (0, 0, -1.5), the direction (-3, 0, -1.5). By then the death camera clone
        // has become the camera's parent.
        Vector3 toLookPoint = (new Vector3(1, 0.8f, 0) - camera.transform.position).normalized;
        Assert.True(Vector3.Angle(camera.transform.forward, toLookPoint) < 1f);
        Assert.True(Vector3.Angle(ai.transform.forward, new Vector3(-3, 0, -1.5f)) < 1f);
        Assert.Equal("DeathCam(Clone)", camera.transform.parent.name);
        Assert.Equal(1, afterRigidbody);
        Host.Run(0.6f);
        Assert.Equal(1f, fader.GetComponent<CanvasGroup>().alpha);
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        // 0.6 s finishes the 0.5 s fade but stays short of the 1 s load delay; 0.5 s more loads
        // GameOver, and the old player is destroyed with the scene.
        Host.Run(0.5f);
        Assert.Equal("GameOver", SceneManager.GetActiveScene().name);
        Assert.True(player == null);
    }
}
