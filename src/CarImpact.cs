/*
 * Tracks collision damage on a car, shows it in stages (loose bonnet, broken glass, smoke, tyre
 * fire) and finally turns the car into a wreck that blasts nearby NPCs and the player.
 * OnCollisionEnter takes health off for hard hits and calls TakeDamage, which switches the damage
 * objects on; at zero health the tyre fire starts, and Update counts 15 seconds before swapping
 * meshes, stripping the driving components and resetting blastTimer so ExplodeNow runs for the
 * ExplotionPerFrame window. RPGExplode is an immediate wreck path for outside callers. Once
 * Explode is set, the collision and trigger handlers do nothing.
 */
using UnityEngine;

public class CarImpact : MonoBehaviour
{
    public GameObject player;
    public CarComponents car;
    public float currentSpeed, MinimumHitMag = 5f ,MaxBonetClamp = 55f;
    public Rigidbody[] bodyParts;
    public LayerMask layers;
    [Space()] //Body parts
    public GameObject Bonet;
    public GameObject DamagedBonet;
    /// <summary>
    /// bonetX is the bonnet's target lift angle set by TakeDamage; smoothBonetX eases toward it and
    /// is what gets applied.
    /// </summary>
    float bonetX, smoothBonetX;
    //frontGlass
    public GameObject FrontGlass;
    [Space()]//Smoke
    public GameObject SmokeParticles;
    public GameObject GlassBreakeParticles;

    [Space()]//Sounds
    public GameObject Audio3D;
    public AudioClip[] Crash;
    public AudioClip[] BigCrash;

    [Space()]//Explotion
    public bool Explode;
    public float ExplodeRadius;
    public float ExplotionForce;
    public float ExplotionPerFrame = 0.2f;
    private float blastTimer;
    public GameObject TyreFire;
    public GameObject NormalMesh;
    public GameObject ExplodeMesh;
    /// <summary>
    /// Guards the one-time part of ExplodeNow so damage, kills and component removal happen on the
    /// first blast frame only.
    /// </summary>
    bool ExOnce = false;
    [HideInInspector]
    public float timer;
    //NPC BROKEN GAME JOINT
    [Space()]
    public LayerMask NPCLayer,NPCParts;
    // Start is called before the first frame update
    void Start()
    {
        SmokeParticles.SetActive(false);
        player = GameObject.FindGameObjectWithTag("Player");
        // Starting above ExplotionPerFrame keeps the blast window in Update shut until blastTimer
        // is reset to 0 at detonation.
        blastTimer=ExplotionPerFrame+1;
    }

