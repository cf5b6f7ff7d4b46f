// A plain stand-in for the Unity engine (UnityEngine), not Unity itself: the camera's rays, ray
// casts against box colliders, and the collision that the frame loop reports.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Component
    {
        public int pixelWidth = 800, pixelHeight = 600;
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        // A perspective camera with 60 degrees of vertical field of view, looking along its forward.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            // The vertical field of view is fixed at 60 degrees here, whereas Unity takes it from
            // the camera's fieldOfView setting.
            float scale = (float)Math.Tan(30 * Mathf.Deg2Rad) / (pixelHeight / 2f);
            var local = new Vector3((pos.x - pixelWidth / 2f) * scale, (pos.y - pixelHeight / 2f) * scale, 1);
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform => collider.transform;
    }

    public struct ContactPoint { }

    public class Collision
    {
        public GameObject gameObject;
        public Vector3 relativeVelocity;
        /// <summary>
        /// Each collision carries a single ContactPoint with no fields, unlike Unity's, which holds
        /// the contact point and normal.
        /// </summary>
        public ContactPoint[] contacts = new ContactPoint[1];
    }

    public static class Physics
    {
        // The nearest enabled collider that the ray meets whose layer is in layerMask.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit { distance = maxDistance };
            foreach (GameObject o in GameObject.all)
            {
                Collider c = o.GetComponent<Collider>();
                if (c == null || !c.enabled || (layerMask & (1 << o.layer)) == 0) continue;
                Quaternion back = c.transform.rotation.inverse;
                Vector3 start = back * (ray.origin - c.transform.position), dir = back * ray.direction, half = c.half;
                // Because near starts at 0, a ray that starts inside a box hits it at distance 0,
                // while Unity does not detect colliders that contain the ray's origin.
                float near = 0, far = hitInfo.distance;
                for (int k = 0; k < 3; k++)
                {
                    float h = Math.Abs(half[k]);
                    if (Math.Abs(dir[k]) < 1e-7f)
                    {
                        if (Math.Abs(start[k]) > h) far = -1;
                        continue;
                    }
                    float t1 = (-h - start[k]) / dir[k], t2 = (h - start[k]) / dir[k];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far)
                {
                    hitInfo = new RaycastHit { point = ray.origin + ray.direction * near, distance = near, collider = c };
                }
            }
            return hitInfo.collider != null;
        }

        // Two boxes overlap when no axis separates them: the six face normals and their nine cross products.
        internal static bool Overlap(Collider a, Collider b)
        {
            Vector3[] axesA = a.axes, axesB = b.axes;
            Vector3 ha = a.half, hb = b.half, between = b.transform.position - a.transform.position;
            for (int n = 0; n < 15; n++)
            {
                Vector3 axis = n < 3 ? axesA[n] : n < 6 ? axesB[n - 3] : Vector3.Cross(axesA[(n - 6) / 3], axesB[(n - 6) % 3]);
                if (axis.magnitude < 1e-4f) continue;
                float reach = 0;
                for (int k = 0; k < 3; k++)
                {
                    reach += Math.Abs(Vector3.Dot(axesA[k], axis) * ha[k]) + Math.Abs(Vector3.Dot(axesB[k], axis) * hb[k]);
                }
                if (Math.Abs(Vector3.Dot(between, axis)) > reach) return false;
            }
            return true;
        }
    }
}
