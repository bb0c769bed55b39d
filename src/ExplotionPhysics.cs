/*
 * Applies a one-shot blast from this object's position: blastTimer starts at 0, so ExplodeNow runs
 * every frame for ExplotionPerFrame seconds and then stops. The first call ragdolls NPCs and
 * damages the player by the same distance bands as the car wreck; every call pushes NPC part and
 * default-layer rigidbodies, pushes the player's body parts and wrecks cars nearby through
 * RPGExplode. The player is looked up by tag in Start and used on every blast frame.
 */
using UnityEngine;

public class ExplotionPhysics : MonoBehaviour
{
    GameObject player;
    bool ExOnce = false;
    float blastTimer;
    public float DefaultForce;//touching the explosion

    [Space()]//Explotion
    public float ExplodeRadius = 10;
    public float ExplotionForce = 1000;
    public float ExplotionPerFrame = 0.2f;
    //NPC BROKEN GAME JOINT
    [Space()]
    public LayerMask NPCLayer, NPCParts,VehicleLayer,DefaultLayers;
    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        blastTimer = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (blastTimer <= ExplotionPerFrame)
        {
            // The timer grows before the call, so the blast runs on the first frame and keeps
            // running until the total passes ExplotionPerFrame.
            blastTimer += Time.deltaTime;
            ExplodeNow();
        }
            
        
    }
    //destroy npcs and damge player n npc
    public void ExplodeNow()
    {
        Collider[] colliders = Physics.OverlapSphere(transform.position, ExplodeRadius, NPCLayer);
        Collider[] colliders2 = Physics.OverlapSphere(transform.position, ExplodeRadius, NPCParts);
        // Cars are caught in a smaller sphere: with the default radius of 10, only within 4 units.
        Collider[] colliders3 = Physics.OverlapSphere(transform.position, ExplodeRadius/2.5f, VehicleLayer);
        Collider[] colliders4 = Physics.OverlapSphere(transform.position, ExplodeRadius, DefaultLayers);
        float distance = Vector3.Distance(player.transform.position, transform.position);

        player.GetComponent<PlayerController>().camControl.Shake = true;

        if (ExOnce == false)
        {
            ExOnce = true;

            foreach (Collider col in colliders)
            {
                if (col.GetComponent<NonPlayerControl>() != null)
                {
                    col.GetComponent<NonPlayerControl>().RagdollLose = true;
                }
            }
            // Under 3.5 units the player loses 75 health; up to ExplodeRadius / 1.25 (8 by
            // default) the loss is 20 minus the clamped distance, so 16 at 4 units.
            if (distance < 3.5f)
            {
                player.GetComponent<PlayerController>().Health -= 75;
                player.GetComponent<PlayerController>().loseControl = true;
                if (player.GetComponent<PlayerController>().Health <= 0)
                {
                    player.GetComponent<PlayerController>().died = true;
                }
            }
            else if (distance > 3.5f && distance < ExplodeRadius / 1.25f)
            {
                player.GetComponent<PlayerController>().Health -= 20 - Mathf.Clamp(distance, 1, 5);
                player.GetComponent<PlayerController>().loseControl = true;
                if (player.GetComponent<PlayerController>().Health <= 0)
                {
                    player.GetComponent<PlayerController>().died = true;
                }
            }
        }

        foreach (Collider col in colliders)
        {
            if (col.GetComponent<NonPlayerControl>() != null)
            {
            }
        }

        foreach (Collider col in colliders2)
        {
            if (col.GetComponent<Rigidbody>() != null)
            {
                // NPC parts get ten times ExplotionForce plus an upward impulse of ExplotionForce
                // / 75, on every blast frame.
                col.GetComponent<Rigidbody>().AddExplosionForce(ExplotionForce*10, transform.position, ExplodeRadius);
                col.GetComponent<Rigidbody>().AddForce(Vector3.up * (ExplotionForce / 75), ForceMode.Impulse);
            }
        }

        foreach (Collider col in colliders4)
        {
            if (col.GetComponent<Rigidbody>() != null)
            {
                // Loose objects on DefaultLayers are pushed by DefaultForce, not ExplotionForce,
                // with an upward impulse of a tenth of it.
                col.GetComponent<Rigidbody>().AddExplosionForce(DefaultForce, transform.position, ExplodeRadius);
                col.GetComponent<Rigidbody>().AddForce(Vector3.up * (DefaultForce / 10), ForceMode.Impulse);
            }
        }

        foreach (Collider col in colliders3)
        {
            if (col.GetComponent<CarImpact>() != null)
            {
                col.GetComponent<CarImpact>().RPGExplode();
            }
        }

        // The player's body parts are pushed within ExplodeRadius / 1.5, about 6.67 units by
        // default.
        if (distance < ExplodeRadius / 1.5f)
        {
            foreach (Rigidbody rb in player.GetComponent<PlayerController>().bodyParts)
            {
                rb.AddExplosionForce(ExplotionForce*1.5f, transform.position, ExplodeRadius);
                rb.AddForce(Vector3.up * (ExplotionForce / 85), ForceMode.Impulse);
            }
        }

    }
}
