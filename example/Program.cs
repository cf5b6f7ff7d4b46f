// Does Unity's part for one scene: builds it in code, then runs one frame a line of standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

Scene.Build();
for (string line; (line = Console.ReadLine()) != null;)
{
    // State is printed even for the line that quits, so the result of the last frame still shows
    // before the loop ends.
    bool running = Scene.Play(line);
    Console.Write(Scene.State());
    if (!running) break;
}

public static class Scene
{
    public static Main main;
    public static WindCapsule windCapsule;
    /// <summary>
    /// Kept between lines, so a line without an x,y pair leaves the pointer where an earlier line
    /// put it.
    /// </summary>
    static Vector3 pointer;

    // The scene as an inspector would set it.
    public static void Build()
    {
        pointer = Vector3.zero;
        // In Unity, Camera.main finds the camera by the MainCamera tag, and State reads the
        // camera's position through it.
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.transform.position = new Vector3(0, 24, -132);
        camera.AddComponent<Camera>();

        Rigidbody ball = Cube("Ball", 10, new Vector3(0, 0, 0), new Vector3(4, 4, 4)).AddComponent<Rigidbody>();
        CollisionEnter sounds = ball.gameObject.AddComponent<CollisionEnter>();
        sounds.hitAudio.Add(ball.gameObject.AddComponent<AudioSource>());
        sounds.hitClips.AddRange(Clips("hit1", "hit2"));
        sounds.largeClips.AddRange(Clips("large1"));
        sounds.sandClips.AddRange(Clips("sand1", "sand2", "sand3"));
        Rigidbody box = Cube("Box", 11, new Vector3(30, 0, 0), new Vector3(4, 4, 4)).AddComponent<Rigidbody>();

        main = new GameObject("Main").AddComponent<Main>();
        main.rigidBodies.Add(new Main.PhysRigidbody { rigidBody = ball, collisionDetect = true });
        main.rigidBodies.Add(new Main.PhysRigidbody { rigidBody = box, adjustCOM = true, faceFollow = true });
        // Bits 10 and 11 (3072) select the ball's and box's layers and leave out the ground on 0,
        // the points on 8 and the backdrop on 9; the capsule's mask below takes 8 and 9 (768).
        main.layerMask = 1 << 10 | 1 << 11;

        Cube("Ground", 0, new Vector3(0, -60, 0), new Vector3(400, 2, 400)).tag = "Soundless";
        Cube("Backdrop", 9, new Vector3(0, 0, 3.5f), new Vector3(400, 400, 1));

        windCapsule = new GameObject("WindCapsule").AddComponent<WindCapsule>();
        foreach (Vector3 at in new[] { new Vector3(-50, -20, 0), new Vector3(50, -20, 0), new Vector3(90, -10, 0) })
        {
            windCapsule.CurvePoints.Add(new WindCapsule.CurvePoint { transform = Cube("Point", 8, at, new Vector3(4, 4, 4)).transform });
        }
        windCapsule.srcMaterials.Add(new Material());
        windCapsule.layerMask = 1 << 8 | 1 << 9;
    }

    static GameObject Cube(string name, int layer, Vector3 position, Vector3 scale)
    {
        GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
        cube.name = name;
        cube.layer = layer;
        cube.transform.position = position;
        cube.transform.localScale = scale;
        return cube;
    }

    /// <summary>
    /// Select is lazy, but AddRange enumerates it once, so each clip object is made once per call.
    /// </summary>
    static IEnumerable<AudioClip> Clips(params string[] names) => names.Select(n => new AudioClip { name = n });

    // One line of input: what is held (key names, mouse0, mouse1), x,y for the pointer and *N to run
    // it N times. Returns false once the program has quit.
    public static bool Play(string line)
    {
        var held = new List<string>();
        int times = 1;
        // A word starting with * sets the count, a word with exactly one comma sets the pointer at
        // z 0, and anything else is a held key or button; a later *N overrides an earlier one, and
        // a bare * makes int.Parse throw.
        foreach (string word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] xy = word.Split(',');
            // For example "escape *5" holds escape for up to five frames, and "mouse0 400,205"
            // holds mouse0 with the pointer at (400, 205, 0).
            if (word.StartsWith('*')) times = int.Parse(word.Substring(1));
            else if (xy.Length == 2) pointer = new Vector3(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture), 0);
            else held.Add(word);
        }
        // A count of 0 or less runs no frame and returns true.
        for (int i = 0; i < times; i++)
        {
            // Quitting ends the run at once, so the remaining repetitions are skipped.
            if (!Engine.Frame(held, pointer)) return false;
        }
        return true;
    }

    public static string State()
    {
        string state = FormattableString.Invariant($"time {Time.time:0.00} camera {Camera.main.transform.position}\n");
        foreach (Main.PhysRigidbody b in main.rigidBodies)
        {
            state += FormattableString.Invariant($"{b.rigidBody.name} position {b.rigidBody.position} velocity {b.rigidBody.velocity} centre of mass {b.rigidBody.centerOfMass} y angle {Yaw(b.rigidBody.rotation):0.0}\n");
        }
        foreach (WindCapsule.CurvePoint p in windCapsule.CurvePoints)
        {
            state += $"{p.transform.name} {p.transform.position} {(p.state ? "curved" : "straight")} {Colour(p)}\n";
        }
        return state + $"segments {Segments().Length}\n";
    }

    public static float Yaw(Quaternion rotation)
    {
        // Turns the forward axis by the rotation and measures its heading about y from +z toward
        // +x in degrees: a facing of (1, 0, 0) gives 90, (0, 0, -1) gives 180.
        Vector3 facing = rotation * Vector3.forward;
        return Mathf.Atan2(facing.x, facing.z) / Mathf.Deg2Rad;
    }

    /// <summary>
    /// White only when the blue channel is exactly 1; a renderer's material starts as (1, 1, 1), so
    /// an untouched point reads white.
    /// </summary>
    public static string Colour(WindCapsule.CurvePoint p) => p.transform.GetComponent<Renderer>().material.color.b == 1 ? "white" : "orange";

    // The track segments that are shown.
    public static GameObject[] Segments() => GameObject.FindGameObjectsWithTag("Sand").Where(o => o.GetComponent<Renderer>().enabled).ToArray();
}