    // Update is called once per frame
    void Update()
    {
        // blastTimer counts seconds since detonation. ExplodeNow runs every frame while it is at
        // most ExplotionPerFrame, so 0.2 s is about 12 frames at 60 fps.
        blastTimer+= Time.deltaTime;
        if(car.car && car.car.enabled)
        {
            currentSpeed = car.car.CurrentSpeed/1.5f;
            // Clamp with the value itself as maximum only enforces a floor of 0, so reversing
            // gives 0 instead of a negative speed; a CurrentSpeed of 30 gives 20.
            currentSpeed = Mathf.Clamp(currentSpeed, 0, currentSpeed);
        }
        else
        {
            currentSpeed = 0;
        }
        
        if(blastTimer<= ExplotionPerFrame)
        {
            ExplodeNow();
        }

        // The lift decays toward 0 at a rate scaled by speed, so a raised bonnet stays up while
        // the car is stopped; at speed 30 the factor is 0.5 * deltaTime.
        bonetX= Mathf.Lerp(bonetX, 0, (0.05f * currentSpeed / 3) * Time.deltaTime);
        smoothBonetX = Mathf.Lerp(smoothBonetX,bonetX,5 * Time.deltaTime);
        if (DamagedBonet != null && DamagedBonet.activeSelf == true)
        {
            // Rotating the parent pivots the bonnet about its hinge on local X.
            DamagedBonet.transform.parent.localEulerAngles = new Vector3(smoothBonetX, 0, 0);
        }

        // TakeDamage lights TyreFire when health reaches 0, which starts this 15-second fuse.
        if(TyreFire.activeSelf==true)//destroy car
        {
            timer +=Time.deltaTime;
            if(timer >15)
            {
                // Turning TyreFire off ends the fuse branch, so the wreck sequence runs once.
                TyreFire.SetActive(false);
                this.gameObject.tag = "Untagged";
                this.gameObject.layer = LayerMask.NameToLayer("Default");//remove car from list
                player.GetComponent<PlayerController>().camControl.Shake = true;
                Explode = true;//show explode mesh
                NormalMesh.SetActive(false);
                ExplodeMesh.SetActive(true);
                GetComponent<CarComponents>().DisableCarComponents();
                if (GetComponent<AudioSource>() != null)
                {
                    GetComponent<AudioSource>().enabled = false;
                }//disable these components accordingly
                GetComponent<CarComponents>().enabled = false;
                // Opens the blast window, so ExplodeNow runs from the next frame.
                blastTimer = 0;
            }
        }
    }
    //remove stuff
    public void RPGExplode()
    {
        TyreFire.SetActive(false);
        this.gameObject.tag = "Untagged";
        this.gameObject.layer = LayerMask.NameToLayer("Default");
        player.GetComponent<PlayerController>().camControl.Shake = true;

        Explode = true;
        NormalMesh.SetActive(false);
        ExplodeMesh.SetActive(true);
        GetComponent<CarComponents>().DisableCarComponents();
        if (GetComponent<AudioSource>() != null)
        {
            GetComponent<AudioSource>().enabled = false;
        }
        GetComponent<CarComponents>().enabled = false;
        Destroy(gameObject.GetComponent<CarComponents>());
        Destroy(gameObject.GetComponent<UnityStandardAssets.Vehicles.Car.CarUserControl>());
        Destroy(gameObject.GetComponent<UnityStandardAssets.Vehicles.Car.CarAudio>());
        Destroy(gameObject.GetComponent<UnityStandardAssets.Vehicles.Car.CarController>());
        GetComponent<Rigidbody>().WakeUp();
        Destroy(gameObject.GetComponent<CarImpact>(), ExplotionPerFrame);
    }
    //destroy npcs and damge player n npc
    public void ExplodeNow()
    {
        // Only colliders on NPCLayer inside ExplodeRadius are gathered; they are used for both the
        // one-time kill and the per-frame push.
        Collider[] colliders = Physics.OverlapSphere(transform.position,ExplodeRadius,NPCLayer);
        float distance = Vector3.Distance(player.transform.position, transform.position);
        player.GetComponent<PlayerController>().camControl.Shake = true;

        if (ExOnce ==false)
        {
            ExOnce = true;

            Destroy(gameObject.GetComponent<CarComponents>());
            Destroy(gameObject.GetComponent<UnityStandardAssets.Vehicles.Car.CarUserControl>());
            Destroy(gameObject.GetComponent<UnityStandardAssets.Vehicles.Car.CarAudio>());
            Destroy(gameObject.GetComponent<UnityStandardAssets.Vehicles.Car.CarController>());
            GetComponent<Rigidbody>().WakeUp();
            // Removing this component after ExplotionPerFrame seconds lines up with the end of the
            // blast window in Update.
            Destroy(gameObject.GetComponent<CarImpact>(), ExplotionPerFrame);

            foreach (Collider col in colliders)
            {
                if (col.GetComponent<NonPlayerControl>() != null)
                {
                    col.GetComponent<NonPlayerControl>().Death();
                }
            }
            // Player damage bands: under 3.5 units costs 75 health; beyond that, up to
            // ExplodeRadius / 1.25 (8 for a radius of 10), costs 20 minus the distance clamped to
            // 1–5.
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
                // In this band distance is over 3.5, so the clamp yields 3.5–5 and the loss is
                // 15–16.5; at 4 units it is 16, at 5 or more it is 15.
                player.GetComponent<PlayerController>().Health -= 20 - Mathf.Clamp(distance, 1, 5);
                player.GetComponent<PlayerController>().loseControl = true;
                if (player.GetComponent<PlayerController>().Health <= 0)
                {
                    player.GetComponent<PlayerController>().died = true;
                }
            }
        }

        // Runs on every frame of the window, so the pushes add up over roughly ExplotionPerFrame
        // seconds rather than acting once.
        foreach (Collider col in colliders)
        {
            if (col.GetComponent<NonPlayerControl>() != null)
            {
                col.GetComponent<NonPlayerControl>().hips.GetComponent<Rigidbody>().AddExplosionForce(ExplotionForce * 50, transform.position, ExplodeRadius);
                col.GetComponent<NonPlayerControl>().hips.GetComponent<Rigidbody>().AddForce(Vector3.up * (ExplotionForce / 3), ForceMode.Impulse);
            }
        }

