/*
 * Turns hard hits on a character's body parts into pain sounds, health loss and, when enabled,
 * blood decals, particles and impact sounds. It acts only while the owning PlayerController has
 * lost control and the hit object belongs to another hierarchy. The health and voice handling come
 * first and run whenever those conditions hold. The blood pass then repeats for every contact
 * point of a hit faster than minimumMagnitudeHit. Any spawned object gets a random prefab or clip
 * from its array, so each array must hold at least one entry.
 */
using UnityEngine;

public class PlayerImpactCheck : MonoBehaviour
{
    private PlayerController player;
    public bool BloodSplatter;
    GameObject bloodFx;

    public GameObject[] bloodPlanes;
    public GameObject bloodParticle;
    public AudioClip[] bodySounds;
    public GameObject AudioPrefab;

    public float minimumMagnitudeHit = 7f;

    // Use this for initialization
    void Start()
    {
        // Every collision path below reads player, so the hierarchy root must carry a
        // PlayerController.
        player = transform.root.GetComponent<PlayerController>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnCollisionEnter(Collision collision)
    {
        // Filters out self-collisions between parts of the same character, and skips all impacts
        // while player.loseControl is false.
        if (transform.root != collision.transform.root && player.loseControl)
        {
            if (player.loseControl)
            {
                // The pain voice needs a hit faster than 3 units per second against an object
                // whose root is Untagged and a living player. It is also skipped while a clip is
                // still playing, so rapid repeated hits do not restart it.
                if (collision.relativeVelocity.magnitude > 3 && collision.transform.root.CompareTag("Untagged") && !player.died && !player.ragdollActive.voice.isPlaying)
                {
                    player.ragdollActive.voice.clip = player.ragdollActive.pain[Random.Range(0, player.ragdollActive.pain.Length)];

                    // A time scale below 1 counts as slow motion, and the voice drops to a pitch
                    // of 0.1 to 0.2 to match.
                    if (Time.timeScale < 1)
                    {
                        player.ragdollActive.voice.pitch = Random.Range(0.1f, 0.2f);
                    }
                    else
                    {
                        player.ragdollActive.voice.pitch = 1;
                    }

                    player.ragdollActive.voice.Play();
                }


                if (collision.relativeVelocity.magnitude > 3 && collision.transform != player.transform && player.loseControl)
                {
                    // The speed is rounded before scaling: a relative speed of 7.4 gives damage 7,
                    // and damage / 1.5f removes about 4.67 health.
                    int damage = Mathf.RoundToInt(collision.relativeVelocity.magnitude);

                    if (!player.Invincibility)
                    {
                        player.Health -= damage / 1.5f;
                    }
                }
            }

            if (BloodSplatter)
            {
                if (collision.relativeVelocity.magnitude > minimumMagnitudeHit)
                {
                    // Hits on objects named with Door, or rooted under RemotePlayer, NPC or Bike,
                    // leave no blood, and this return also skips the rest of the method.
                    if (collision.transform.name.Contains("Door") || collision.transform.root.CompareTag("RemotePlayer") || collision.transform.root.CompareTag("NPC") || collision.transform.root.CompareTag("Bike"))
                    {
                        return;
                    }

                    if (collision.transform.CompareTag("LoseControl"))
                    {
                        if (player.controlable)
                        {
                            player.loseControl = true;
                        }
                    }

                    for (int i = 0; i < collision.contacts.Length; i++)
                    {
                        // Decals are not left on LoseControl-tagged objects or vehicles, but the
                        // particle and sound below still play for them.
                        if (!collision.transform.CompareTag("LoseControl") && !collision.transform.root.CompareTag("Vehicle"))
                        {
                            bloodFx = bloodPlanes[UnityEngine.Random.Range(0, bloodPlanes.Length)];
                            GameObject blood = Instantiate(bloodFx, collision.contacts[i].point, Quaternion.identity);
                            // The decal faces along the negated contact normal. Moving it back
                            // 0.05 units against that facing therefore offsets it along the
                            // normal.
                            blood.transform.localRotation = Quaternion.LookRotation(-collision.contacts[i].normal);
                            blood.transform.position = blood.transform.position - blood.transform.forward * 0.05f;
                            // Parenting to the hit transform makes the decal move with that
                            // object.
                            blood.transform.parent = collision.transform;
                            // A random spin around the local Y axis keeps repeated decals from
                            // looking the same.
                            blood.transform.localEulerAngles = new Vector3(blood.transform.localEulerAngles.x, Random.Range(0f, 360f), blood.transform.localEulerAngles.z);
                        }

                        // The particle burst faces along the contact normal and is removed after 1
                        // second.
                        GameObject bloodSplatter = Instantiate(bloodParticle, collision.contacts[i].point, Quaternion.LookRotation(collision.contacts[i].normal));
                        Destroy(bloodSplatter, 1);

                        GameObject Audios = Instantiate(AudioPrefab);
                        // The impact sound plays from the player's hips, not from the contact
                        // point, so a multi-contact hit stacks several sounds at one place.
                        Audios.transform.position = player.hips.transform.position;

                        AudioSource sound = Audios.GetComponent<AudioSource>();
                        sound.clip = bodySounds[Random.Range(0, bodySounds.Length)];

                        // Slow motion drops the pitch to 0.1 to 0.2. At normal speed the pitch
                        // varies between 0.8 and 1 for variety.
                        if (Time.timeScale < 1)
                        {
                            sound.pitch = Random.Range(0.1f, 0.2f);
                        }
                        else
                        {
                            sound.pitch = Random.Range(0.8f, 1f);
                        }

                        sound.Play();
                        Audios.GetComponent<AudioSource>().Play();
                        // The sound object is destroyed after 2 seconds, so body clips longer than
                        // that are cut off.
                        Destroy(Audios, 2f);
                    }
                }
            }
        }
    }
}
