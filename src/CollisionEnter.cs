/*
 * Keeps the latest collision reported to this body and raises a flag; the clip lists and audio
 * sources are filled by the scene that builds the body.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CollisionEnter : MonoBehaviour
{
    public List<AudioSource> hitAudio = new List<AudioSource>();
    public List<AudioClip> hitClips = new List<AudioClip>();
    public List<AudioClip> largeClips = new List<AudioClip>();
    public List<AudioClip> sandClips = new List<AudioClip>();

    // Main.FixedUpdate plays the sound, then clears collisionEnter and sets lastCollisionEnterTime.
    [HideInInspector]
    public bool collisionEnter = false;
    [HideInInspector]
    public float lastCollisionEnterTime = 0;
    [HideInInspector]
    public Collision collision;

    private void OnCollisionEnter(Collision collision)
    {
        // A second collision before the flag is handled overwrites the first, so only the latest
        // is kept.
        this.collision = collision;
        collisionEnter = true;
    }
}
