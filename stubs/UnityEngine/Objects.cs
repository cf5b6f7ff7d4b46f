// A plain stand-in for the Unity engine (UnityEngine), not Unity itself: objects, components and
// the behaviours' base class, with only what the scripts in src/ and the host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        public virtual string name { get => objectName; set => objectName = value; }
        /// <summary>
        /// Only null converts to false here; Unity also gives false for a destroyed object.
        /// </summary>
        public static implicit operator bool(Object o) => o is not null;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !ReferenceEquals(a, b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        // Clones the whole GameObject with its components, tag and layer.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var copy = new GameObject(source.name + "(Clone)") { tag = source.tag, layer = source.layer };
            copy.transform.parent = source.transform.parent;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            // Child objects are not copied here, unlike Unity's Instantiate, which clones the
            // whole hierarchy.
            foreach (Component c in source.components.Skip(1))
            {
                copy.components.Add(c.CloneTo(copy));
            }
            return original is GameObject ? copy as T : copy.components.First(c => c.GetType() == original.GetType()) as T;
        }
    }

    public enum PrimitiveType { Cube }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public int layer;
        public Transform transform => (Transform)components[0];

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            all.Add(this);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag) => all.Where(o => o.tag == tag).ToArray();

        // A unit cube with a mesh, a renderer and a box collider.
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var cube = new GameObject(type.ToString());
            cube.AddComponent<MeshFilter>().mesh = new Mesh();
            cube.AddComponent<Renderer>();
            cube.AddComponent<Collider>();
            return cube;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInParent<T>() where T : Component
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.GetComponent<T>();
                if (found != null) return found;
            }
            return null;
        }
        internal virtual Component CloneTo(GameObject copy)
        {
            var c = (Component)MemberwiseClone();
            c.gameObject = copy;
            return c;
        }
    }

    public class Transform : Component
    {
        /// <summary>
        /// Position and rotation ignore parent here, so localRotation is the same value as
        /// rotation; in Unity both combine with the parent's transform.
        /// </summary>
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Transform parent;
        public Quaternion localRotation { get => rotation; set => rotation = value; }
        public Vector3 right => rotation * Vector3.right;
    }

    public class Material
    {
        public Color color = new Color(1, 1, 1);
        public void SetColor(string property, Color value)
        {
            if (property == "_Color") color = value;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material own;
        public Material material => own ??= new Material();
        public Material[] sharedMaterials = new Material[0];
        // Instances of the shared materials, which replace them on this renderer.
        public Material[] materials => sharedMaterials = Array.ConvertAll(sharedMaterials, m => new Material { color = m.color });
        internal override Component CloneTo(GameObject copy)
        {
            var c = (Renderer)base.CloneTo(copy);
            if (own != null) c.own = new Material { color = own.color };
            return c;
        }
    }

    public class Mesh
    {
        public Vector3[] vertices, normals;
        public Vector2[] uv;
        public Color[] colors;
        public int[] triangles;
        int[][] subMeshes = new int[1][];
        public int subMeshCount { get => subMeshes.Length; set => Array.Resize(ref subMeshes, value); }
        public void SetTriangles(int[] triangles, int submesh) => subMeshes[submesh] = triangles;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    // A box of the object's scale, turned with its rotation.
    public class Collider : Component
    {
        public bool enabled = true;
        internal Vector3 half => transform.localScale / 2;
        internal Vector3[] axes => new[] { transform.rotation * Vector3.right, transform.rotation * Vector3.up, transform.rotation * Vector3.forward };
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// centerOfMass starts at zero and Step never reads it; in Unity it is computed from the
        /// colliders and used by the physics.
        /// </summary>
        public Vector3 velocity, centerOfMass;
        public float mass = 1;
        internal Vector3 force;
        internal HashSet<Collider> touching = new HashSet<Collider>();
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public void AddForce(Vector3 f) => force += f;
        /// <summary>
        /// Sets the rotation at once; Unity applies MoveRotation during the next physics step.
        /// </summary>
        public void MoveRotation(Quaternion rot) => rotation = rot;
        internal override Component CloneTo(GameObject copy)
        {
            var c = (Rigidbody)base.CloneTo(copy);
            c.touching = new HashSet<Collider>();
            return c;
        }
    }

    public class MonoBehaviour : Component
    {
        // Runs the routine at once up to its first yield; the frame loop resumes it.
        public void StartCoroutine(IEnumerator routine) => Engine.Resume(routine);
    }

    public class WaitForFixedUpdate { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    public class TextAsset : Object { }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public float volume = 1, pitch = 1;
        // Plays by printing a line to standard output.
        public void PlayOneShot(AudioClip clip) => Console.WriteLine(FormattableString.Invariant($"sound {clip.name} volume {volume:0.###} pitch {pitch:0.###}"));
    }
}
