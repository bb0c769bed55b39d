/*
 * Moves a whiz-sound emitter forward every frame. The first time any collider whose root is tagged
 * Player or RemotePlayer comes within 10 units, it plays one random clip with random pitch and
 * volume. The object destroys itself 5 s after Start.
 */
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
using CnControls;

public class BulletWizzTransform : MonoBehaviour
{
    public float bulletSpeed = 100f;
    public AudioSource audioSound;
    public AudioClip[] wizzSounds;
    bool playOnce;

    void Start()
    {
        audioSound.clip = wizzSounds[Random.Range(0, wizzSounds.Length)];
        audioSound.pitch = Random.Range(0.85f, 0.95f);
        audioSound.volume = Random.Range(0.2f, 0.5f);
        Destroy(this.gameObject, 5);
    }

    void Update()
    {

        if (audioSound.isPlaying)
        {
            // Once the sound starts, the emitter slows to 20 so it stays audible near the
            // listener.
            bulletSpeed = 20;
        }

        transform.Translate(Vector3.forward * bulletSpeed * Time.deltaTime);


        Collider[] hitColliders = Physics.OverlapSphere(transform.position, 10f);

        foreach (Collider hitCollider in hitColliders)
        {
            if (hitCollider.transform.root.tag == "Player" || hitCollider.transform.root.tag == "RemotePlayer")
            {
                // playOnce keeps the clip from replaying after it ends, even if a player is still
                // in range.
                if (!audioSound.isPlaying && !playOnce)
                {
                    audioSound.Play();
                    playOnce = true;
                }
            }
        }
    }
}
