/*
 * Runs a Unity physics scene. Each fixed step pulls every listed rigidbody toward a point far
 * below the origin, trims its speed, and can shift its centre of mass and turn it toward the
 * followed body. It also plays hit sounds that a CollisionEnter component reports. Update eases
 * the camera after the body at followRigidBody, and on a mouse press over a rigidbody it starts
 * DragObject. Update and DragObject share dragEventFired, so a held button does not start a new
 * drag every frame. Start must fill collisionEnterScript before FixedUpdate reads it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Main : MonoBehaviour
{
    public int testInt = 0;

    [System.Serializable]
    public class PhysRigidbody
    {
        public Rigidbody rigidBody;
        public bool adjustCOM = false;
        public bool faceFollow = false;
        public bool collisionDetect = false;
        [HideInInspector]
        public CollisionEnter collisionEnterScript;
        public float gravityMul = 1;
        [HideInInspector]
        public float currentTurnDirection = 1;
    }

    Camera mainCamera;
    public int followRigidBody = 0;

    public float smoothTime = 0.3f;
    private Vector3 velocity = Vector3.zero;

    private bool dragEventFired = false;

    public List<PhysRigidbody> rigidBodies = new List<PhysRigidbody>();

    public LayerMask layerMask = -1;

    private void Start()
    {      
        if (!mainCamera)
        {
            mainCamera = Camera.main;
        }

        // Set the Audio References
        for (int i = 0; i < rigidBodies.Count; i++)
        {
            if (rigidBodies[i].collisionDetect)
            {
                var body = rigidBodies[i].rigidBody;
                // The search covers the body's own object and its parents.
                rigidBodies[i].collisionEnterScript = body.GetComponentInParent<CollisionEnter>();
            }
        }
    }

    private void Update()
    {
        if (Input.GetKey("escape"))
        {
            Application.Quit();
        }

        // Smooth Camera
        mainCamera.transform.position = Vector3.SmoothDamp(mainCamera.transform.position, rigidBodies[followRigidBody].rigidBody.position + new Vector3(0, 24, -132), ref velocity, smoothTime);

        if (Input.GetMouseButton(0) || Input.GetMouseButton(1))
        {
            // A fresh press re-arms dragging, even if an earlier drag left the flag set.
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
            {
                dragEventFired = false;
            }

            if (dragEventFired)
            {
                return;
            }
            
            RaycastHit hit;
           
            // The ray reaches up to 1000 units within layerMask. A miss, or a hit whose transform
            // has no Rigidbody, leaves the flag false, so the next frame tries again.
            if (!Physics.Raycast(mainCamera.ScreenPointToRay(Input.mousePosition), out hit, 1000f, layerMask) || !hit.collider.transform.GetComponent<Rigidbody>())
            {
                return;
            }

            dragEventFired = true;
            StartCoroutine(DragObject(hit.collider.transform.GetComponent<Rigidbody>(), reverseAxis: false));
        }
        else
        {
            dragEventFired = false;
        }
    }

    private void FixedUpdate()
    {
        Vector3 ballPosition = rigidBodies[followRigidBody].rigidBody.position;
        for (int i = 0; i < rigidBodies.Count; i++)
        {
            Rigidbody rigidBody = rigidBodies[i].rigidBody;


            if (rigidBodies[i].collisionDetect)
            {
                CollisionEnter collisionEnterScript = rigidBodies[i].collisionEnterScript;
                // Sound plays at most once per 0.0625 s per body. The flag and timestamp reset
                // whether or not a sound played.
                if (collisionEnterScript.collisionEnter &&
                    (Time.time - collisionEnterScript.lastCollisionEnterTime) > 0.0625f)
                {
                    Collision collision = collisionEnterScript.collision;
                    if (collision.gameObject.tag != "Soundless")
                    {
                        // Volume ranges from 0 to 2. Example: relative speed 100 with 2 contacts
                        // gives 100*0.01*2 = 2, then 2^1.5 ≈ 2.83, capped to 1, then doubled to 2.
                        float volume = Mathf.Min(1, Mathf.Pow(collision.relativeVelocity.magnitude * 0.01f * collision.contacts.Length, 1.5f)) * 2;

                        collisionEnterScript.hitAudio[0].volume = Mathf.Lerp(collisionEnterScript.hitAudio[0].volume, volume, Time.deltaTime * 10);
                        // The threshold of 1.875 means the inner value must pass 0.9375. When it
                        // does, the large clip plays in addition to the normal or sand clip.
                        if (volume > 1.5f * 1.25f)
                        {
                            collisionEnterScript.hitAudio[0].PlayOneShot(collisionEnterScript.largeClips[Random.Range(0, collisionEnterScript.largeClips.Count)]);
                        }
                        if (collision.gameObject.tag == "Sand")
                        {
                            collisionEnterScript.hitAudio[0].PlayOneShot(collisionEnterScript.sandClips[Random.Range(0, collisionEnterScript.sandClips.Count)]);
                        }
                        else
                        {
                            collisionEnterScript.hitAudio[0].PlayOneShot(collisionEnterScript.hitClips[Random.Range(0, collisionEnterScript.hitClips.Count)]);
                        }
                        // Pitch is picked between 0.8125 and 1.1875.
                        collisionEnterScript.hitAudio[0].pitch = Random.value * 0.5f * 0.75f + 0.8125f;
                    }
                    collisionEnterScript.collisionEnter = false;
                    collisionEnterScript.lastCollisionEnterTime = Time.time;
                }
            }
            // The force points toward (0, -700000, 0) with size 33.32*gravityMul. That point is so
            // far down that the pull is nearly vertical.
            rigidBody.AddForce((rigidBody.position - new Vector3(0, -700000, 0)).normalized * -33.32f * rigidBodies[i].gravityMul);

            if (rigidBody.velocity.magnitude > 78)
            {
                // Speed is trimmed rather than clamped. At 156, the factor is (0.5+50)/51 ≈ 0.990,
                // so about 1% is removed per step.
                rigidBody.velocity *= ((78f/ rigidBody.velocity.magnitude) + 50) / 51 ;
            }

            if (rigidBodies[i].adjustCOM)
            {
                // The centre of mass moves from -6.4 at rest to -0.6 at speed 8 or more. At speed
                // 4 it sits at -3.5.
                float speedRatio = Mathf.Clamp01(rigidBody.velocity.magnitude / 8);
                float com = Mathf.Lerp(-6.4f, -0.6f, speedRatio);
                rigidBody.centerOfMass = new Vector3(0, com, 0f);

                if (rigidBodies[i].faceFollow == true)
                {
                    Vector3 target = ballPosition - rigidBody.position;
                    target = target.normalized;

                    // The dot product is mapped from [-1,1] to [0,1], then raised to 0.2, which
                    // lifts small values (0.5 becomes about 0.87). The turn sign is re-picked only
                    // above 0.8, that is above a mapped value of about 0.33.
                    var angleBetween = Mathf.Pow((Vector3.Dot(target, -rigidBody.transform.right) + 1) * 0.5f, 0.2f);
                    if (angleBetween > 0.8f)
                    {
                        rigidBodies[i].currentTurnDirection = Mathf.Sign(Vector3.Dot(target, Vector3.right * -1));
                    }
                    float turnDirection = rigidBodies[i].currentTurnDirection;

                    Vector3 speed = new Vector3(0f, 200 * turnDirection, 0f) * angleBetween; 
                    // Each step yaws 800*angleBetween*deltaTime degrees.
                    Quaternion deltaRotation = Quaternion.Euler(speed * Time.deltaTime * 4);
                    rigidBody.MoveRotation(rigidBody.rotation * deltaRotation);
                }
            }

        }
    }

    /// <summary>
    /// Adds velocity from mouse motion once per fixed step for 0.1 s.
    /// </summary>
    private IEnumerator DragObject(Rigidbody rigidbody, bool reverseAxis)
    {
        Vector2 lastMousePosition = Input.mousePosition;

        var startTime = Time.time;

        while (Time.time - startTime < 0.1f)
        {
            // The first pass runs in the same frame as the press, so its delta is zero. A zero
            // delta normalizes to zero and adds nothing.
            lastMousePosition = ((Vector2)Input.mousePosition - lastMousePosition).normalized;

            Vector2 reverse = Vector2.one;
            if (reverseAxis)
            {
                reverse *= -1;
            }

            // With both buttons held, vertical mouse motion pushes along z at half strength.
            // Otherwise it pushes along y. The change goes straight to velocity, whatever the
            // mass.
            if (Input.GetMouseButton(0) && Input.GetMouseButton(1))
            {
                rigidbody.velocity += Vector3.right * reverse.x * lastMousePosition.x * 12.8f + Vector3.forward * reverse.y * lastMousePosition.y * 6.4f;
            }
            else
            {
                rigidbody.velocity += Vector3.right * reverse.x * lastMousePosition.x * 12.8f + Vector3.up * reverse.y * lastMousePosition.y * 12.8f;
            }

            lastMousePosition = Input.mousePosition;

            yield return new WaitForFixedUpdate();
        }

        // If a button is still held, the flag stays set until release or a new press.
        if (!Input.GetMouseButton(0) && !Input.GetMouseButton(1))
        {
            dragEventFired = false;
        }
    }
}
