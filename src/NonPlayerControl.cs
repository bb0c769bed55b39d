/*
 * Runs a humanoid NPC each frame. A NavMeshAgent walks it to random raycast points while idle, or
 * toward targetToFight in combat. The Animator gets smoothed locomotion values and is crossfaded
 * between running, combat, punch and get-up states, and health at or below zero spawns Money and
 * can turn the body into a ragdoll. Update handles death, facing and idle scheduling, calls
 * NavAgent while the agent is enabled, and finishes with RagdollControl. Attacks chain through
 * timed Invoke calls: AttackPlayer starts a punch and schedules Attack2, which arms attack2 so
 * NavAgent can schedule the matching HeadHit method that damages the player.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class NonPlayerControl : MonoBehaviour
{
    /// <summary>
    /// While set, Update pins the agent's destination to the NPC's own position every frame and no
    /// RandomPlace schedule is started; death clears it.
    /// </summary>
    public bool StandFreeze;
    /// <summary>
    /// While set and control is not lost, Update turns the NPC toward targetToFight.hips, so
    /// targetToFight must be assigned whenever this is true.
    /// </summary>
    public bool HitByPlayer;
    public Transform chest;
    public Transform target;
    float targetDir;
    public int health = 100;
    public bool RandomPlaces = true;
    /// <summary>
    /// While set, RagdollControl keeps the body limp and counts ragtimer; RagdollControl clears it
    /// once the hips settle and health is above zero.
    /// </summary>
    public bool RagdollLose;
    /// <summary>
    /// RagdollControl overwrites this every frame from the ragdoll, collider and get-up state, so a
    /// value set anywhere else lasts only until then.
    /// </summary>
    public bool loseControl;
    /// <summary>
    /// One-shot latch so the ragdoll setup in RagdollControl runs on the first frame of a
    /// RagdollLose episode; it is re-armed on every frame RagdollLose is false.
    /// </summary>
    bool loseControlOnce;
    public bool died;
    public GameObject Money;
    float waitForDeath = 3;
    bool dieRoutine;
    public bool idleAround;
    /// <summary>
    /// Updated by NavAgent from remaining versus stopping distance; it gates facing, starting a
    /// punch, and whether a HeadHit call lands.
    /// </summary>
    public bool reachedToDestin;
    public bool checkPlayersAround;
    public float lookAtWeight;
    /// <summary>
    /// RandomPlace does nothing while this is above zero.
    /// </summary>
    public float lookAtTimer;

    [Header("**Talking**")] public bool isTalking;
    float talkWeight;
    /// <summary>
    /// Reset to zero by Update whenever the agent has no path.
    /// </summary>
    public int madnessLvl;
    int maxMadness;
    public AudioClip[] vocalNegative;
    public int talkFreq;
    public int talkOFreq;

    [HideInInspector] public bool hitSomething;

    bool sidewaysMove;
    /// <summary>
    /// Smoothed forward component of the agent's local velocity, sent to the Animator as moveY
    /// after capping at 1.
    /// </summary>
    float inputSpeed;
    /// <summary>
    /// Smoothed sideways component of local velocity, sent as moveX.
    /// </summary>
    float sideSpeed;

    [Header("Combat")] public LayerMask combatMask;

    public PlayerController targetToFight;

    public bool combatMode;
    /// <summary>
    /// While true, NavAgent starts no new punch and Update does not crossfade into Combat.
    /// </summary>
    public bool attackingTarget;
    public bool throwsPunch;
    bool getUpCoolDown = true;
    float dieWeight;
    public bool deathAnim;

    public GameObject meleeSounds;

    public AudioClip[] punchPainSound;

    bool spineSpin;
    Rigidbody spine;
    bool spinLeft;

    float deathFaceWeight;
    public SkinnedMeshRenderer skinMesh;
    public BoxCollider boxCollider;

    public RagdollHelper ragdoll;

    public Animator _anim;

    public NavMeshAgent navAgent;
    bool waitForAnim = true;
    /// <summary>
    /// Keeps the one-time death work (Money spawn, delayed destroy) to a single run while health
    /// stays at or below zero.
    /// </summary>
    bool dieonce;

    [Header("NPC Audio")] public AudioSource footstep;
    public AudioClip[] footstepClip;

    public AudioSource vocal;
    public AudioClip[] vocalPain;
    public AudioClip[] angrySpeech;
    float[] voiceSamples = new float[64];

    [Header("Euphoria")] public bool useEuphoria;
    public Animator _animEuphoria;
    Rigidbody[] bodies;

    [Header("***Cap***")] public GameObject cap;
    public bool dropOnce;

    [Header("***Shirt***")] public Renderer shirt;
    public Material[] shirtMats;

    [Header("***Face Blend Shapes***")] public int blinkShapeKey;
    public float blinkCoolDown;
    public SkinnedMeshRenderer shapeKeyFace;
    /// <summary>
    /// Armed means a new punch may start; NavAgent clears it when a punch begins, and Attack1 or
    /// the out-of-range branch re-arms it.
    /// </summary>
    bool attack1 = true;


    [HideInInspector] public Rigidbody[] bodyParts;
    public Transform hips;
    /// <summary>
    /// In combat, holds the position from the last frame in which neither side was punching or
    /// being hit; outside combat it follows the NPC every frame.
    /// </summary>
    Vector3 LastPos;

    /// <summary>
    /// Set by Attack2 once a punch is under way; NavAgent consumes it to schedule the HeadHit call
    /// that applies damage.
    /// </summary>
    bool attack2;
    /// <summary>
    /// Cycles 0, 1, 2 and back to 0 to pick the next punch in AttackPlayer.
    /// </summary>
    int attackCount;
    public Transform PlayerTrans;
    /// <summary>
    /// Seconds spent in the current RagdollLose episode; reset to zero while RagdollLose is false.
    /// </summary>
    float ragtimer;
    /// <summary>
    /// Latch so the guide spring jumps to 10000 only once each time layer 1 of _animEuphoria leaves
    /// its Null state.
    /// </summary>
    bool springOnce;

    // Start is called before the first frame update
    void Start()
    {
        // Random.Range with ints excludes the maximum, so each digit is 0 to 8 (for example
        // "NPC3071"); nothing prevents two NPCs getting the same name.
        gameObject.name = "NPC" + Random.Range(0, 9) + Random.Range(0, 9) + Random.Range(0, 9) + Random.Range(0, 9);

        // GetComponentsInChildren also includes a Rigidbody on hips itself, so the hips body is
        // retagged too.
        bodyParts = hips.GetComponentsInChildren<Rigidbody>();

        // FindGameObjectWithTag returns null when no object is tagged Player, and reading
        // .transform then throws.
        PlayerTrans = GameObject.FindGameObjectWithTag("Player").transform;
        foreach (Rigidbody b2 in bodyParts)
        {
            b2.gameObject.tag = "NpcParts";
            b2.gameObject.layer = LayerMask.NameToLayer("NpcParts");
        }
    }

    void Update()
    {
        // Drives the Speech parameter from whether the vocal source is currently playing.
        _anim.SetBool("Speech", vocal.isPlaying);
        // && binds tighter than ||, so useEuphoria alone enables the guide; otherwise the body
        // must be ragdolled and _animEuphoria assigned.
        if (useEuphoria || GetComponent<RagdollHelper>().ragdolled && _animEuphoria)
        {
            _animEuphoria.GetComponent<RagdollGuide>().enabled = true;
        }
        else
        {
            _animEuphoria.GetComponent<RagdollGuide>().enabled = false;
        }

        // While ThalliHit is current or next, turns toward the player on the horizontal plane; the
        // 2.1 scale does not matter because LookRotation uses only direction. At 60 fps the lerp
        // factor is about 0.17 per frame.
        if (_anim.GetNextAnimatorStateInfo(0).IsName("ThalliHit") || _anim.GetCurrentAnimatorStateInfo(0).IsName("ThalliHit"))
        {
            if (!loseControl)
            {
                Vector3 pPos = (PlayerTrans.position - transform.position).normalized * 2.1f;
                pPos.y = 0;
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(pPos), 10 * Time.deltaTime);
            }
        }

        if (combatMode && navAgent.isActiveAndEnabled)
        {
            // Far from the target, speed eases up to 2.5 at 4 per second; near it, down to 1.55.
            // Going from 1.55 to 2.5 takes about 0.24 s.
            if (navAgent.remainingDistance > 2)
            {
                navAgent.stoppingDistance = 1f;

                navAgent.speed = Mathf.MoveTowards(navAgent.speed, 2.5f, 4 * Time.deltaTime);

                // Skips the crossfade when already Running or mid-transition, so the clip is not
                // restarted every frame.
                if (!_anim.GetCurrentAnimatorStateInfo(0).IsName("Running") && !_anim.IsInTransition(0))
                {
                    _anim.CrossFade("Running", 0.2f);
                }
            }
            else
            {
                navAgent.stoppingDistance = 0.95f;
                navAgent.speed = Mathf.MoveTowards(navAgent.speed, 1.55f, 2.75f * Time.deltaTime);

                if (!_anim.GetCurrentAnimatorStateInfo(0).IsName("Combat"))
                {
                    // Combat idle starts only when no Hit or Fight state is current or next, so
                    // punches and hit reactions are not cut off.
                    if (!_anim.GetCurrentAnimatorStateInfo(0).IsTag("Hit") &&
                        !_anim.GetCurrentAnimatorStateInfo(0).IsTag("Fight") &&
                        !_anim.GetNextAnimatorStateInfo(0).IsTag("Hit") &&
                        !_anim.GetNextAnimatorStateInfo(0).IsTag("Fight"))
                    {
                        if (!_anim.IsInTransition(0) && !attackingTarget && !deathAnim)
                        {
                            _anim.CrossFade("Combat", 0.2f);
                        }
                    }
                }
            }
        }

        // Runs on every frame while dead; disabling the agent stops further NavAgent calls, and
        // the flags are cleared again each frame.
        if (health <= 0)
        {
            died = true;
            navAgent.enabled = false;
            gameObject.layer = LayerMask.NameToLayer("Default");
            gameObject.tag = "Untagged";
            HitByPlayer = false;
            RandomPlaces = false;
            StandFreeze = false;

            if (dieonce == false)
            {
                if (useEuphoria)
                {
                    Death();
                    loseControl = true;
                    _anim.enabled = false;
                }

                dieonce = true;
                // Money appears 0.5 units behind the NPC with zero world rotation, and the NPC
                // object is destroyed 100 seconds later.
                GameObject m = Instantiate(Money, transform.position + (-transform.forward) * 0.5f, Quaternion.identity);
                m.transform.eulerAngles = Vector3.zero;
                Destroy(gameObject, 100);
                GetComponent<BoxCollider>().enabled = false;
            }
        }
        else
        {
            // Re-arms the one-time death work if health goes back above zero.
            dieonce = false;
        }
        if (HitByPlayer)
        {
            if (!loseControl)
            {
                Vector3 pPos = (targetToFight.hips.position - transform.position).normalized * 2.1f;
                pPos.y = 0;
                // Uses a slower turn rate (4 per second) than the ThalliHit turn above (10 per
                // second).
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(pPos), 4 * Time.deltaTime);
            }
        }

        if (navAgent && navAgent.enabled)
        {
            NavAgent();
        }

        // Any frame without a path drops combat, resets madness and marks the NPC idle.
        if (!navAgent.hasPath)
        {
            madnessLvl = 0;
            combatMode = false;
            idleAround = true;
        }

        if (idleAround && !IsInvoking("RandomPlace") && !StandFreeze && RandomPlaces)
        {
            // The IsInvoking check keeps a single repeating schedule; int Random.Range gives a
            // first call after 1 to 4 s, then every 5 s. It is not cancelled here, so RandomPlace
            // does its own checks.
            InvokeRepeating("RandomPlace", Random.Range(1, 5), 5);
        }
        if (StandFreeze || loseControl)
        {
            if (navAgent.enabled)
            {
                // Setting the destination to the current position holds the NPC in place while
                // frozen or out of control.
                navAgent.SetDestination(transform.position);
            }
        }

        if (targetToFight != null && combatMode)
        {
            if (!targetToFight.GetComponent<Animator>().GetCurrentAnimatorStateInfo(targetToFight.ActionLayer).IsTag("Fight") &&
                !targetToFight.GetComponent<Animator>().GetNextAnimatorStateInfo(targetToFight.ActionLayer).IsTag("Fight"))
            {
                if (!_anim.GetCurrentAnimatorStateInfo(0).IsName("PunchHead") &&
                    !_anim.GetCurrentAnimatorStateInfo(0).IsName("PunchHeadRight") && !_anim.GetCurrentAnimatorStateInfo(0).IsName("UpperCut") &&
                    !_anim.GetCurrentAnimatorStateInfo(0).IsTag("Hit") && !_anim.GetNextAnimatorStateInfo(0).IsTag("Hit"))
                {
                    LastPos = transform.position;
                }
            }
        }
        else
        {
            LastPos = transform.position;
        }
        // Runs last, so the loseControl it recomputes is the value the next frame's checks read.
        RagdollControl();

    }

    /// <summary>
    /// Handles a RagdollLose episode (going limp, then getting up once settled), recomputes
    /// loseControl, and tunes the RagdollGuide spring from the layer 1 state of _animEuphoria and
    /// hips speed.
    /// </summary>
    void RagdollControl()
    {
        if (RagdollLose)
        {
            ragtimer += Time.deltaTime;

            if (loseControlOnce)
            {
                ragdoll.ragdollToMecanimBlendTime = 0.5f;
                loseControl = true;
                loseControlOnce = false;
                GetComponent<RagdollHelper>().ragdolled = true;
                _anim.enabled = false;
                // Cancels pending attack invokes so Attack1 or Attack2 cannot fire while the body
                // is limp.
                CancelInvoke("Attack1");
                CancelInvoke("Attack2");
                GetComponent<BoxCollider>().enabled = false;
            }
            // Gets up only once the hips move slower than 0.1, more than 2 s have passed and
            // health is positive, so a dead NPC stays ragdolled.
            if (hips.GetComponent<Rigidbody>().velocity.magnitude < 0.1f && ragtimer > 2 && health > 0)
            {
                if (RagdollLose)
                {
                    RagdollLose = false;
                    loseControl = false;
                }
                GetComponent<RagdollHelper>().ragdolled = false;
                _anim.enabled = true;
                // Chooses between the GetUpBack and GetUpBelly clips by the sign of the hips
                // bone's forward y component.
                if (_anim.GetBoneTransform(HumanBodyBones.Hips).forward.y < 0)
                {
                    _anim.CrossFadeInFixedTime("GetUpBack", 0.02f);
                }
                else
                {
                    _anim.CrossFadeInFixedTime("GetUpBelly", 0.02f);
                }
                GetComponent<BoxCollider>().enabled = true;
            }
        }
        else
        {
            loseControlOnce = true;
            ragtimer = 0;
        }

        // Overrides values set by TemproveryRagdoll and EnableBody. A disabled collider alone
        // keeps control lost, which is how a temporary ragdoll holds until EnableBody re-enables
        // it.
        if (RagdollLose || !GetComponent<BoxCollider>().enabled || ragdoll.ragdolled || _anim.GetCurrentAnimatorStateInfo(0).IsName("GetUpBack") || _anim.GetCurrentAnimatorStateInfo(0).IsName("GetUpBelly"))
        {
            loseControl = true;
        }
        else
        {
            loseControl = false;
        }
        // Outside Null, the spring snaps to 10000 once and then eases toward 500. At 60 fps the
        // first step is about 10000 - 9500 × 0.042 ≈ 9604.
        if (!_animEuphoria.GetCurrentAnimatorStateInfo(1).IsName("Null"))
        {
            if (springOnce)
            {
                springOnce = false;
                _animEuphoria.GetComponent<RagdollGuide>().spring = 10000;
            }
            if (_animEuphoria.GetComponent<RagdollGuide>().spring > 500)
            {
                _animEuphoria.GetComponent<RagdollGuide>().spring = Mathf.Lerp(
                    _animEuphoria.GetComponent<RagdollGuide>().spring, 500, 2.5f * Time.deltaTime);
            }
        }
        else
        {
            // In Null, a fast-moving body (hips above 2) pulls the spring toward 2000, otherwise
            // toward 500, and springOnce is re-armed.
            if (hips.GetComponent<Rigidbody>().velocity.magnitude > 2)
            {
                _animEuphoria.GetComponent<RagdollGuide>().spring = Mathf.Lerp(_animEuphoria.GetComponent<RagdollGuide>().spring, 2000, 7 * Time.deltaTime);
            }
            else
            {
                _animEuphoria.GetComponent<RagdollGuide>().spring = Mathf.Lerp(_animEuphoria.GetComponent<RagdollGuide>().spring, 500, 5 * Time.deltaTime);
            }
            springOnce = true;
        }
    }

    void OnCollisionEnter(Collision col)
    {
    }

    void GetUpCoolDown()
    {
        getUpCoolDown = true;
    }

    public void Death()
    {
        // Zeroing health makes Update's death block run from the next frame on.
        health = 0;
        GetComponent<RagdollHelper>().ragdolled = true;
        _anim.enabled = false;
        // Re-collects the bodies and makes each non-kinematic so physics takes over the limbs.
        bodyParts = hips.GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody b in bodyParts)
        {
            b.isKinematic = false;
        }
    }

    /// <summary>
    /// Ragdolls the NPC for the given number of seconds and then restores it through EnableBody;
    /// the blend back to animation is 0.75 s here versus 0.5 s for RagdollLose.
    /// </summary>
    public void TemproveryRagdoll(float time)
    {
        loseControl = true;
        ragdoll.ragdollToMecanimBlendTime = 0.75f;
        loseControlOnce = false;
        GetComponent<RagdollHelper>().ragdolled = true;
        _anim.enabled = false;
        CancelInvoke("Attack1");
        CancelInvoke("Attack2");
        GetComponent<BoxCollider>().enabled = false;
        Invoke("EnableBody", time);

    }
    void EnableBody()
    {
        loseControl = false;
        GetComponent<RagdollHelper>().ragdolled = false;
        _anim.enabled = true;
        GetComponent<BoxCollider>().enabled = true;
        // Clears any other pending EnableBody. After calls with 2 s and then 5 s a second apart,
        // the first timer restores the body and cancels the later one.
        CancelInvoke("EnableBody");
    }

    void OnColliderEnter(Collision col)
    {
    }

    void NavAgent()
    {
        // Normalizing leaves only direction, so blend values do not scale with agent speed; a
        // near-zero velocity normalizes to zero.
        var localVelo = navAgent.transform.InverseTransformDirection(navAgent.velocity).normalized;

        #region Movement
        // Until the stopping distance is reached the capped speeds drive the blend tree; after
        // that both values damp toward zero, and more slowly.
        if (navAgent.remainingDistance >= navAgent.stoppingDistance)
        {
            _anim.SetFloat("moveX", Mathf.Min(1, sideSpeed), 0.02f, Time.deltaTime);
            _anim.SetFloat("moveY", Mathf.Min(1, inputSpeed), 0.02f, Time.deltaTime);
        }
        else
        {
            _anim.SetFloat("moveX", 0, 0.05f, Time.deltaTime);
            _anim.SetFloat("moveY", 0, 0.05f, Time.deltaTime);
        }
        #endregion
        #region Blending

        if (sidewaysMove)
        {
            inputSpeed = Mathf.MoveTowards(inputSpeed, localVelo.z, (5) * Time.deltaTime);
        }
        else if (combatMode)
        {
            inputSpeed = Mathf.MoveTowards(inputSpeed, localVelo.z, (1) * Time.deltaTime);
        }
        else
        {
            // Outside combat and sideways moves, |sideSpeed| is added so strafing also drives
            // moveY. Pure sideways motion (1,0,0) brings both values toward 1.
            inputSpeed = Mathf.MoveTowards(inputSpeed, (localVelo.z + Mathf.Abs(sideSpeed)), (5) * Time.deltaTime);
        }

        sideSpeed = Mathf.MoveTowards(sideSpeed, localVelo.x, (3) * Time.deltaTime);
        #endregion

        if (targetToFight)
        {
            // A dead target ends combat and is dropped.
            if (targetToFight.died)
            {
                HitByPlayer = false;
                combatMode = false;
                targetToFight = null;
            }
        }


        #region ReachedDestin
        if (navAgent.isActiveAndEnabled)
        {
            if (navAgent.remainingDistance <= navAgent.stoppingDistance)
            {
                reachedToDestin = true;
            }
            else
            {
                reachedToDestin = false;
            }
        }

        if (targetToFight != null && navAgent.isActiveAndEnabled && !deathAnim && !loseControl)
        {
            if (reachedToDestin)
            {
                Vector3 pPos = targetToFight.transform.position - transform.position;
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(pPos), (3) * Time.deltaTime);
            }
            #endregion

            #region Attacking Target
            if (!attackingTarget && reachedToDestin && targetToFight.controlable)
            {
                if (attack1)
                {
                    // A punch starts only from a Walk-tagged state and only while neither the NPC
                    // nor the player is punching or being hit.
                    if (_anim.GetCurrentAnimatorStateInfo(0).IsTag("Walk") && !_anim.GetCurrentAnimatorStateInfo(0).IsTag("Hit") && !_anim.GetNextAnimatorStateInfo(0).IsTag("Hit") &&
                    !_anim.GetCurrentAnimatorStateInfo(0).IsTag("Fight") && !_anim.GetNextAnimatorStateInfo(0).IsTag("Fight") &&
                    !targetToFight.GetComponent<Animator>().GetCurrentAnimatorStateInfo(targetToFight.ActionLayer).IsTag("Fight") &&
                    !targetToFight.GetComponent<Animator>().GetNextAnimatorStateInfo(targetToFight.ActionLayer).IsTag("Fight") &&
                    !targetToFight.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsTag("Hit") && !targetToFight.GetComponent<Animator>().GetNextAnimatorStateInfo(0).IsTag("Hit"))
                    {
                        attack1 = false;
                        AttackPlayer();
                    }
                }

                if (attack2)
                {
                    // Once the punch state is current or next, schedules the damage call for that
                    // punch after 0.24, 0.22 or 0.255 s.
                    if (_anim.GetCurrentAnimatorStateInfo(0).IsTag("Fight") || _anim.GetNextAnimatorStateInfo(0).IsTag("Fight"))
                    {
                        attack2 = false;

                        if (_anim.GetCurrentAnimatorStateInfo(0).IsName("PunchHeadRight"))
                        {
                            Invoke("HeadHitR", 0.24f);
                        }
                        else if (_anim.GetCurrentAnimatorStateInfo(0).IsName("PunchHead"))
                        {
                            Invoke("HeadHit", 0.22f);
                        }
                        else if (_anim.GetCurrentAnimatorStateInfo(0).IsName("UpperCut"))
                        {
                            Invoke("HeadHitL", 0.255f);
                        }
                    }
                }
            }
            else
            {
                // Out of range, already attacking or with an uncontrollable target, attack1 is
                // re-armed at once, without waiting for Attack1's delay.
                attack1 = true;
                attack2 = false;
            }
            #endregion

            #region ChasePlayer

            // Pauses the agent while either side is punching, the NPC is hit, or it is in a
            // Stand-tagged state.
            if (!targetToFight.GetComponent<Animator>().GetCurrentAnimatorStateInfo(targetToFight.ActionLayer).IsTag("Fight") &&
                !targetToFight.GetComponent<Animator>().GetNextAnimatorStateInfo(targetToFight.ActionLayer).IsTag("Fight") &&
                !_anim.GetCurrentAnimatorStateInfo(0).IsName("PunchHead") &&
                        !_anim.GetCurrentAnimatorStateInfo(0).IsName("UpperCut") &&
                        !_anim.GetCurrentAnimatorStateInfo(0).IsName("PunchHeadRight") &&
                        !_anim.GetCurrentAnimatorStateInfo(0).IsTag("Hit") &&
                        !_anim.GetNextAnimatorStateInfo(0).IsTag("Hit") && !_anim.GetCurrentAnimatorStateInfo(0).IsTag("Stand"))
            {
                navAgent.Resume();
            }
            else
            {
                navAgent.Stop();
            }

            // The destination follows the target's position on every frame.
            navAgent.SetDestination(targetToFight.transform.position);
            #endregion
        }
    }

    //Attack1    
    public void AttackPlayer()
    {
        if (targetToFight)
        {
            if (!loseControl)
            {
                Invoke("Attack2", 0.2f);
                // attackCount 0 plays PunchHeadRight, 1 plays PunchHead, and 2 plays UpperCut and
                // resets to 0.
                if (attackCount == 0)
                {
                    attackCount = 1;
                    _anim.CrossFade("PunchHeadRight", 0.025f);

                }
                else if (attackCount == 1)
                {
                    _anim.CrossFade("PunchHead", 0.025f);
                    attackCount = 2;

                }
                else
                {
                    _anim.CrossFade("UpperCut", 0.025f);
                    attackCount = 0;
                }
            }
        }

    }

    //Attack2
    void Attack2()
    {
        // Schedules Attack1 3 to 7.25 s later (float range), which sets the pause before the next
        // punch; attack2 is armed only if the player is not mid-fight.
        Invoke("Attack1", Random.Range(3, 7.25f));
        if (targetToFight && !targetToFight.GetComponent<Animator>().GetCurrentAnimatorStateInfo(targetToFight.ActionLayer).IsTag("Fight") &&
                !targetToFight.GetComponent<Animator>().GetNextAnimatorStateInfo(targetToFight.ActionLayer).IsTag("Fight"))
        {
            attack2 = true;
            CancelInvoke("Attack2");
        }
    }

    void Attack1()
    {
        attack1 = true;
        CancelInvoke("Attack1");
    }

    void HeadHit()
    {
        // Clears attack2 first, so the hit is consumed even when the target is out of reach.
        attack2 = false;
        if (reachedToDestin && targetToFight)
        {
            if (!targetToFight.GetComponent<Animator>().GetCurrentAnimatorStateInfo(targetToFight.ActionLayer).IsTag("Fight") &&
                !targetToFight.GetComponent<Animator>().GetNextAnimatorStateInfo(targetToFight.ActionLayer).IsTag("Fight"))
            {
                targetToFight.GetComponent<Animator>().CrossFade("HeadHit", 0.02f);
                targetToFight.GetComponent<Animator>().CrossFade("HeadHit1", 0.02f);
            }

            // Deals 7 to 15 damage. HitClips and pain must not be empty, since Random.Range(0, 0)
            // returns 0 and indexing an empty array throws.
            targetToFight.Health -= Random.Range(7f, 15f);
            if (targetToFight.Health <= 0)
            {
                targetToFight.ragdollActive._anim.CrossFade("UppercutHit", 0.01f);
            }
            targetToFight.camControl.Shake = true;
            AudioSource.PlayClipAtPoint(targetToFight.HitClips[UnityEngine.Random.Range(0, targetToFight.HitClips.Length)], targetToFight.MainCamera.position, 0.25f);
            AudioSource.PlayClipAtPoint(targetToFight.ragdollActive.pain[UnityEngine.Random.Range(0, targetToFight.ragdollActive.pain.Length)], targetToFight.MainCamera.position, 0.5f);
            CancelInvoke("HeadHit");
        }
    }

    void HeadHitR()
    {
        // Matches HeadHit but plays HeadHitR states and KnockedOut when the player's health
        // reaches zero.
        attack2 = false;
        if (reachedToDestin && targetToFight)
        {
            if (!targetToFight.GetComponent<Animator>().GetCurrentAnimatorStateInfo(targetToFight.ActionLayer).IsTag("Fight") &&
                !targetToFight.GetComponent<Animator>().GetNextAnimatorStateInfo(targetToFight.ActionLayer).IsTag("Fight"))
            {
                targetToFight.GetComponent<Animator>().CrossFade("HeadHitR", 0.02f);
                targetToFight.GetComponent<Animator>().CrossFade("HeadHitR1", 0.02f);
            }

            targetToFight.Health -= Random.Range(7f, 15f);
            if (targetToFight.Health <= 0)
            {
                targetToFight.ragdollActive._anim.CrossFade("KnockedOut", 0.01f);
            }
            targetToFight.camControl.Shake = true;
            AudioSource.PlayClipAtPoint(targetToFight.HitClips[UnityEngine.Random.Range(0, targetToFight.HitClips.Length)], targetToFight.MainCamera.position, 0.25f);
            AudioSource.PlayClipAtPoint(targetToFight.ragdollActive.pain[UnityEngine.Random.Range(0, targetToFight.ragdollActive.pain.Length)], targetToFight.MainCamera.position, 0.5f);
            CancelInvoke("HeadHitR");
        }
    }

    void HeadHitL()
    {
        // Matches HeadHit but deals 10 to 15 damage and plays DeathLeft at zero health.
        attack2 = false;
        if (reachedToDestin && targetToFight)
        {
            if (!targetToFight.GetComponent<Animator>().GetCurrentAnimatorStateInfo(targetToFight.ActionLayer).IsTag("Fight") &&
                !targetToFight.GetComponent<Animator>().GetNextAnimatorStateInfo(targetToFight.ActionLayer).IsTag("Fight"))
            {
                targetToFight.GetComponent<Animator>().CrossFade("HeadHitL", 0.02f);
                targetToFight.GetComponent<Animator>().CrossFade("HeadHitL1", 0.02f);
            }

            targetToFight.Health -= Random.Range(10f, 15f);
            if (targetToFight.Health <= 0)
            {
                targetToFight.ragdollActive._anim.CrossFade("DeathLeft", 0.01f);
            }
            targetToFight.camControl.Shake = true;
            AudioSource.PlayClipAtPoint(targetToFight.HitClips[UnityEngine.Random.Range(0, targetToFight.HitClips.Length)], targetToFight.MainCamera.position, 0.25f);
            AudioSource.PlayClipAtPoint(targetToFight.ragdollActive.pain[UnityEngine.Random.Range(0, targetToFight.ragdollActive.pain.Length)], targetToFight.MainCamera.position, 0.5f);
            CancelInvoke("HeadHitL");
        }
    }

    void RandomPlace()
    {

        if (!navAgent.enabled || lookAtTimer > 0)
        {
            return;
        }
        Transform h = _anim.GetBoneTransform(HumanBodyBones.Head).transform;

        // The offsets are ints: x and z in -30..29 and y in -5..-4, so the ray points mostly
        // sideways and downward and the head's facing adds little. An offset of (12,-4,-20) sends
        // it down and to the side.
        Vector3 fwe = h.forward + new Vector3(Random.Range(-30, 30), Random.Range(-5, -3), Random.Range(-30, 30));
        Debug.DrawRay(h.position, fwe, Color.blue, 1f);
        RaycastHit hit;

        // If nothing is hit within 25 units, the current destination is kept.
        if (Physics.Raycast(h.position, fwe, out hit, 25f) && navAgent.enabled)
        {
            navAgent.SetDestination(hit.point);

        }
    }
}
