// A plain stand-in for the Unity engine (UnityEngine), not Unity itself: input, time and the frame
// loop that Unity runs, which a host drives one frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Input
    {
        internal static HashSet<string> held = new HashSet<string>(), last = new HashSet<string>();
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetKey(string name) => held.Contains(name);
        public static bool GetKeyDown(string name) => held.Contains(name) && !last.Contains(name);
        public static bool GetMouseButton(int button) => GetKey("mouse" + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown("mouse" + button);
        public static bool GetMouseButtonUp(int button) => !held.Contains("mouse" + button) && last.Contains("mouse" + button);
    }

    public static class Time
    {
        internal static int frames;
        /// <summary>
        /// Fixed at 0.02 here and the same in FixedUpdate and Update, unlike Unity, where deltaTime
        /// follows the real frame time.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float time => (float)(frames * 0.02);
    }

    public static class Application
    {
        internal static bool quit;
        public static void Quit() => quit = true;
    }

    public static class Debug
    {
        /// <summary>
        /// Draws nothing in this stub; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    // Not part of Unity's API: what Unity does each frame, for a host to call.
    public static class Engine
    {
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        static List<IEnumerator> afterPhysics = new List<IEnumerator>(), afterUpdate = new List<IEnumerator>();

        // Runs one frame with these keys and buttons held and the pointer at mousePosition (pixels).
        // Returns false once Application.Quit has been called.
        public static bool Frame(IEnumerable<string> held, Vector3 mousePosition)
        {
            Input.last = Input.held;
            Input.held = new HashSet<string>(held);
            Input.mousePosition = mousePosition;
            Time.frames++;
            foreach (MonoBehaviour b in Behaviours().Where(started.Add).ToList()) Call(b, "Start");
            Call("FixedUpdate");
            Step();
            Continue(ref afterPhysics);
            Call("Update");
            Continue(ref afterUpdate);
            Call("LateUpdate");
            return !Application.quit;
        }

        // Clears the scene, the input, the time and the routines.
        public static void Reset()
        {
            GameObject.all.Clear();
            started.Clear();
            afterPhysics.Clear();
            afterUpdate.Clear();
            Input.held.Clear();
            Input.last.Clear();
            Time.frames = 0;
            Application.quit = false;
        }

        internal static void Resume(IEnumerator routine)
        {
            if (routine.MoveNext()) (routine.Current is WaitForFixedUpdate ? afterPhysics : afterUpdate).Add(routine);
        }

        static void Continue(ref List<IEnumerator> waiting)
        {
            List<IEnumerator> now = waiting;
            waiting = new List<IEnumerator>();
            now.ForEach(Resume);
        }

        static List<MonoBehaviour> Behaviours() => GameObject.all.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        static void Call(string method) => Behaviours().ForEach(b => Call(b, method));

        static void Call(MonoBehaviour b, string method, params object[] args) =>
            b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, args);

        // Moves each rigidbody, then reports each collider it starts to overlap.
        static void Step()
        {
            List<Collider> colliders = GameObject.all.Select(o => o.GetComponent<Collider>()).Where(c => c != null && c.enabled).ToList();
            foreach (Rigidbody body in GameObject.all.Select(o => o.GetComponent<Rigidbody>()).Where(r => r != null).ToList())
            {
                // No gravity and no collision response here: only forces added by scripts move a
                // body, and bodies pass through each other, unlike Unity's Rigidbody, which uses
                // gravity by default.
                body.velocity += body.force / body.mass * Time.deltaTime;
                body.position += body.velocity * Time.deltaTime;
                body.force = Vector3.zero;
                Collider own = body.GetComponent<Collider>();
                if (own == null || !own.enabled) continue;
                var touching = colliders.Where(c => c != own && Physics.Overlap(own, c)).ToHashSet();
                foreach (Collider c in touching.Except(body.touching))
                {
                    Rigidbody other = c.GetComponent<Rigidbody>();
                    var collision = new Collision { gameObject = c.gameObject, relativeVelocity = body.velocity - (other != null ? other.velocity : Vector3.zero) };
                    // A collider without a rigidbody never gets OnCollisionEnter here; Unity also
                    // sends it to that object's scripts.
                    body.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(b => Call(b, "OnCollisionEnter", collision));
                }
                body.touching = touching;
            }
        }
    }
}