        // The push reaches the player within ExplodeRadius / 1.15, a wider circle than the damage
        // band.
        if (distance < ExplodeRadius / 1.15f)
        {
            foreach(Rigidbody rb in player.GetComponent<PlayerController>().bodyParts)
            {
                rb.AddExplosionForce(ExplotionForce*1.25f, transform.position, ExplodeRadius);
                rb.AddForce(Vector3.up * (ExplotionForce / 75), ForceMode.Impulse);
            }
        }

    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, ExplodeRadius);
    }

    /// <summary>
    /// Called only from OnCollisionEnter, so the damage visuals and smoke only update on a hit.
    /// </summary>
    void TakeDamage()
    {
        // Runs before the bonnet lift below, so the hit that drops health under 45 also lifts the
        // fresh damaged bonnet.
        if(car.carHealth<45 && Bonet.activeSelf==true)
        {
            Bonet.SetActive(false);
            DamagedBonet.SetActive(true);
        }

        if(DamagedBonet != null && DamagedBonet.activeSelf == true)
        {
            // With the default MaxBonetClamp of 55 the lift lands between 27.5 and 55 degrees.
            bonetX = Random.Range(MaxBonetClamp / 2, MaxBonetClamp);
        }

        // Under 35 health the bonnet tears off: collider on, unparented, given its own Rigidbody
        // and pushed along its up axis by speed / 3. Nulling the field makes every later bonnet
        // check skip it.
        if(car.carHealth<35 && DamagedBonet != null && bonetX > MaxBonetClamp/2)
        {
            DamagedBonet.GetComponent<BoxCollider>().enabled = true;
            DamagedBonet.transform.SetParent(null);
            DamagedBonet.AddComponent<Rigidbody>().AddForce(DamagedBonet.transform.up * currentSpeed/3,ForceMode.Acceleration);
            DamagedBonet = null;
        }

        // FrontGlass is off once broken, so the glass particles switch on a single time.
        if (car.carHealth < 40 && FrontGlass.activeSelf==true)
        {
            FrontGlass.SetActive(false);
            GlassBreakeParticles.SetActive(true);
        }

        if (car.carHealth < 40)
        {
            SmokeParticles.SetActive(true);
        }
        else
        {
            SmokeParticles.SetActive(false);
        }

        if (car.carHealth <= 0)
        {
            // Clamping to 0 keeps health from going negative; TyreFire then starts the fuse in
            // Update.
            car.carHealth = 0;
            TyreFire.SetActive(true);
        }
    }

    private void OnCollisionEnter(Collision hit)
    {
        if (Explode == false)
        {

            if (hit.relativeVelocity.magnitude > MinimumHitMag &&!hit.collider.CompareTag("PlayerParts")&& !hit.collider.CompareTag("NpcParts") && !hit.collider.CompareTag("Player")&& !hit.collider.CompareTag("NPC"))
            {
                // Health loss is the impact speed / 1.5, so a hit at 12 costs 8. Tagged character
                // colliders are excluded so running into people does not damage the car.
                car.carHealth-=(hit.relativeVelocity.magnitude/1.5f);
                TakeDamage();
            }

            if (hit.relativeVelocity.magnitude > 1.5f)
            {
                // Light hits between 1.5 and 6 play a small crash, but not against characters.
                if (hit.relativeVelocity.magnitude < 6 && !hit.collider.CompareTag("PlayerParts") && !hit.collider.CompareTag("NpcParts") && !hit.collider.CompareTag("Player")&&!hit.collider.CompareTag("NPC"))
                {
                    GameObject cras = Instantiate(Audio3D);//crash sound instatiation
                    cras.transform.position = transform.position;
                    cras.GetComponent<AudioSource>().clip = Crash[Random.Range(0, Crash.Length)];
                    cras.GetComponent<AudioSource>().volume = 0.5f;
                    cras.GetComponent<AudioSource>().Play();
                    Destroy(cras, 2);
                }
                
            }
            // Hits of 6 or more play a big crash whatever was hit; the temporary sound object is
            // removed after 3 seconds.
            if (hit.relativeVelocity.magnitude >= 6)
            {
                GameObject cras = Instantiate(Audio3D);//crash sound instatiation
                cras.transform.position = transform.position;
                cras.GetComponent<AudioSource>().clip = BigCrash[Random.Range(0, BigCrash.Length)];
                cras.GetComponent<AudioSource>().volume = 0.5f;
                cras.GetComponent<AudioSource>().Play();
                Destroy(cras, 3);
            }
        
        }
    }

   

    private void OnTriggerEnter(Collider col)
    {
        if (Explode == false)
        {
            // Entering the trigger faster than 2.5 ragdolls an NPC or makes the player lose
            // control.
            if(col.CompareTag("NPC") && currentSpeed>2.5f)
            {
                col.gameObject.GetComponent<NonPlayerControl>().RagdollLose =true;
            }
            if (col.CompareTag("Player") && currentSpeed > 2.5f)
            {
                col.gameObject.GetComponent<PlayerController>().loseControl = true;
            }

        }
    }

    private void OnTriggerStay(Collider col)
    {
        if (Explode == false)
        {
            if (col.CompareTag("NPC") && currentSpeed > 2.5f)
            {
                // While an NPC stays in the trigger at speed, its ragdoll guide spring is set to
                // 100.
                col.gameObject.GetComponent<NonPlayerControl>()._animEuphoria.GetComponent<RagdollGuide>().spring = 100;
            }
            if (col.CompareTag("NPC"))
            {
                bodyParts = col.gameObject.GetComponent<NonPlayerControl>().hips.GetComponentsInChildren<Rigidbody>();
                if (bodyParts.Length > 0)
                {
                    foreach (Rigidbody rb in bodyParts)
                    {
                    }
                }
            }
            if (col.CompareTag("Player"))
            {
                bodyParts = col.gameObject.GetComponent<PlayerController>().hips.GetComponentsInChildren<Rigidbody>();
                if (bodyParts.Length > 0)
                {
                    foreach (Rigidbody rb in bodyParts)
                    {
                        // Each physics step inside the trigger nudges the player's body parts with
                        // a small explosion force of 10 over radius 1.
                        rb.AddExplosionForce(10, transform.position,1);
                    }
                }
            }

        }
    }

    
}
