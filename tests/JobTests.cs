/*
 * Drives the scene built by Scene.Build frame by frame through Scene.Play and checks the bodies,
 * curve points, track segments and printed sound lines. Each test gets a new instance whose
 * constructor wipes the engine's static state and rebuilds the scene, so every test starts at
 * frame zero with the pointer at 0,0. Sound lines printed by AudioSource.PlayOneShot go to the
 * captured writer. Vectors are compared through ToString, which rounds each coordinate to two
 * decimals.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in keeps its scene, input and time in static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    readonly StringWriter sounds = new StringWriter();
    Rigidbody ball => Scene.main.rigidBodies[0].rigidBody;
    Rigidbody box => Scene.main.rigidBodies[1].rigidBody;
    List<WindCapsule.CurvePoint> points => Scene.windCapsule.CurvePoints;
    static GameObject[] segments => Scene.Segments();

    public JobTests()
    {
        // Reset must come first, or the previous test's objects stay in GameObject.all and keep
        // getting Start and the update calls.
        Engine.Reset();
        Scene.Build();
        Console.SetOut(sounds);
    }

    // Runs frames until the condition holds, and returns the time of each sound played meanwhile.
    List<(float time, string line)> PlayUntil(Func<bool> done)
    {
        var played = new List<(float, string)>();
        // Stops after 1000 frames, 20 seconds of game time, without failing if done never holds;
        // each frame holds no input and keeps the last pointer.
        for (int frame = 0; frame < 1000 && !done(); frame++)
        {
            Scene.Play("");
            // Time.time is read after the frame, so each line carries the end time of the frame
            // that played it; clearing the buffer keeps a line from being counted twice.
            played.AddRange(sounds.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => (Time.time, l)));
            sounds.GetStringBuilder().Clear();
        }
        return played;
    }

    [Fact]
    public void CameraEasesTowardTheFollowedBody()
    {
        Scene.Play("*30");
        Vector3 camera = Camera.main.transform.position;
        Assert.Equal(-132, camera.z, 3);
        // The camera must fall at least 1 below its starting height of 24, yet stay more than 0.1
        // above the ball's height plus 24, trailing the falling ball.
        Assert.InRange(camera.y, ball.position.y + 24 + 0.1f, 23);
    }

    [Fact]
    public void EscapeQuits()
    {
        Assert.True(Scene.Play(""));
        Assert.False(Scene.Play("escape *5"));
        // Only two frames ran, the empty one and the one with escape held, 2 × 0.02 = 0.04; the
        // other four repetitions were skipped.
        Assert.Equal(0.04f, Time.time, 4);
    }

    [Fact]
    public void FlickPushesTheBodyUnderThePointerOncePerPress()
    {
        Scene.Play("mouse0 400,205");
        for (int x = 402; x <= 420; x += 2) Scene.Play($"mouse0 {x},205");
        // The pointer moves on ten frames while mouse0 stays down, yet the x velocity must be the
        // single value 12.8 × 5 = 64, and the box gets none.
        Assert.Equal(12.8f * 5, ball.velocity.x, 3);
        Assert.Equal(0, box.velocity.x, 3);
    }

    [Fact]
    public void FlickWithBothButtonsGoesToDepthAndAPressOnEmptySpaceDoesNothing()
    {
        Scene.main.layerMask = -1; // The default, so the press below lands on the backdrop, which has no rigidbody.
        Scene.Play("mouse0 400,550");
        Scene.Play("mouse0 400,560");
        Assert.Equal(Vector3.zero.ToString(), (ball.velocity - new Vector3(0, ball.velocity.y, 0)).ToString());
        Scene.Play("");
        Scene.Play("mouse0 mouse1 400,205");
        Scene.Play("mouse0 mouse1 400,215");
        Assert.Equal(6.4f, ball.velocity.z, 3);
        Assert.Equal(0, ball.velocity.x, 3);
        // After five frames Time.time is 0.10, so y must be -3.332, gravity alone: the flick added
        // nothing upward or downward.
        Assert.Equal(-33.32f * Time.time, ball.velocity.y, 3);
    }

    [Fact]
    public void GravityPullsDownAndSpeedAbove78IsEased()
    {
        Scene.Play("");
        Assert.Equal(-33.32f * 0.02f, ball.velocity.y, 4);
        PlayUntil(() => ball.velocity.magnitude > 78);
        float before = ball.velocity.magnitude;
        Scene.Play("");
        // The ball falls straight down, so a frame's gravity adds 0.6664 to its speed directly;
        // above 78 the speed first moves 1/51 of the way back to 78: from 80, (78 + 4000) / 51 ≈
        // 79.96, plus 0.6664 ≈ 80.63.
        Assert.Equal((78 + 50 * before) / 51 + 33.32f * 0.02f, ball.velocity.magnitude, 3);
    }

    [Fact]
    public void CentreOfMassFollowsSpeedAndTheBodyTurnsTowardTheFollowedOne()
    {
        Scene.Play("");
        Assert.Equal(-6.4f, box.centerOfMass.y, 3);
        Assert.Equal(16, Scene.Yaw(box.rotation), 2);
        Scene.Play("*5");
        // The fraction uses the speed after five steps, 33.32 × 0.1 = 3.332, since FixedUpdate
        // runs before Step each frame: 3.332 / 8 = 0.4165 puts y at -6.4 + 5.8 × 0.4165 ≈ -3.98.
        Assert.Equal(Mathf.Lerp(-6.4f, -0.6f, 33.32f * 0.1f / 8), box.centerOfMass.y, 3);
        Scene.Play("*10");
        // After 15 steps the speed is 9.996, over 8, so the fraction clamps at 1.
        Assert.Equal(-0.6f, box.centerOfMass.y, 3);
        Assert.Equal(Vector3.zero.ToString(), ball.centerOfMass.ToString());
    }

    [Fact]
    public void FallingOnTheTrackPlaysASandClipAndTheSoundlessGroundNothing()
    {
        var played = PlayUntil(() => ball.position.y < -70);
        // Build tags the ground Soundless, so reaching it near y -60 must add nothing to the one
        // sand line.
        Assert.Single(played);
        Assert.StartsWith("sound sand", played[0].line);
    }

    [Fact]
    public void SoundsAreAHitClipOffTheTrackALargeClipOnAHardHitAndOnePer16thSecond()
    {
        ball.position = new Vector3(-50, 0, 0);
        var played = PlayUntil(() => ball.position.y < -30);
        Assert.Equal(2, played.Count);
        Assert.StartsWith("sound hit", played[0].line);
        Assert.StartsWith("sound sand", played[1].line);
        // 0.0625 s is 3.125 frames of 0.02, so the two lines must be at least four frames apart.
        Assert.True(played[1].time - played[0].time > 0.0625f);
        ball.position = new Vector3(0, 400, 0);
        ball.velocity = Vector3.zero;
        played = PlayUntil(() => ball.position.y < -30);
        Assert.Equal(2, played.Count);
        Assert.StartsWith("sound large1", played[0].line);
        Assert.StartsWith("sound sand", played[1].line);
    }

    [Fact]
    public void StartNamesThePointsAndWhitensTheSpawnPoint()
    {
        Scene.Play("-5000,-5000");
        Assert.Equal(new[] { "curve0", "curve1", "curve2" }, points.Select(p => p.transform.name));
        Assert.Equal(new[] { "orange", "orange", "white" }, points.Select(Scene.Colour));
    }

    [Fact]
    public void ArrowKeysCloneTheLastPointAsTheNewSpawnPoint()
    {
        // The pixels used for points fit 400 + 4x, 204 + 4y: 200,124, 600,124 and 760,164 for
        // (-50, -20), (50, -20) and (90, -10).
        Scene.Play("760,164 mouse1");
        Scene.Play("right");
        Scene.Play("up");
        Assert.Equal(new[] { "curve0", "curve1", "curve2", "curve3", "curve4" }, points.Select(p => p.transform.name));
        // Each new point lies 25 from the one before: 90 + 25 = 115 to the right, then -10 + 25 =
        // 15 upward.
        Assert.Equal(new Vector3(115, -10, 0).ToString(), points[3].transform.position.ToString());
        Assert.Equal(new Vector3(115, 15, 0).ToString(), points[4].transform.position.ToString());
        Assert.True(points[3].state && points[4].state);
        Assert.Equal(4, Scene.windCapsule.spawnCurvePoint);
    }

    [Fact]
    public void PointerHighlightsDragsAndFlipsPoints()
    {
        Scene.Play("600,124");
        Assert.Equal(new[] { "orange", "white", "orange" }, points.Select(Scene.Colour));
        Scene.Play("400,550");
        Assert.Equal(new[] { "orange", "orange", "white" }, points.Select(Scene.Colour));
        Scene.Play("mouse0 200,124");
        Scene.Play("mouse0 240,164");
        Scene.Play("240,164");
        Scene.Play("280,204");
        Vector3 moved = points[0].transform.position;
        // The 40-pixel drag is 10 units toward (-40, -10); the point must end short of that, and
        // the move to 280,204 after release must not carry it further.
        Assert.InRange(moved.x, -42, -41);
        Assert.InRange(moved.y, -12, -11);
        Assert.Equal(0, moved.z);
        Scene.Play("600,124 mouse1");
        // The second frame with mouse1 still held is not a new press, so the point flips only
        // once.
        Scene.Play("600,124 mouse1");
        Assert.True(points[1].state);
        Scene.Play("600,124");
        Scene.Play("600,124 mouse1");
        Assert.False(points[1].state);
    }

    [Fact]
    public void TrackLaysSegmentsBetweenSamplesAndHidesTheSurplus()
    {
        Scene.Play("");
        // The span from (-50, -20) to (50, -20) is 100 long, cut into eight pieces of 12.5 whose
        // centres start at -50 + 6.25 = -43.75.
        Assert.Equal(8, segments.Length);
        for (int k = 0; k < 8; k++)
        {
            Assert.Equal(new Vector3(-43.75f + 12.5f * k, -20, 0).ToString(), segments[k].transform.position.ToString());
            Assert.Equal(12.5f, segments[k].transform.localScale.x, 3);
            Assert.Equal(2, segments[k].layer);
        }
        Scene.Play("mouse0 600,124");
        Scene.Play("mouse0 350,124");
        // Segments counts only enabled renderers, so it drops to 4 while the four hidden ones,
        // still tagged Sand, have their colliders off.
        Assert.Equal(4, segments.Length);
        Assert.Equal(4, GameObject.FindGameObjectsWithTag("Sand").Count(o => !o.GetComponent<Collider>().enabled));
    }

    [Fact]
    public void ACurvedPointBendsBothItsSpansOntoOneParabola()
    {
        Scene.Play("600,124 mouse1");
        Scene.Play("right");
        Vector3[] c = points.Select(p => p.transform.position).ToArray();
        Func<float, Vector3> curve = t => Scene.windCapsule.curvepnt(c[0], c[1], c[2], t);
        var spans = Enumerable.Range(0, 8).Select(k => (from: k / 16f, to: (k + 1) / 16f))
            .Concat(Enumerable.Range(0, 5).Select(k => (from: 0.5f + k / 10f, to: 0.5f + (k + 1) / 10f)));
        // The first span takes t in sixteenths from 0 to 0.5 and the second in tenths from 0.5 to
        // 1, giving 8 + 5 segments, each centred on its chord's midpoint.
        Assert.Equal(spans.Select(s => ((curve(s.from) + curve(s.to)) / 2).ToString()), segments.Select(o => o.transform.position.ToString()));
    }

    [Fact]
    public void CurvepntRunsThroughItsThreePoints()
    {
        Vector3 a = new Vector3(-3, 1, 2), p = new Vector3(4, 9, -1), c = new Vector3(10, 2, 5);
        Assert.Equal(a.ToString(), Scene.windCapsule.curvepnt(a, p, c, 0).ToString());
        Assert.Equal(p.ToString(), Scene.windCapsule.curvepnt(a, p, c, 0.5f).ToString());
        Assert.Equal(c.ToString(), Scene.windCapsule.curvepnt(a, p, c, 1).ToString());
    }
}
