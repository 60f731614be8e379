/*
 * Tests for the AI components. Each test builds targets, walls, paths, AIs and a police manager
 * with the helpers below, runs simulated time with Host.Run or Host.Step, and asserts on agent
 * speed and destination, animator bools, blocks run, sounds played and the police timer. Every
 * helper adds all components to an object before calling SetActive(true), so each component starts
 * with its fields already set.
 */
using System.Collections.Generic;
using Fungus;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class AITests : HostTest
{
    /// <summary>
    /// Masks are built as 1 &lt;&lt; layer, so targets use 256 and walls 512 in every LineOfSight
    /// setup and flee wall mask below.
    /// </summary>
    const int TargetLayer = 8, WallLayer = 9;

    static Transform Target(Vector3 position)
    {
        GameObject go = Host.Build("Player", position);
        go.tag = "Player";
        go.layer = TargetLayer;
        Host.Add<SphereCollider>(go);
        go.SetActive(true);
        return go.transform;
    }

    static void Wall(Vector3 position, Vector3 size)
    {
        GameObject go = Host.Build("Wall", position);
        go.layer = WallLayer;
        Host.Add<BoxCollider>(go, "size", size);
        go.SetActive(true);
    }

    /// <summary>
    /// Waypoints are built as children of Route before the Path is added. GenerateList runs after
    /// activation, and the tests read the result through path.Waypoints.
    /// </summary>
    static Path MakePath(params Vector3[] points)
    {
        GameObject go = Host.Build("Route");
        foreach (Vector3 point in points) { Host.Add<PathWaypoint>(Host.Build("Point", point, go.transform)); }
        Path path = Host.Add<Path>(go);
        go.SetActive(true);
        path.GenerateList();
        return path;
    }

    /// <summary>An AI as a scene joins it: agent, line of sight, navigation with a path, one behaviour, an animator.</summary>
    static T MakeAI<T>(Path path, float viewAngle, params object[] fields) where T : AIBehaviour => MakeAI<T>(path, viewAngle, false, default, fields);

    /// <summary>
    /// The agent speed of 4 is the base speed that the chase and flee tests expect back once the AI
    /// calms down. The Animator sits on a child, so tests reach it with GetComponentInChildren. T
    /// is added last, with the test's field pairs, after the parts it may look up.
    /// </summary>
    static T MakeAI<T>(Path path, float viewAngle, bool mace, Vector3 position, params object[] fields) where T : AIBehaviour
    {
        GameObject go = Host.Build("AI", position);
        Host.Add<NavMeshAgent>(go, "speed", 4f);
        Host.Add<LineOfSight>(go, "targetMask", 1 << TargetLayer, "obstacleMask", 1 << WallLayer, "viewAngle", viewAngle);
        Host.Add<AINavigation>(go, "path", path);
        if (mace) { Host.Add<AIMace>(go, "maceTime", 0.5f); }
        Host.Add<Animator>(Host.Build("Sprite", default, go.transform));
        T ai = Host.Add<T>(go, fields);
        go.SetActive(true);
        return ai;
    }

    static PoliceManager MakePolice()
    {
        GameObject go = Host.Build("Police");
        GameObject timer = Host.Build("Timer", default, go.transform);
        PoliceManager police = Host.Add<PoliceManager>(go, "timerObject", timer, "timerText", Host.Add<TMPro.TextMeshProUGUI>(timer),
            "policeUI", Host.Add<CanvasGroup>(Host.Build("UI", default, go.transform)));
        go.SetActive(true);
        return police;
    }

    [Fact]
    public void PatrolWalksWaypointsInOrderWaitsTurnsAndLoops()
    {
        Path path = MakePath(new Vector3(2, 0, 0), new Vector3(2, 0, 2), new Vector3(0, 0, 2));
        path.autoRename = true;
        path.GenerateList();
        Assert.Equal("Route_Waypoint_2", path.Waypoints[2].name);
        path.Waypoints[0].waitTime = 1f;
        path.Waypoints[1].rotate = true;
        path.Waypoints[1].transform.rotation = Quaternion.Euler(0, 90, 0);
        var reached = new List<(string name, float time)>();
        AINavigation navigator = null;
        foreach (PathWaypoint waypoint in path.Waypoints)
        {
            // The lambda reads navigator only when the event fires during Host.Run, so navigator
            // may still be null while the listeners are added.
            waypoint.OnWaypointReached.AddListener(() =>
            {
                reached.Add((waypoint.name, Time.time));
                // Checking here shows that the turn to the waypoint's 90 degree heading is
                // complete by the time the rotating waypoint reports being reached.
                if (waypoint.rotate) { Assert.True(Quaternion.Angle(navigator.transform.rotation, waypoint.transform.rotation) < 0.1f); }
            });
        }
        navigator = MakeAI<AIBehaviour>(path, 90).GetComponent<AINavigation>();

        // The legs are 2, 2, 2 and about 2.83 units. At speed 4, adding the 1 s wait and the 1 s
        // turn, the fourth arrival comes at roughly 4.2 s, inside the 6 s run.
        Host.Run(6f);
        Assert.Equal(new[] { "Route_Waypoint_0", "Route_Waypoint_1", "Route_Waypoint_2", "Route_Waypoint_0" }, reached.GetRange(0, 4).ConvertAll(r => r.name));
        Assert.InRange(reached[1].time - reached[0].time, 2.5f, 2.6f);   // wait 1 s, walk 0.5 s, turn 1 s

        // Trace with W0, W1, W2: removing W1 gives W0, W2; inserting it at 0 gives W1, W0, W2;
        // removing index 2 gives W1, W0; appending gives W1, W0, W1. A waypoint may therefore
        // appear twice.
        PathWaypoint extra = path.Waypoints[1];
        path.RemoveWaypoint(extra);
        path.AddWaypoint(extra, 0);
        path.RemoveWaypoint(2);
        path.AddWaypoint(extra);
        Assert.Equal(new[] { extra, path.Waypoints[1], extra }, path.Waypoints);
    }

    [Fact]
    public void LineOfSightSeesTargetsInRangeAngleAndClearView()
    {
        // The eye stays at the origin facing +z. With a 90 degree view, a target must lie within
        // 45 degrees of +z and within 10 units.
        GameObject eye = Host.Build("Eye");
        LineOfSight los = Host.Add<LineOfSight>(eye, "viewRadius", 10f, "viewAngle", 90f, "targetMask", 1 << TargetLayer, "obstacleMask", 1 << WallLayer);
        int acquired = 0;
        los.OnTargetsAcquired += () => acquired++;
        eye.SetActive(true);
        Transform near = Target(new Vector3(1, 0, 4)), far = Target(new Vector3(-2, 0, 8));
        Target(new Vector3(5, 0, 2));    // outside the angle
        Target(new Vector3(0, 0, 12));   // outside the radius
        Transform behind = Target(new Vector3(0, 0, -3));
        // hidden is about 27 degrees off and 6.7 units away. The wall spans x 1.5 to 2.5 and z 3.5
        // to 4.5, and the line to hidden passes through (2, 0, 4).
        Transform hidden = Target(new Vector3(3, 0, 6));
        Wall(new Vector3(2, 0, 4), new Vector3(1, 2, 1));

        Host.Run(0.25f);
        Assert.True(los.visibleTargets.Count == 2 && los.visibleTargets[0] == near && los.visibleTargets[1] == far);
        Assert.Same(near, los.ClosestTarget());
        // acquired counts scans that find targets. It rises to 2 while both targets stay visible,
        // then holds at 2 once both sit 20 units out, beyond the 10 unit radius.
        Assert.Equal(1, acquired);
        Host.Run(0.2f);
        Assert.Equal(2, acquired);

        near.position = far.position = new Vector3(0, 0, 20);
        Host.Run(0.4f);
        Assert.Empty(los.visibleTargets);
        Assert.Null(los.ClosestTarget());
        Assert.Equal(2, acquired);
        los.viewAngle = 360;
        Host.Run(0.2f);
        Assert.True(los.visibleTargets.Contains(behind));
    }

    [Fact]
    public void ChaseSpotsPausesChasesForgetsAndPatrolsAgain()
    {
        var blocks = new List<string>();
        AudioSource loop = Make<AudioSource>("Loop"), sfx = Make<AudioSource>("Sfx");
        AudioClip spotted = Clip("spotted"), chasing = Clip("chasing"), calm = Clip("calm");
        Transform player = Target(new Vector3(0, 0, 6));
        var ai = MakeAI<AIBehaviour_Chase>(MakePath(new Vector3(0, 0, 20)), 90, "delayOnTargetSpotted", 0.5f, "forgetTargetTime", 1f,
            "delayAfterForget", 1f, "agentSpeedOverride", 6f, "animationOnTargetSpotted", true, "loopSource", loop, "sfxSource", sfx,
            "defaultLoop", calm, "chasingLoop", chasing, "targetSpottedSound", spotted,
            "scare", Block(blocks, "scare"), "anger", Block(blocks, "anger"), "idle", Block(blocks, "idle"));
        NavMeshAgent agent = ai.GetComponent<NavMeshAgent>();
        Assert.Same(calm, loop.clip);

        // 0.3 s is inside the 0.5 s spotting delay, so the agent is held at speed 0 while the
        // scare block, the Aggro bool, the spotted sound and the chasing loop all start.
        Host.Run(0.3f);
        Assert.Equal(0f, agent.speed);
        Assert.Equal(new[] { "scare" }, blocks);
        Assert.True(ai.GetComponentInChildren<Animator>().GetBool("Aggro"));
        Assert.Equal(new[] { spotted }, sfx.playedOneShots);
        Assert.Same(chasing, loop.clip);

        Host.Run(0.7f);
        Assert.Equal(6f, agent.speed);
        Assert.Equal("anger", blocks[1]);
        Assert.Equal(player.position, agent.destination);

        // Out of sight, the 1 s forget time passes within 1.2 s: idle runs, the calm loop returns
        // and speed falls back to 4. During the 1 s delayAfterForget the AI holds still, then it
        // heads back to its patrol point.
        player.position = new Vector3(50, 0, 0);
        Host.Run(1.2f);
        Assert.Equal("idle", blocks[blocks.Count - 1]);
        Assert.Same(calm, loop.clip);
        Assert.Equal(4f, agent.speed);
        Vector3 stoppedAt = ai.transform.position;
        Host.Run(0.5f);
        Assert.Equal(stoppedAt, ai.transform.position);
        Host.Run(1f);
        Assert.Equal(new Vector3(0, 0, 20), agent.destination);
        Assert.True(ai.transform.position.z > stoppedAt.z + 1f);

        // A second sighting skips the reaction. The chase starts within 0.25 s at speed 6, with no
        // second spotted sound and still only one scare.
        player.position = ai.transform.position + new Vector3(0, 0, 4);
        Host.Run(0.25f);
        Assert.Equal(player.position, agent.destination);
        Assert.Equal(6f, agent.speed);
        Assert.Single(sfx.playedOneShots);
        Assert.Single(blocks, "scare");
    }

    /// <summary>
    /// With delayAfterForget 0, the AI turns back to patrol as soon as the 0.5 s forget time ends,
    /// inside the 0.6 s run.
    /// </summary>
    [Fact]
    public void ChaseWithNoDelayAfterForgetPatrolsAgainAtOnce()
    {
        Transform player = Target(new Vector3(0, 0, 6));
        var ai = MakeAI<AIBehaviour_Chase>(MakePath(new Vector3(0, 0, 20)), 90, "forgetTargetTime", 0.5f, "delayAfterForget", 0f);
        Host.Run(0.3f);
        player.position = new Vector3(50, 0, 0);
        Host.Run(0.6f);
        Assert.Equal(new Vector3(0, 0, 20), ai.GetComponent<NavMeshAgent>().destination);
    }

    [Fact]
    public void FleeMacesRunsAwayCallsThePoliceOnceAndCalmsDown()
    {
        PoliceManager police = MakePolice();
        Transform player = Target(new Vector3(0, 0, 4));
        var ai = MakeAI<AIBehaviour_Flee>(MakePath(new Vector3(0, 0, 3)), 90, true, default, "fleeingSpeed", 8f, "fleeingSafeDistance", 5f,
            "fleeingSafeTime", 2f, "fleeTimeBeforeCall", 1);
        NavMeshAgent agent = ai.GetComponent<NavMeshAgent>();
        Animator animator = ai.GetComponentInChildren<Animator>();

        // At 0.3 s the AI is spraying and its agent is stopped. The 0.5 s maceTime ends within the
        // next run, after which the AI flees at speed 8 and has moved back along -z, away from the
        // player.
        Host.Run(0.3f);
        Assert.True(ai.GetComponent<AIMace>().usingMace);
        Assert.True(agent.isStopped);
        float macedAt = ai.transform.position.z;
        Host.Run(0.5f);
        Assert.Equal(8f, agent.speed);
        Assert.True(animator.GetBool("Scared"));
        Assert.True(ai.transform.position.z < macedAt - 0.3f);

        // With the player 50 units off, the AI stays past fleeingSafeDistance 5 for longer than
        // fleeingSafeTime 2, so it calms to speed 4. With fleeTimeBeforeCall 1, this first flee
        // already ends in a police call.
        player.position = new Vector3(50, 0, 50);
        Host.Run(3f);
        Assert.False(animator.GetBool("Scared"));
        Assert.Equal(4f, agent.speed);
        Assert.True(animator.GetBool("Call"));
        GameObject timer = police.GetComponentInChildren<TMPro.TextMeshProUGUI>().gameObject;
        Assert.True(timer.activeSelf);
        police.CancelPoliceCall(ai.gameObject);
        Assert.False(timer.activeSelf);
    }

    [Fact]
    public void FleeFirstStepGoesStraightAwayFromThePlayer()
    {
        // The target is offset (-2,0,1) from the AI, about 63 degrees off +z and inside the 180
        // degree view. The first flee step must head within 1 degree of the opposite direction,
        // (2,0,-1).
        Target(new Vector3(8, 0, 1));
        var ai = MakeAI<AIBehaviour_Flee>(null, 180, false, new Vector3(10, 0, 0), "fleeingSafeDistance", 5f);
        Host.Run(0.3f);
        Assert.InRange(Vector3.Angle(ai.transform.position - new Vector3(10, 0, 0), new Vector3(2, 0, -1)), 0f, 1f);
    }

    [Theory]
    [InlineData(1f)]
    [InlineData(-1f)]
    public void FleeLooksToTheSideAwayFromAWallWhenAheadAndBehindAreBlocked(float wallSide)
    {
        Wall(new Vector3(0, 0, -1.5f), new Vector3(2, 2, 1));
        Wall(new Vector3(0, 0, 3.5f), new Vector3(2, 2, 1));
        Wall(new Vector3(wallSide * 2f, 0, 0), new Vector3(1, 2, 10));
        Target(new Vector3(0, 0, 2));
        var ai = MakeAI<AIBehaviour_Flee>(null, 90, "wallLayerMask", 1 << WallLayer, "wallCheckDistance", 4f, "wallCheckAngle", 45f);

        Host.Run(0.3f);
        Vector3 fleePoint = ai.GetComponent<AINavigation>().moveTarget.position;
        // The walls close off 1 to 2 units behind and 3 to 4 units ahead. A point 4 units out at
        // 45 degrees on the side away from the side wall, about (-2.83 × wallSide, 0, 2.83), meets
        // all three checks.
        Assert.True(fleePoint.x * wallSide < -2f);
        Assert.Equal(4f, Vector3.Distance(Vector3.zero, fleePoint), 3);
        Assert.True(fleePoint.z > 2f);
    }

    [Fact]
    public void HideRunsToASpotAwayFromTheTargetLooksAroundCallsAndPatrolsAgain()
    {
        PoliceManager police = MakePolice();
        Transform[] spots = { Make<Transform>("A"), Make<Transform>("B"), Make<Transform>("C") };
        // Spot A lies 2 units from the player, so the AI should pick B or C, each 5 units away. At
        // speed 4 that takes 1.25 s, inside the 1.45 s elapsed when the distance is checked.
        spots[0].position = new Vector3(-5, 0, 0);
        spots[1].position = new Vector3(5, 0, 0);
        spots[2].position = new Vector3(0, 0, -5);
        Transform player = Target(new Vector3(-5, 0, 2));
        var ai = MakeAI<AIBehaviour_Hide>(null, 360, "hidingSpots", spots, "hideTimeMinMax", new Vector2(2, 2),
            "hidingTurnWaitTimeMinMax", new Vector2(0.1f, 0.1f), "hidesBeforeCall", 1);
        Animator animator = ai.GetComponentInChildren<Animator>();

        Host.Run(0.25f);
        Assert.True(animator.GetBool("Scared"));
        player.position = new Vector3(50, 0, 50);
        Host.Run(1.2f);
        Assert.True(Vector3.Distance(ai.transform.position, spots[1].position) < 0.6f || Vector3.Distance(ai.transform.position, spots[2].position) < 0.6f);
        Assert.True(animator.GetBool("Call"));
        Assert.True(police.GetComponentInChildren<TMPro.TextMeshProUGUI>(true).gameObject.activeSelf);
        Quaternion hidingRotation = ai.transform.rotation;
        Host.Run(0.5f);
        Assert.NotEqual(hidingRotation, ai.transform.rotation);
        Assert.True(animator.GetBool("Scared"));
        Host.Run(1f);
        Assert.False(animator.GetBool("Scared"));
    }

    [Fact]
    public void HideKeepsBothSpotsAndCountsNoHideInView()
    {
        PoliceManager police = MakePolice();
        GameObject timer = police.GetComponentInChildren<TMPro.TextMeshProUGUI>(true).gameObject;
        Transform a = Make<Transform>("A"), b = Make<Transform>("B");
        a.position = new Vector3(-4, 0, 0);
        b.position = new Vector3(4, 0, 0);
        Transform player = Target(new Vector3(-5, 0, 1));
        var ai = MakeAI<AIBehaviour_Hide>(null, 360, "hidingSpots", new[] { a, b }, "hidesBeforeCall", 1);

        for (int i = 0; i < 100 && Vector3.Distance(ai.transform.position, b.position) > 1f; i++) { Host.Step(); }
        // With the player now by b, the AI runs back to a. That hide had the target in view, so
        // even with hidesBeforeCall 1 the timer stays off until the player leaves.
        player.position = new Vector3(5, 0, 1);
        Host.Run(1.5f);
        Assert.True(Vector3.Distance(ai.transform.position, a.position) < 0.6f);
        Assert.False(timer.activeSelf);
        player.position = new Vector3(50, 0, 50);
        Host.Run(0.5f);
        Assert.True(timer.activeSelf);
    }

    /// <summary>
    /// A new GameObject starts active, so the false check shows that AIMace hides its spray on
    /// setup. With maceTime 1, the spray is still on at 0.9 s and off by 1.05 s.
    /// </summary>
    [Fact]
    public void MaceSpraysForMaceTime()
    {
        GameObject spray = new GameObject("Spray");
        AIMace mace = Make<AIMace>("Mace", "maceTime", 1f, "maceSpray", spray);
        Assert.False(spray.activeSelf);
        mace.UseMace();
        Assert.True(mace.usingMace && spray.activeSelf);
        Host.Run(0.9f);
        Assert.True(mace.usingMace && spray.activeSelf);
        Host.Run(0.15f);
        Assert.False(mace.usingMace || spray.activeSelf);
    }
}
