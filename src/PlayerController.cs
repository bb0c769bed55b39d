/*
 * Drives a third-person humanoid each frame. It reads CnControls axes and buttons, moves a
 * CharacterController relative to the camera, and feeds Animator parameters and layer weights. It
 * also handles melee hits on nearby NPCs, an eight-slot weapon cycle, a phone overlay, and falling
 * into and getting up from a ragdoll. Update decides controlable, runs PhoneSetup, then Movement,
 * Combat and WeaponManager only while controllable and outside a vehicle, and RagdollManager last.
 * Shared flags such as isAiming, isAngry, isRunning and isJumping gate one another. loseControl,
 * loseOnce, loseForce and standOnce sequence a ragdoll episode between RagdollManager and the
 * StandUp coroutine.
 */
using UnityEngine;
using System.Collections;
using CnControls;
using System;
using System.Collections.Generic;

/// <summary>
/// Start and RagdollManager fetch an Animator, a CharacterController and a RagdollHelper from this
/// same GameObject with GetComponent. Holder, hips, MainCamera, hudManager, Joystick, PhoneObj and
/// camControl are dereferenced directly, so all of them must be assigned.
/// </summary>
public class PlayerController : MonoBehaviour {
    public HUDManager hudManager;
    [Header("-------Player Movememt-------")]
	private Animator _anim;
    /// <summary>
    /// Once set, Update forces loseControl on every frame, and RagdollManager will not start a
    /// get-up while it is true; nothing in this class clears it.
    /// </summary>
    public bool died = false;
    public PlayerCamera camControl;
    private CharacterController _characterController;
	public Transform MainCamera;
	/// <summary>
	/// Recomputed at the top of every Update, so a value written here from elsewhere lasts only
	/// until the next frame.
	/// </summary>
	public bool controlable;
	public SimpleJoystick Joystick;
    /// <summary>
    /// Weight of PhoneLayer, moved by 4 per second, so a full fade in or out takes 0.25 s.
    /// </summary>
    private float phoneWeight;
    public LayerMask GroundLayer;
	/// <summary>
	/// Clamped magnitude of the smoothed stick axes, 0 to 1. Movement treats exactly 0 as no input:
	/// it decays moveDiraction and resets joyTimer.
	/// </summary>
	private float joy;
    public float JumpHeight = 6;
	/// <summary>
	/// Degrees per second passed to RotateTowards. It starts at 0, so the very first turning frame
	/// does not rotate.
	/// </summary>
	private float turnSpeed = 0;
    /// <summary>
    /// Seconds of running that drive the "Idle" blend parameter; it grows while running and drains
    /// otherwise.
    /// </summary>
    private float runTimer;
	/// <summary>
	/// inputX and inputY chase the raw axes at 1.2 per second and are what Movement steers with,
	/// rather than the axes themselves.
	/// </summary>
	private float inputX;
	private float inputY;
	private float _rotYvel;
	/// <summary>
	/// Seconds the stick has been held. It tells a fresh flick (under 0.1 s, used for isTurning)
	/// from a held direction (over 0.5 s, used for WalkSideways).
	/// </summary>
	private float joyTimer;
    /// <summary>
    /// Counts LeftShift presses inside a 0.3 s window; reaching 2 triggers Jump.
    /// </summary>
    public float tap = 0;
    /// <summary>
    /// Seconds spent running. It is checked on the frame running stops to decide on a RunStop
    /// crossfade, then zeroed.
    /// </summary>
    private float runtime;
    /// <summary>
    /// UpperActionLayer, HitLayer and RPGLayer all default to index 2, so unless the inspector
    /// changes them, weight writes to one land on the same Animator layer as the others.
    /// </summary>
    public int UpperActionLayer = 2;
    public int PhoneLayer = 3;
    public int ActionLayer = 1;
    public int HitLayer = 2;
    /// <summary>
    /// Seconds since the last successful jump; isJumping can clear only after it passes 0.5.
    /// </summary>
    private float jumpCoolDown;
    public GameObject PhoneObj;
    /// <summary>
    /// World-space motion vector. Its x and z are rebuilt from input each frame, while y carries
    /// vertical speed across frames under gravity and jumps.
    /// </summary>
    Vector3 moveDiraction;
    /// <summary>
    /// moveDiraction expressed in the player's local space; its x feeds _rotYvel and its yaw gives
    /// the 45-degree turn octant.
    /// </summary>
    Vector3 moveRelDiraction;
    public bool isJumping;
    public bool isRunning;
    public bool isAiming;
    public bool isUsingPhone;
    public bool isTurning;
    public bool isWalking;
    public bool isSwimming;
    public bool isAngry;
    public bool isTouchingNPC;
    public bool isUsingVehicle;
    /// <summary>
    /// When true, the gravity step in Movement is skipped.
    /// </summary>
    bool VehicleHit = false;
    /// <summary>
    /// Latch so the RunStart crossfade fires once per entry into a Run-tagged base state.
    /// </summary>
    bool runOnce = false;
    /// <summary>
    /// Cooldown clock for the "Thalli" gesture; at least 3 s must pass between attempts.
    /// </summary>
    float tallitime = 0;
    [Header("-------Player Combat-------")]
    public float HitMagnitude;
    public NonPlayerControl targetToFight;
    public float ActionTime = 5;//ऐक्शन ताइम
    /// <summary>
    /// Lerps toward 1 at rate 7 while actionTimer is positive and toward 0 at rate 5 otherwise. It
    /// is written straight into ActionLayer's weight.
    /// </summary>
    public float actionWeight; //ऐक्शन को वेट बढाने को लागि
    private float actionTimer; // एक्शन टाइमर
    /// <summary>
    /// Radius of the OverlapSphere around the hips in GetNearByNPCs. It is also the range for
    /// turning toward the target while angry.
    /// </summary>
    public float NPCFindRadius = 4;//छेउमा भएको एनपीसी खोज्ने
    public string[] CombatAnims;//चलाउने पञ्च
    /// <summary>
    /// Distance to the target with height ignored. With no target it is set to NPCFindRadius + 5,
    /// so every range test against it fails.
    /// </summary>
    public float TargetDistance;//पञ्च हान्न निशाना र प्लेयर को बिच को दुरी मा पञ्च हिट गर्छ
    public bool isPunching;
    public LayerMask CombatMask;
    private float nextHitTime = 1;
    float fcd;
    /// <summary>
    /// Seconds since the last Punch press; a new punch needs more than 0.9.
    /// </summary>
    float nxtPunch = 0;
    public AudioClip[] HitClips;
    [Header("-------Player Weapon-------")]
    public int CurrentWeapon = 0;
    public int RPGLayer = 2;
    /// <summary>
    /// Indices 0 through 7 are read directly, so the array needs at least eight entries; a null
    /// entry is an empty slot that WeaponManager steps past.
    /// </summary>
    public Weapon[] weapons;
    /// <summary>
    /// Indexed by CurrentWeapon in currentIco, so it needs an entry for every reachable slot.
    /// </summary>
    public GameObject[] WeaponIcons;
    /// <summary>
    /// x is the overall look-at weight; y is used for both the body and head weights.
    /// </summary>
    public Vector2 AimWeight;
    /// <summary>
    /// Look-at target offset in camera axes: x right, y up, z forward.
    /// </summary>
    public Vector3 PistolAimOffset;
    [Header("-------Player Ragdoll-------")]
    public float Health = 50;
    public bool Invincibility;
    /// <summary>
    /// The local rotations of Holder and every child are snapshotted in Start and restored each
    /// frame control is blocked.
    /// </summary>
    public Transform Holder;
    Transform[] InHolder;
    Quaternion[] HoldRot;
    public ActiveRagdoll ragdollActive;
    public Rigidbody hips;
    /// <summary>
    /// Distance from the hips down to GroundLayer. While the ray misses, it grows by 50 per second
    /// until it reaches 500.
    /// </summary>
    private float CurrentHeight;//about ragdoll हाइट कती छ मापेर पछि ragdoll गर्छ
    private float hipsSpeed;
    /// <summary>
    /// stand, standOnce and loseOnce are handshake flags between RagdollManager and StandUp.
    /// loseOnce true means the next loss of control may enter the ragdoll branch.
    /// </summary>
    bool stand = false;
    bool standOnce = false;
    bool loseOnce = false;
    public RagdollHelper helper;
    public bool loseControl;
    /// <summary>
    /// Cleared when a ragdoll starts and set back by LoseForce 0.1 s later; together with loseOnce
    /// it guards the one-time ragdoll entry.
    /// </summary>
    private bool loseForce = true;
    bool fallOnBack;
    /// <summary>
    /// SphereRadius and RagdollDistance define the downward sphere probe from the hips that sets
    /// RagdollGround. OnDrawGizmosSelected draws it.
    /// </summary>
    public float SphereRadius = 0.5f;
    public float RagdollDistance = 0f;
    public bool RagdollGround;
    /// <summary>
    /// Every Rigidbody under the player, from GetComponentsInChildren, which also includes this
    /// GameObject's own components. Each gets a velocity when control is lost.
    /// </summary>
    [HideInInspector] public Rigidbody[] bodyParts;
    private float handWeight;

	/// <summary>
	/// Must run before Update uses InHolder, HoldRot and the cached components. The "Player",
	/// "PlayerParts" and "Water" layer names must exist for the collision ignores.
	/// </summary>
	void Start () {
        bodyParts = GetComponentsInChildren<Rigidbody>();
        _anim = GetComponent<Animator>();
		_characterController = GetComponent<CharacterController>();
		controlable = true;
		loseOnce = true;
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Water"), true);
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("PlayerParts"), LayerMask.NameToLayer("Water"), true);
        loseForce = true;
        nextHitTime = 1;
        // GetComponentsInChildren includes Holder itself, so HoldRot also restores Holder's own
        // local rotation.
        InHolder = Holder.GetComponentsInChildren<Transform>();
        HoldRot = new Quaternion[InHolder.Length];

        for (int i = 0; i < InHolder.Length; i++)
        {
            HoldRot[i] = InHolder[i].localRotation;
        }
        hips.gameObject.tag = "PlayerParts";//प्लेयर पार्ट मा ट्याग अहाईको र आदि
        hips.gameObject.layer = LayerMask.NameToLayer("PlayerParts");

    }
    /// <summary>
    /// Unity calls this during the Animator IK pass. It aims the look-at only while aiming.
    /// Example: PistolAimOffset (0.1, 0, 10) places the target 10 m ahead of the camera and 0.1 m
    /// to its right.
    /// </summary>
    private void OnAnimatorIK()
    {
        if (isAiming)
        {
            _anim.SetLookAtWeight(AimWeight.x, AimWeight.y, AimWeight.y);
            _anim.SetLookAtPosition(MainCamera.position + MainCamera.transform.forward * PistolAimOffset.z + MainCamera.right * PistolAimOffset.x + MainCamera.up * PistolAimOffset.y);
        }
    }
	/// <summary>
	/// Order matters each frame: controllability first, then the phone, then the controlled actions
	/// or their reset, then layer weights, and the ragdoll check last.
	/// </summary>
	void Update () {
		float x = CnInputManager.GetAxisRaw ("Horizontal");
		float y = CnInputManager.GetAxisRaw ("Vertical");
		// Example: stick snapped fully right at 60 fps gives a step of 1.2 × 0.0167 ≈ 0.02 per
		// frame, so inputX reaches 1 after about 0.83 s and falls back at the same rate.
		inputX = Mathf.MoveTowards (inputX, x, 1.2f*Time.deltaTime);
		inputY = Mathf.MoveTowards (inputY, y, 1.2f*Time.deltaTime);
        // Uses the smoothed GetAxis values and feeds only joy, not movement.
        Vector2 input = new Vector2(CnInputManager.GetAxis("Horizontal"), CnInputManager.GetAxis("Vertical"));
        // Control needs loseControl clear, the controller and animator enabled, and the base layer
        // not in a state tagged "LoseControl"; otherwise it is blocked.
        if (!loseControl&&_characterController.enabled&&_anim.enabled)  //कन्ट्रोल छैन लुज भनिएको छ भने कन्ट्रोल चेन्ज गर्छ
        {
            if (!_anim.GetCurrentAnimatorStateInfo(0).IsTag("LoseControl"))
            {
                controlable = true;
            }
            else
            {
                controlable = false;
            }
        }
        else
        {
            controlable = false;
        }
        if (Health < 0) { Health = 0; died = true; }
        if (died) { loseControl = true; }
        // Runs before the control check below, so the phone layer still fades out while control is
        // lost.
        PhoneSetup();
        nxtPunch += Time.deltaTime;
        joy = Mathf.Clamp01 (input.magnitude);
        
        // These tests read the animator's InputY from the previous frame. "Aiming" lerps toward 0
        // at rest, 1 walking and 2 running. When walking with InputY at or below 0.1, or running
        // with it at or below 0.1, no branch runs and the value holds.
        if (!isRunning && !isWalking && _anim.GetFloat("InputY") <= 0.1f)
        {//रन होईन र हिद्दै छैन भने आफै एक्टि कम गर्छ
            _anim.SetFloat("Aiming", Mathf.Lerp(_anim.GetFloat("Aiming"), 0, 3 * Time.deltaTime));
        }
        if (!isRunning && _anim.GetFloat("InputY") > 0.1f)
        {//दौडिएको छैन र हिडेको छ भने
            _anim.SetFloat("Aiming", Mathf.Lerp(_anim.GetFloat("Aiming"), 1, 3 * Time.deltaTime));
        }
        if (isRunning && _anim.GetFloat("InputY") > 0.1f)
        {
            _anim.SetFloat("Aiming", Mathf.Lerp(_anim.GetFloat("Aiming"), 2, 3 * Time.deltaTime));
        }
        // Movement runs before Combat because it updates isRunning, isAiming and isTouchingNPC,
        // which Combat reads in the same frame.
        if (controlable && !isUsingVehicle)
        {
            Movement(inputX,inputY);
            Combat();
            WeaponManager();
        }
        else
        {
            // While blocked, every combat, phone and aim state is cleared so nothing resumes
            // half-active when control returns.
            _anim.SetFloat("InputX", 0);
            _anim.SetFloat("InputY", 0);
            moveDiraction = Vector3.zero;
            moveRelDiraction = Vector3.zero;
            actionTimer = 0;
            actionWeight = 0;
            _anim.SetLayerWeight(ActionLayer, 0);
            isAngry = false;
            isPunching = false;
            hudManager.phoneState = HUDManager.PhoneState.Off;
            isUsingPhone = false;
            isAiming = false;
            // Only the current slot is hidden; an empty slot has nothing to hide.
            if (weapons[CurrentWeapon] != null) { weapons[CurrentWeapon].gameObject.SetActive(false); }
            for (int i = 0; i < InHolder.Length; i++)
            {//कन्ट्रोल ब्लक भएमा वेपन बन्द गर्छ
                InHolder[i].localRotation = HoldRot[i];
            }
        }
        //car
        if (CnInputManager.GetButton("A"))
        {
            _anim.SetFloat("CarX", Mathf.Lerp(_anim.GetFloat("CarX"), -1, 4 * Time.deltaTime));
        }
        else if (CnInputManager.GetButton("D"))
        {
            _anim.SetFloat("CarX", Mathf.Lerp(_anim.GetFloat("CarX"), 1, 4 * Time.deltaTime));
        }
        else
        {
            _anim.SetFloat("CarX", Mathf.Lerp(_anim.GetFloat("CarX"), 0, 4 * Time.deltaTime));
        }

        if (controlable)
        {
            // When not angry, UpperActionLayer is lerped twice this frame, here and again below,
            // so it closes on 1 about twice as fast. When angry, the second write snaps it to 0.
            _anim.SetLayerWeight(UpperActionLayer, Mathf.Lerp(_anim.GetLayerWeight(UpperActionLayer), 1, 4 * Time.deltaTime));
            _anim.SetLayerWeight(RPGLayer, Mathf.Lerp(_anim.GetLayerWeight(RPGLayer), 1, 4 * Time.deltaTime));
            if (isAngry)
            {
                _anim.SetLayerWeight(UpperActionLayer, 0);
            }
            else
            {
                _anim.SetLayerWeight(UpperActionLayer, Mathf.Lerp(_anim.GetLayerWeight(UpperActionLayer), 1, 4 * Time.deltaTime));
            }
        }
        else
        {
            _anim.SetLayerWeight(UpperActionLayer, Mathf.Lerp(_anim.GetLayerWeight(UpperActionLayer), 0, 4 * Time.deltaTime));
            _anim.SetLayerWeight(RPGLayer, Mathf.Lerp(_anim.GetLayerWeight(RPGLayer), 0, 4 * Time.deltaTime));
        }
        // Runs even without control, since falling and getting up happen precisely while control
        // is lost.
        RagdollManager();//राग्डोल गर्ने प्रोसेस
	}
    float weaponSwitchTimer;
    /// <summary>
    /// Called only while controllable. The "Weapon" button advances one slot, and empty slots are
    /// then skipped one per frame.
    /// </summary>
    public void WeaponManager()
    {
        weaponSwitchTimer += Time.deltaTime;
        // Each frame moves an empty current slot one step forward. Example: slots 1 to 3 null with
        // CurrentWeapon 1 gives 2, then 3, then 4 over three frames. An empty slot 0 has no branch
        // and stays.
        if (weapons[CurrentWeapon] == null)
        {
            if (weapons[1] == null && CurrentWeapon == 1)
            {
                CurrentWeapon = 2;
            }
            else if (weapons[2] == null && CurrentWeapon == 2)
            {
                CurrentWeapon = 3;
            }
            else if (weapons[3] == null && CurrentWeapon == 3)
            {
                CurrentWeapon = 4;
            }
            else if (weapons[4] == null && CurrentWeapon == 4)
            {
                CurrentWeapon = 5;
            }
            else if (weapons[5] == null && CurrentWeapon == 5)
            {
                CurrentWeapon = 6;
            }
            else if (weapons[6] == null && CurrentWeapon == 6)
            {
                CurrentWeapon = 7;
            }
            else if (weapons[7] == null && CurrentWeapon == 7)
            {
                CurrentWeapon = 0;
            }
        }

        // Keeps the index in 0 to 7 before anything reads weapons[CurrentWeapon].
        if (CurrentWeapon >= 8) { CurrentWeapon = 0; }
        if (CnInputManager.GetButtonDown("Weapon"))
        {
            CurrentWeapon++;
            // Resetting the timer blocks the aim toggle in Movement for 2 s and the RPG idle
            // handling below for 1.3 s. CancelInvoke first means rapid presses restart the 0.5 s
            // icon delay.
            weaponSwitchTimer = 0;
            CancelInvoke("currentIco");
            Invoke("currentIco", 0.5f);
            _anim.CrossFade("RPGNull", 0.1f);
            _anim.CrossFade("WeaponNull", 0.1f);
            isAiming = false;

            if (CurrentWeapon >= 8) { CurrentWeapon = 0; }
            _anim.CrossFade("WeaponSwitch", 0.2f);
            // All slots are hidden here and the selected one is shown just below, so only the
            // current weapon stays active.
            if (weapons[0] != null) { weapons[0].gameObject.SetActive(false); }
            if (weapons[1] != null) { weapons[1].gameObject.SetActive(false); }
            if (weapons[2] != null) { weapons[2].gameObject.SetActive(false); }
            if (weapons[3] != null) { weapons[3].gameObject.SetActive(false); }
            if (weapons[4] != null) { weapons[4].gameObject.SetActive(false); }
            if (weapons[5] != null) { weapons[5].gameObject.SetActive(false); }
            if (weapons[6] != null) { weapons[6].gameObject.SetActive(false); }
            if (weapons[7] != null) { weapons[7].gameObject.SetActive(false); }
        }
        if (weapons[CurrentWeapon] != null && !weapons[CurrentWeapon].gameObject.activeSelf)
        {
            weapons[CurrentWeapon].gameObject.SetActive(true);
        }
        //rpg
        if (CurrentWeapon == 7 && weaponSwitchTimer>1.3f)
        {
            if (!_anim.GetCurrentAnimatorStateInfo(RPGLayer).IsName("RPGIdle"))
            {
                if (!_anim.GetNextAnimatorStateInfo(RPGLayer).IsName("RPGIdle"))
                {
                    _anim.CrossFade("RPGIdle", 0.2f);
                }
            }
            if (isAiming)
            {
                if (!_anim.GetCurrentAnimatorStateInfo(UpperActionLayer).IsTag("RPG"))
                {
                    if (!_anim.GetNextAnimatorStateInfo(UpperActionLayer).IsTag("RPG"))
                    {
                        _anim.CrossFade("RPGAiming", 0.2f);
                    }
                }
            }
            else
            {
                if (!_anim.GetCurrentAnimatorStateInfo(UpperActionLayer).IsName("WeaponNull"))
                {
                    if (!_anim.GetNextAnimatorStateInfo(UpperActionLayer).IsName("WeaponNull"))
                    {
                        _anim.CrossFade("WeaponNull", 0.1f);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Runs 0.5 s after a switch or reset; it hides every icon and shows the one for the current
    /// slot.
    /// </summary>
    private void currentIco()//वेपन आदि के गर्ने बारे छ
    {
        foreach (GameObject g in WeaponIcons)
        {
            g.SetActive(false);
            WeaponIcons[CurrentWeapon].SetActive(true);
        }
        CancelInvoke("currentIco");
    }
    /// <summary>
    /// Returns to bare hands with the same hiding as a switch press, but without the "WeaponSwitch"
    /// crossfade. PhoneSetup calls it when the phone toggles.
    /// </summary>
    public void ResetWeapon()
    {
        CurrentWeapon = 0;
        weaponSwitchTimer = 0;
        CancelInvoke("currentIco");
        Invoke("currentIco", 0.5f);
        _anim.CrossFade("RPGNull", 0.1f);
        _anim.CrossFade("WeaponNull", 0.1f);
        isAiming = false;
        if (CurrentWeapon >= 8) { CurrentWeapon = 0; }
        if (weapons[0] != null) { weapons[0].gameObject.SetActive(false); }
        if (weapons[1] != null) { weapons[1].gameObject.SetActive(false); }
        if (weapons[2] != null) { weapons[2].gameObject.SetActive(false); }
        if (weapons[3] != null) { weapons[3].gameObject.SetActive(false); }
        if (weapons[4] != null) { weapons[4].gameObject.SetActive(false); }
        if (weapons[5] != null) { weapons[5].gameObject.SetActive(false); }
        if (weapons[6] != null) { weapons[6].gameObject.SetActive(false); }
        if (weapons[7] != null) { weapons[7].gameObject.SetActive(false); }
    }
    /// <summary>
    /// Example: from 0, phoneWeight passes 0.05 and shows PhoneObj after about 0.0125 s, then
    /// reaches full weight at 0.25 s.
    /// </summary>
    public void PhoneSetup()
    {
        if (controlable && isUsingPhone)
        {
            phoneWeight = Mathf.MoveTowards(phoneWeight, 1, 4 * Time.deltaTime);
        }
        else
        {
            phoneWeight = Mathf.MoveTowards(phoneWeight, 0, 4 * Time.deltaTime);
        }
        _anim.SetLayerWeight(PhoneLayer, phoneWeight);
        if (phoneWeight > 0.05f)
        {
            PhoneObj.SetActive(true);
        }
        else
        {
            PhoneObj.SetActive(false);
        }

        // The toggle is refused while swimming, angry or aiming; opening or closing the phone both
        // drop the weapon to slot 0.
        if (CnInputManager.GetButtonDown("Phone") && !isSwimming && !isAngry && !isAiming)
        {
            isUsingPhone = !isUsingPhone;
            ResetWeapon();
            if (isUsingPhone)
            {
                hudManager.phoneState = HUDManager.PhoneState.On;
            }
            else
            {
                hudManager.phoneState = HUDManager.PhoneState.Off;
            }
        }

        // Forces the HUD off every frame the phone is unused, overriding other writes.
        if (!isUsingPhone)
        {
            hudManager.phoneState = HUDManager.PhoneState.Off;
        }
    }
    /// <summary>
    /// x and y are the slowly smoothed inputX and inputY. The method handles facing, gravity,
    /// jumping, running, turn detection and the animator blend parameters.
    /// </summary>
    private void Movement(float x, float y)//प्लेयर मुभमेन्ट
    {
        RaycastHit Targethit;
        // Ray 0.6 m forward from 1 m above the pivot against CombatMask. A hit blocks Jump and
        // enables the gesture toward targetToFight.
        if (Physics.Raycast(transform.position + transform.up * 1f, transform.forward, out Targethit, 0.6f,CombatMask))//एन पी सी टच भएको छ भनेन चेन्ज गर्ने लागि
        {
            isTouchingNPC = true;
        }
        else
        {
            isTouchingNPC = false;
        }

        // Aim toggles only 2 s after a weapon switch, on the ground, and with a weapon other than
        // bare hands.
        if (weaponSwitchTimer>2 && _characterController.isGrounded && CurrentWeapon != 0&& CnInputManager.GetButtonDown("Aim"))
        {
            isAiming = !isAiming;
        }
        Debug.DrawRay(transform.position + transform.up * 1f, transform.forward * 0.6f);//for test
        _anim.SetBool("Grounded", _characterController.isGrounded);
        jumpCoolDown += Time.deltaTime;

        // With no input the whole vector, y included, decays at 5 per second.
        if (joy == 0)
        {
            moveDiraction = Vector3.MoveTowards(moveDiraction, Vector3.zero, 5 * Time.deltaTime);
        }

        // While "RunStop" plays, the transform slides forward 0.65 units per second directly,
        // bypassing the CharacterController.
        if (_anim.GetCurrentAnimatorStateInfo(0).IsName("RunStop"))
        {
            transform.position += (transform.forward * 0.65f) * Time.deltaTime;
        }
        if (isSwimming)
        {
            if (!_anim.GetCurrentAnimatorStateInfo(0).IsTag("Swimming"))
            {
                if (!_anim.GetNextAnimatorStateInfo(0).IsTag("Swimming"))
                {
                    _anim.CrossFade("Swim", 0.1f);
                }
            }
        }
        _anim.SetBool("Swim", isSwimming);
        if (joy > 0f)
        {
            joyTimer += 1f * Time.deltaTime;
        }
        else if (joy == 0f)
        {
            joyTimer = 0f;
        }

        Vector2 input = new Vector2(x, y);
        float inputMagnitude = Mathf.Clamp01(input.magnitude);
        // Camera forward is flattened and normalized. right = (z, 0, -x) is forward turned 90
        // degrees clockwise about Y. Example: forward (0,0,1) gives right (1,0,0).
        Vector3 forward = MainCamera.TransformDirection(Vector3.forward);
        forward.y = 0;
        forward = forward.normalized;
        Vector3 right = new Vector3(forward.z, 0, -forward.x);

        float anglehView = 0f;
        // Gravity of 20 per second squared acts only while airborne. Example: 0.5 s of falling
        // lowers y by 10.
        if (!_characterController.isGrounded && !VehicleHit)
        {
            moveDiraction.y -= 20 * Time.deltaTime;

        }

        // This Move uses x and z from the previous frame, because they are rebuilt further down.
        // When not jumping, only the vertical part is applied, so ground travel does not come from
        // this call.
        if (_characterController.enabled)
        {
            if (isJumping)
            {
                _characterController.Move(moveDiraction * Time.deltaTime);
            }
            else
            {
                Vector3 v = new Vector3(0, moveDiraction.y, 0);
                _characterController.Move(v * Time.deltaTime);
            }
        }

        // The 0.5 s cooldown stops the takeoff frames, when the controller still reads grounded,
        // from ending the jump at once.
        if (_anim.GetBool("Grounded") && jumpCoolDown > 0.5f)//ग्राउन्ड हो कि छैन हे 
        {
            isJumping = false;
        }

        if (_characterController.enabled)//प्लेयरलाई मुभ गर्ने किसिमले
        {
            Vector3 m = (x * right + y * forward);
            // x and z are replaced by camera-relative input, but y is kept, so jump and gravity
            // speed carry over between frames.
            moveDiraction = new Vector3(m.x, moveDiraction.y, m.z);

            Vector3 facingDir = new Vector3(moveDiraction.x, 0, moveDiraction.z);
            // Facing follows movement only while y is exactly 0. After a landing, the else branch
            // zeroes y on the first grounded frame, so turning resumes on the next.
            if (facingDir != Vector3.zero && moveDiraction.y == 0 && !isAiming && !isAngry)//यदि मुभमेन्ट भएओ भनेन रननिङ एवं रोटेट पनि हुने
            {
                // The turn uses the rate from the previous frame, since turnSpeed is assigned
                // only after this rotation is computed.
                Quaternion m2 = Quaternion.RotateTowards(transform.rotation,Quaternion.LookRotation(moveDiraction),turnSpeed * Time.deltaTime);
                // Rates are in degrees per second: 10 running, 150 in Turn or Skid states or
                // swimming, 55 otherwise. Example: a 180-degree turn at 55 takes about 3.3 s.
                if (isRunning)
                {
                    turnSpeed = 10;
                }
                else
                {
                    if(_anim.GetCurrentAnimatorStateInfo(0).IsTag("Turn") || _anim.GetCurrentAnimatorStateInfo(0).IsTag("Skid"))
                    {
                        turnSpeed = 150;
                    }
                    else
                    {
                        turnSpeed = 55;
                    }
                    if (isSwimming) { turnSpeed = 150; }
                }
                transform.rotation = m2;
            }
            else//प्लेयर घुमिएको छैन भने
            {
                if (isAngry && moveDiraction != Vector3.zero)
                {
                    // Only the y and w components are taken from the camera-facing rotation, and
                    // the current x and z are kept.
                    Quaternion m2 = Quaternion.RotateTowards(transform.rotation,
                    Quaternion.LookRotation(MainCamera.transform.forward * 1f), 100 * Time.deltaTime);
                    transform.rotation = new Quaternion(transform.rotation.x, m2.y, transform.rotation.z, m2.w);
                }//क्यामरामुतावेक घुमाईएको छ 
                //डुनंट गो अप वेन नन मुभ
                if (_characterController.isGrounded)
                {
                    moveDiraction.y = 0f;
                }
                if (isAiming)
                {
                    Quaternion m2 = Quaternion.LookRotation(MainCamera.forward * 1f);
                    transform.rotation = new Quaternion(transform.rotation.x, m2.y, transform.rotation.z, m2.w);
                }
            }



            // Example: full forward input gives horizontal speed 1, scaled to 1.5 running or 0.75
            // walking. Jump then builds its launch on this scaled vector.
            if (isRunning)
            {
                moveDiraction.x *= 1.5f;
                moveDiraction.z *= 1.5f;
            }
            else
            {
                moveDiraction.x *= 0.75f;
                moveDiraction.z *= 0.75f;
            }
            if (CnInputManager.GetButtonDown("LeftShift"))
            {
                // The first press schedules ResetTap in 0.3 s, so a second press inside that
                // window makes tap 2. The "Jump" button is read through Input, not CnInputManager.
                Invoke("ResetTap", 0.3f);
                tap++;
            }
            if (tap == 2 || Input.GetButtonDown("Jump"))
            {
                Jump();
            }
        }
        //--------------------------------------------------------------
        if (_characterController.enabled)
        {
            tallitime += Time.deltaTime;
            if (targetToFight)
            {
                // tallitime resets even when the inner conditions fail, so a refused attempt also
                // restarts the 3 s wait.
                if (_anim.GetCurrentAnimatorStateInfo(UpperActionLayer).IsName("Null") && _anim.GetFloat("InputY") > 0.3f && isTouchingNPC && tallitime > 3f)
                {
                    tallitime = 0;
                    if (!targetToFight.HitByPlayer && !targetToFight.combatMode && !isAngry && !isAiming && !isSwimming)
                    {
                        _anim.CrossFade("Thalli", 0.03f);
                        if (!targetToFight.vocal.isPlaying)
                        {
                            // Random.Range with ints excludes the upper bound, so any index in
                            // angrySpeech can be picked.
                            targetToFight.vocal.clip = targetToFight.angrySpeech[UnityEngine.Random.Range(0, targetToFight.angrySpeech.Length)];
                            targetToFight.vocal.PlayDelayed(0.05f);
                            Invoke("ThalliHitDeley", 0.15f);
                        }
                    }
                }
            }
            // Running needs LeftShift held and the animator's forward blend above 0.2, not just
            // the raw stick.
            if (CnInputManager.GetButton("LeftShift") && _anim.GetFloat("InputY") > 0.2f)
            {
                if (!isRunning)
                {
                    isRunning = true;
                }
            }
            else
            {
                if (isRunning)
                {
                    isRunning = false;
                }
            }
        }
        else
        {
            if (isRunning) { isRunning = false; }
        }

        if (isRunning)
        {
            runtime += Time.deltaTime;
        }

        if (!isRunning)
        {
            // runtime is zeroed on the first non-running frame in either branch, so RunStop is
            // considered only once, on the frame running ends.
            if (runtime > 1 && Joystick.released && !CnInputManager.GetButton("LeftShift"))
            {
                runtime = 0;
                if (_anim.GetCurrentAnimatorStateInfo(0).IsTag("Run") || _anim.GetNextAnimatorStateInfo(0).IsTag("Walk"))
                {
                    _anim.CrossFade("RunStop", 0.3f);
                }

            }
            else
            {
                runtime = 0;
            }
        }
        _anim.SetBool("Run", isRunning);
        moveRelDiraction = transform.InverseTransformDirection(moveDiraction);
        if (moveDiraction != Vector3.zero)
        {

            // Yaw of the local move direction in 45-degree octants: 0 ahead, 2 right, 4 behind, 6
            // left. Example: moving straight back gives 180 / 45 = 4.
            anglehView = Mathf.Round(Quaternion.LookRotation(moveRelDiraction).eulerAngles.y / 45f);
        }
        // isTurning marks a fresh flick, held under 0.1 s and not at full strength, toward any
        // direction other than straight ahead.
        if (anglehView > 0 && anglehView < 8 && joyTimer < 0.1f && joy < 1)
        {
            isTurning = true;
        }
        else
        {
            isTurning = false;
        }
        if (joyTimer > 0.5f && joy > 0.8f && !isRunning && !isTurning && !isUsingPhone && !loseControl && isAiming)
        {
            if (!_anim.GetCurrentAnimatorStateInfo(0).IsName("WalkSideways") && !_anim.IsInTransition(0))
            {
                _anim.CrossFade("WalkSideways", 0.2f);
            }
        }

        if (joy > 0 && !isTurning)
        {
            isWalking = true;
        }
        else
        {
            isWalking = false;
        }


        _anim.SetBool("Aim", isAiming);
        // While runTimer sits between 2 and 5, neither branch runs and "Idle" keeps its value.
        if (runTimer > 5)
        {
            _anim.SetFloat("Idle", Mathf.Lerp(_anim.GetFloat("Idle"), 1, 3 * Time.deltaTime));
        }
        else if (runTimer < 2)
        {
            _anim.SetFloat("Idle", Mathf.Lerp(_anim.GetFloat("Idle"), 0, 3 * Time.deltaTime));
        }
        if (isRunning) { runTimer += Time.deltaTime; }
        else
        {
            // Off the run the idle timer is held between 0 and 10 s, so it drains back and builds
            // up again within a bounded time; above 5 the Idle blend rises, below 2 it falls.
            if (runTimer > 10) { runTimer = 10; }
            runTimer = Mathf.Max(0, runTimer - Time.deltaTime);
        }


        // Sideways share of motion in local space, smoothed at 3 per second; it drives InputX when
        // not strafing.
        _rotYvel = Mathf.MoveTowards(_rotYvel, moveRelDiraction.x, 3 * Time.deltaTime);




        // Aiming or angry strafes on the camera axes, so the direct smoothed axes are used instead
        // of the facing-relative values.
        float inx = CnInputManager.GetAxis("Horizontal");
        float iny = CnInputManager.GetAxis("Vertical");

        if (_anim.GetCurrentAnimatorStateInfo(0).IsTag("Run") || _anim.GetNextAnimatorStateInfo(0).IsTag("Run"))
        {
            // runOnce stays set until the base layer leaves Run-tagged states, so entering a run
            // fires RunStart once.
            if (!runOnce)
            {
                runOnce = true;
                if (!isUsingPhone)
                {
                    _anim.CrossFade("RunStart", 0.1f);
                }
            }
        }
        else
        {
            runOnce = false;
        }

        if (_anim.GetCurrentAnimatorStateInfo(0).IsTag("Run"))
        {
            // Pressing LeftShift again while already in a Run state with stick input restarts
            // RunStart.
            if (new Vector2(x, y).magnitude != 0 && CnInputManager.GetButtonDown("LeftShift") && !isUsingPhone && !isAiming)
            {
                _anim.CrossFade("RunStart", 0.1f);
            }
        }
        if (isAiming || isAngry)
        {
            // MoveTowards at 5 per second is combined with the Animator's own damping of 0.035 and
            // 0.025 s.
            _anim.SetFloat("InputX", Mathf.MoveTowards(_anim.GetFloat("InputX"), inx, 5 * Time.deltaTime), 0.035f, Time.deltaTime);
            _anim.SetFloat("InputY", Mathf.MoveTowards(_anim.GetFloat("InputY"), iny, 5 * Time.deltaTime), 0.025f, Time.deltaTime);
        }
        else
        {
            _anim.SetFloat("InputX", Mathf.MoveTowards(_anim.GetFloat("InputX"), _rotYvel, 5 * Time.deltaTime));
            // Both branches use the same rate, so InputY tracks stick magnitude at 10 per second
            // whether running or not.
            if (isRunning)
            {
                _anim.SetFloat("InputY", Mathf.MoveTowards(_anim.GetFloat("InputY"), inputMagnitude, 10 * Time.deltaTime));
            }
            else
            {
                _anim.SetFloat("InputY", Mathf.MoveTowards(_anim.GetFloat("InputY"), inputMagnitude, 10 * Time.deltaTime));
            }
        }
        if (_anim.GetCurrentAnimatorStateInfo(0).IsTag("Walk") && !_anim.IsInTransition(0) && isTurning && !isAiming && !isRunning)
        {
            // Octant 4 means input directly behind the facing, which triggers a 180-degree turn
            // from a walk.
            if(anglehView == 4)
            {
                _anim.CrossFade("TurnR180",0.075f);
            }
        }

        if (isRunning)
        {
            if (!_anim.GetCurrentAnimatorStateInfo(0).IsTag("Skid") && !_anim.IsInTransition(0) && !isAiming)
            {
                if (_anim.GetCurrentAnimatorStateInfo(0).IsTag("Run"))
                {
                    if (anglehView == 4)
                    {
                        _anim.CrossFade("Skid180", 0.075f);
                    }
                }
            }
        }
        // Comes last, so running cancels an aim toggled earlier in this same frame.
        if (isRunning)
        {
            isAiming = false;
        }

    }
   
    /// <summary>
    /// Counts down the combat stance, resolves queued punches and starts new ones. It turns player
    /// and target toward each other, then reselects the nearest NPC.
    /// </summary>
    private void Combat()
    {
        // Example: with ActionTime 5, the stance lasts 5 s after a punch unless running, jumping,
        // aiming, swimming or lost control zero it. actionWeight reaches about half within roughly
        // 0.1 s.
        if (actionTimer > 0)
        {
            actionTimer -= Time.deltaTime;
            actionWeight = Mathf.Lerp(actionWeight, 1, 7 * Time.deltaTime);
            if (isRunning || isJumping || isAiming || isSwimming || loseControl)
            {
                actionTimer = 0;
            }
        }
        else
        {
            actionWeight = Mathf.Lerp(actionWeight, 0, 5 * Time.deltaTime);
            isAngry = false;
            isPunching = false;
        }
        nextHitTime += Time.deltaTime;
        if (isPunching)
        {
            // isPunching is set only when ActionLayer was in a Walk-tagged state at the press. It
            // resolves once that layer has moved to the punch clip, so MakePunch can read which
            // clip it is.
            if (!_anim.GetCurrentAnimatorStateInfo(ActionLayer).IsTag("Walk"))
            {
                isPunching = false;
                MakePunch();
            }
        }

        _anim.SetLayerWeight(ActionLayer, actionWeight);
        // nxtPunch resets even when running or the other states refuse the punch, so a refused
        // press also restarts the 0.9 s cooldown.
        if (CnInputManager.GetButtonDown("Punch") && nxtPunch > 0.9f && CurrentWeapon.Equals(0))
        {
            nxtPunch = 0f;
            if (isRunning || isJumping || isAiming || isSwimming || loseControl)
            {

            }
            else
            {
                hudManager.phoneState = HUDManager.PhoneState.Off;
                isUsingPhone = false;
                actionTimer = ActionTime;
                isAngry = true;
                if (_anim.GetCurrentAnimatorStateInfo(ActionLayer).IsTag("Walk")) { isPunching = true; }
                // The upper layer is snapped to "Null" before a random entry of CombatAnims is
                // crossfaded.
                _anim.Play("Null", UpperActionLayer);
                _anim.CrossFade(CombatAnims[UnityEngine.Random.Range(0, CombatAnims.Length)], 0.1f);
            }
        }
        if (targetToFight != null && targetToFight.died)
        {
            targetToFight = null;
        }
        if (targetToFight!=null)
        {
            TargetDistance = Vector3.Distance(transform.position, new Vector3(targetToFight.transform.position.x, transform.position.y, targetToFight.transform.position.z));
            // dd2 points from the target toward the player's hips, scaled to 2.1 and flattened.
            // The target faces along dd2, toward the player, and the player faces along -dd2,
            // toward the target.
            Vector3 dd2 = (hips.position - targetToFight.transform.position).normalized * 2.1f;
            Vector3 dd3 = targetToFight.transform.position + dd2;
            Debug.DrawRay(targetToFight.transform.position, dd2, Color.black,0.1f);
            Debug.DrawLine(dd3, dd3+Vector3.up*10, Color.green, 0.1f);
            // dd3 is used only by the debug line above.
            dd2.y = 0;
            dd3.y = transform.position.y;
            if (actionWeight > 0)
            {
                if (targetToFight.HitByPlayer)
                {
                    if (!targetToFight._anim.GetCurrentAnimatorStateInfo(0).IsTag("Hit"))
                    {
                        if (!targetToFight._anim.GetNextAnimatorStateInfo(0).IsTag("Hit"))
                        {
                            targetToFight.transform.rotation = Quaternion.Lerp(targetToFight.transform.rotation, Quaternion.LookRotation(dd2), 3 * Time.deltaTime);
                        }
                    }
                }
                // During its own Hit state the player turns to the target only when not angry;
                // while angry and in range, the rule below applies.
                if (_anim.GetCurrentAnimatorStateInfo(0).IsTag("Hit") || _anim.GetNextAnimatorStateInfo(0).IsTag("Hit"))
                {
                    if (!isAngry)
                    {
                        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(-dd2), 7 * Time.deltaTime);
                    }
                }
                if (TargetDistance <= NPCFindRadius && isAngry)
                {
                    transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(-dd2), 3 * Time.deltaTime);
                }
            }
        }
        else
        {
            TargetDistance = NPCFindRadius + 5f;
        }


        // Runs last and replaces targetToFight unless ActionLayer is in or entering a Fight-tagged
        // state.
        GetNearByNPCs();
    }

    /// <summary>
    /// A hit needs the target within 1 m, height ignored. The delay depends on the clip: CrossPunch
    /// 0.3 s to HeadHitR, PunchHead and Uppercut 0.2 s, PunchHeadRight 0.25 s to HeadHit,
    /// KickingLow 0.175 s and Kicking 0.15 s to KickHit.
    /// </summary>
    private void MakePunch()
    {
        if (targetToFight != null && TargetDistance < 1f)
        {

            targetToFight.HitByPlayer = true;
            targetToFight.combatMode = true;
            targetToFight.targetToFight = this.GetComponent<PlayerController>();
            if (_anim.GetCurrentAnimatorStateInfo(ActionLayer).IsName("CrossPunch"))
            {
                Invoke(nameof(HeadHitR),0.3f);

            }
            else if (_anim.GetCurrentAnimatorStateInfo(ActionLayer).IsName("PunchHead"))
            {
                Invoke(nameof(HeadHit), 0.2f);

            }
            else if (_anim.GetCurrentAnimatorStateInfo(ActionLayer).IsName("PunchHeadRight"))
            {
                Invoke(nameof(HeadHit), 0.25f);
            }
            else if (_anim.GetCurrentAnimatorStateInfo(ActionLayer).IsName("Uppercut"))
            {
                Invoke(nameof(HeadHit), 0.2f);
            }
            else if (_anim.GetCurrentAnimatorStateInfo(ActionLayer).IsName("KickingLow"))
            {
                Invoke(nameof(KickHit), 0.175f);
            }
            else if (_anim.GetCurrentAnimatorStateInfo(ActionLayer).IsName("Kicking"))
            {
                Invoke(nameof(KickHit), 0.15f);
            }
            else
            {
                // Any other clip cancels pending HeadHit and KickHit, but not HeadHitR.
                CancelInvoke("HeadHit");
                CancelInvoke("KickHit");
            }
        }
        isPunching = false;
    }

    /// <summary>
    /// targetToFight is read when the Invoke fires, not when it was queued. Random.Range with ints
    /// excludes the top, so damage is 8 to 19. Example: health 15 and a roll of 15 leave 0, which
    /// knocks the target out and schedules its Death in 2.5 s.
    /// </summary>
    void HeadHit()
    {
        targetToFight.health -= UnityEngine.Random.Range(8, 20);
        if (targetToFight.health <= 0)
        {
            targetToFight.RagdollLose = true;
            targetToFight._anim.CrossFade("KnockedOut", 0.125f);
            targetToFight._animEuphoria.CrossFade("KnockedOut", 0.125f);
            targetToFight.Invoke("Death", 2.5f);
        }
        else
        {
            targetToFight._anim.CrossFade("HeadHitLeft", 0.1f);
        }
        isPunching = false;
        camControl.Shake = true;
        HitFields();
        CancelInvoke("HeadHit");
    }
    /// <summary>
    /// Same 8 to 19 damage as HeadHit, with right-side reactions and "DeathLeft" as the finishing
    /// animation.
    /// </summary>
    void HeadHitR()
    {
        targetToFight.health -= UnityEngine.Random.Range(8, 20);
        if (targetToFight.health <= 0)
        {
            targetToFight.RagdollLose = true;
            targetToFight._anim.CrossFade("DeathLeft", 0.125f);
            targetToFight._animEuphoria.CrossFade("DeathLeft", 0.125f);
            targetToFight.Invoke("Death", 2.5f);
        }
        else
        {
            targetToFight._anim.CrossFade("HeadHitRight", 0.1f);
        }
        isPunching = false;
        camControl.Shake = true;
        HitFields();
        CancelInvoke("HeadHitR");
    }
    /// <summary>
    /// Kicks deal 15 to 29, since the integer upper bound is excluded.
    /// </summary>
    void KickHit()
    {
        targetToFight.health -= UnityEngine.Random.Range(15, 30);
        if (targetToFight.health <= 0)
        {
            targetToFight.RagdollLose = true;
            targetToFight._anim.CrossFade("KickedGroin", 0.125f);
            targetToFight._animEuphoria.CrossFade("KickedGroin", 0.125f);
            targetToFight.Invoke("Death", 2.5f);
        }
        else
        {
            targetToFight._anim.CrossFade("KickingHit", 0.075f);
        }
        isPunching = false;
        camControl.Shake = true;
        HitFields();
        CancelInvoke("KickHit");
    }
    /// <summary>
    /// The hit clip plays at the camera at volume 0.25. The target's voice is switched to a random
    /// pain sound at 0.5 to 0.8 volume, which restarts any speech it was playing.
    /// </summary>
    void HitFields()
    {
        AudioSource.PlayClipAtPoint(HitClips[UnityEngine.Random.Range(0, HitClips.Length)], MainCamera.position,0.25f);
        targetToFight.vocal.clip = targetToFight.punchPainSound[UnityEngine.Random.Range(0, targetToFight.punchPainSound.Length)];
        targetToFight.vocal.volume = UnityEngine.Random.Range(0.5f, 0.8f);
        targetToFight.vocal.Play();
        targetToFight._anim.CrossFade("HitAddictive", 0.1f);
    }
    /// <summary>
    /// Runs 0.15 s after the gesture starts, only if a target is still set.
    /// </summary>
    void ThalliHitDeley()
    {
        if (targetToFight)
        {
            targetToFight._anim.CrossFade("ThalliHit", 0.1f);
        }
    }


    /// <summary>
    /// Skips during Fight-tagged states so the current target is kept. Otherwise it clears the
    /// target and picks the closest collider whose root is tagged "NPC".
    /// </summary>
    void GetNearByNPCs()
    {
        if (_anim.GetCurrentAnimatorStateInfo(ActionLayer).IsTag("Fight") || _anim.GetNextAnimatorStateInfo(ActionLayer).IsTag("Fight")) { return; }
        targetToFight = null;
        Collider[] cc = Physics.OverlapSphere(hips.position, NPCFindRadius,CombatMask);
        List<Collider> list = new List<Collider>(2);
        List<int> dist = new List<int>(2);
        foreach (Collider c in cc)
        {
            if (c.transform.root.tag == "NPC")
            {
                // Distances are rounded to whole metres, so near ties go to the first collider
                // found. Example: roots at 1.4 m and 0.6 m both round to 1, and the first one
                // collected wins.
                int dist1 = Mathf.RoundToInt((c.transform.root.position - transform.position).magnitude);
                dist.Add(dist1);
                list.Add(c);
            }
        }
        if (list.Count > 0)
        {
            int closest = dist.IndexOf(Mathf.Min(dist.ToArray()));
            Transform target = list[closest].transform.root;
            // If the root has no NonPlayerControl, the target stays null.
            targetToFight = target.GetComponent<NonPlayerControl>();
        }
    }
    /// <summary>
    /// A jump needs a grounded Walk-tagged base state and no jump, NPC contact, anger or aim.
    /// Example: JumpHeight 6, full forward input and scaled z of 0.75 plus forward 1 give y 12 and
    /// z 3.5 after doubling, with an apex about 0.6 s later.
    /// </summary>
    private void Jump()
    {

        if (_anim.GetCurrentAnimatorStateInfo(0).IsTag("Walk") && _anim.GetBool("Grounded")
            && !isJumping && !isTouchingNPC && !isAngry && !isAiming)
        {
            moveDiraction.y = JumpHeight;
            Vector2 input = new Vector2(CnInputManager.GetAxis("Horizontal"), CnInputManager.GetAxis("Vertical"));
            if (_anim.GetCurrentAnimatorStateInfo(0).IsTag("Walk"))
            {
                if (input.magnitude >= 0.3f || input.magnitude <= -0.3f)
                {
                    _anim.CrossFade("Jump_Walk", 0.02f);
                }
                else
                {
                    _anim.CrossFade("Jump", 0.02f);
                }
            }
            jumpCoolDown = 0f;
            moveDiraction += transform.forward * (input.magnitude);
            // Doubling also doubles y; only y survives beyond the next frame, since x and z are
            // rebuilt from input.
            moveDiraction *= 2f;
            if (!isJumping)
            {
                isJumping = true;
            }

        }
        // Scheduled whether or not the jump conditions passed, so any call refreshes _lastJumpVel
        // 0.055 s later.
        Invoke(nameof(SaveJumpVelocity), 0.055f);
    }

    /// <summary>
    /// CharacterController.velocity reflects the most recent Move, so this captures early launch
    /// speed.
    /// </summary>
    void SaveJumpVelocity()
    {
        _lastJumpVel = _characterController.velocity;
    }
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere((hips.position + Vector3.down * RagdollDistance), SphereRadius);
    }
    Vector3 _lastJumpVel = Vector3.zero;//रेग्डोलको रफ्तार हिँडेको
    float VelocityY;
    /// <summary>
    /// getUpTime counts seconds the hips have stayed slower than 2 per second while ragdolled.
    /// </summary>
    float getUpTime;
    float LastGetHeight;
    bool ActionOnce;

    /// <summary>
    /// Seconds since control was lost, reset every controlled frame; bodies receive velocity only
    /// once it passes 0.05.
    /// </summary>
    private float velocityTime = 0;
    private bool fallStarted;
    /// <summary>
    /// Tracks height above ground, decides when to drop into the ragdoll, pushes body velocities,
    /// and schedules the StandUp recovery.
    /// </summary>
    private void RagdollManager()//या हेल- रागडल- हाई स्पिड मा रागडल गरेकी छन् , उड्ने कुद्ने आदि 
    {
        // Parsed as (grounded and cooldown over) or (hips within 3 m of ground and cooldown over).
        if (_characterController.isGrounded && jumpCoolDown > 0.5f || CurrentHeight < 3 && jumpCoolDown > 0.5f)
            isJumping = false;


        RaycastHit hit;//गडल गर्दा हाई या रफ्तार कति छ(धेर छ भने चलाउनु नपर्ने) याहर मापन गर्छे
        if (Physics.Raycast(hips.position, Vector3.down, out hit, 500, GroundLayer))
        {
            CurrentHeight = Vector3.Distance(hips.position, hit.point);
        }
        else
        {
            // Example: with no ground under the hips and CurrentHeight at 1, the 3.5 limit below
            // is passed after 0.05 s.
            if (CurrentHeight < 500)
            {
                CurrentHeight += 50 * Time.deltaTime;
            }
        }
        RaycastHit hit2;
        if (Physics.SphereCast(hips.position, SphereRadius, Vector3.down, out hit2, RagdollDistance, GroundLayer, QueryTriggerInteraction.UseGlobal))
        {
            RagdollGround = true;
        }
        else
        {
            RagdollGround = false;
        }
        // Control is lost when the hip sphere finds no ground, the hips are over 3.5 m up, and the
        // player is not in a vehicle.
        if (!RagdollGround && CurrentHeight > 3.5f && !isUsingVehicle)
        {
            loseControl = true;
        }

        if (!loseControl)
        {//कन्ट्रोल भएमा मात्र कन्ट्रोल 
            velocityTime = 0;
            RaycastHit hitHeight;
            Vector3 CharColPos = (transform.forward * 1);
            if (Physics.Raycast(CharColPos, Vector3.down, out hitHeight, 500, GroundLayer))
            {
                LastGetHeight = Vector3.Distance(CharColPos, hitHeight.point);
            }
            else
            {
                LastGetHeight = 500;
            }
            ActionOnce = true;
        }
        else
        {//कन्ट्रोल छैन भने 
            velocityTime += Time.deltaTime;
            if (LastGetHeight > 10 && ActionOnce)
            {
                ActionOnce = false;
            }
        }


        // A hips bone facing upward means the body lies on its back; StandUp picks "StandBack" or
        // "StandFront" from this.
        if (_anim.GetBoneTransform(HumanBodyBones.Hips).forward.y > 0)
        {
            fallOnBack = true;
        }
        else
        {
            fallOnBack = false;
        }

        hipsSpeed = hips.GetComponent<Rigidbody>().velocity.magnitude;

        // loseOnce clears inside this block, so it runs at most once until StandUp sets loseOnce
        // true again.
        if (loseForce && loseControl && loseOnce)
        {
            GetComponent<RagdollHelper>().ragdolled = true;
            foreach (Rigidbody rb in bodyParts)
            {
                // Velocities are pushed only if velocityTime already exceeds 0.05 s at this point.
                if (velocityTime > 0.05f)
                {
                    if (_characterController.isGrounded)
                    {
                        // Example: a controller speed of 0.5 becomes 7.5 and is kept; a speed of 1
                        // becomes 15, over 10, so it is replaced with forward × 2.
                        Vector3 vv = _characterController.velocity * 15f;
                        if (vv.magnitude > 10f)
                        {
                            vv = transform.forward * 2f;
                        }
                        rb.velocity = vv;
                    }
                    else
                    {
                        // Airborne falls use the velocity sampled by SaveJumpVelocity 0.055 s
                        // after the jump started, not the current one, so the launch speed
                        // rather than the falling speed drives the ragdoll.
                        rb.velocity = _lastJumpVel * 15f;
                    }
                }
            }
            loseForce = false;
            loseOnce = false;
            _characterController.enabled = false;
            // Re-arms loseForce 0.1 s later; loseOnce stays false until StandUp.
            Invoke("LoseForce", 0.1f);
        }
        if (loseControl)
        {
            if (!loseOnce)
            {
                // Keeps the controller off for the whole episode after entry.
                _characterController.enabled = false;
            }

            // fallStarted makes the crossfade to Walk and the stop of any pending get-up happen
            // once per ragdoll episode; it is reset when control returns.
            if (!fallStarted)
            {
                fallStarted = true;
                StopCoroutine("StandUp");
                _anim.CrossFade("Walk", 0.1f);
            }

            // Once the hips are nearly still for more than 0.5 s, StandUp starts again every
            // frame. The first copy to pass its stand && standOnce check clears standOnce, so
            // copies finishing meanwhile do nothing.
            if (hipsSpeed < 2 && !died)
            {
                getUpTime += Time.deltaTime;
                if (getUpTime > 0.5f)
                {
                    stand = true;
                    StartCoroutine("StandUp");
                }
            }
            else
            {
                // Renewed motion, or death, cancels pending get-ups and re-arms standOnce.
                getUpTime = 0;
                StopCoroutine("StandUp");
                stand = false;
                standOnce = true;
            }
        }
        else
        {
            fallStarted = false;
        }

    }
    void LoseForce()
    {
        loseForce = true;
    }
    /// <summary>
    /// Random.Range with ints excludes the top, so the wait is 1 or 2 s. Nothing happens unless
    /// stand and standOnce are still both set.
    /// </summary>
    IEnumerator StandUp()
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(1, 3));
        if (stand && standOnce)
        {
            _anim.enabled = true;
            print("Stands");
            if (fallOnBack)
            {
                // Crossfades on layer 0 from normalized time 0, so the get-up clip starts from its
                // first frame.
                _anim.CrossFade("StandBack", 0.01f, 0, 0);
            }
            else
            {
                _anim.CrossFade("StandFront", 0.01f, 0, 0);
            }
            GetComponent<RagdollHelper>().ragdolled = false;
            standOnce = false;
            // loseControl stays true for another 0.1 s after the controller is re-enabled, so
            // loseOnce is cleared below before the wait, or RagdollManager would re-enter the
            // ragdoll branch in the meantime.
            loseOnce = true;
            _characterController.enabled = true;


            loseOnce = false;
            yield return new WaitForSeconds(0.1f);
            // A zero wait still yields until the next frame.
            yield return new WaitForSeconds(0);
            _characterController.enabled = true;
            stand = false;
            loseControl = false;
            loseOnce = true;
            // Clears the launch speed so a later fall from the ground does not reuse it.
            _lastJumpVel = Vector3.zero;
            yield return new WaitForSeconds(0.1f);
            // standOnce is re-armed only after another 0.1 s.
            standOnce = true;
        }
    }




    /// <summary>
    /// tap is cleared, along with any remaining queued ResetTap calls.
    /// </summary>
    public void ResetTap()
    {
        tap = 0;
        CancelInvoke("ResetTap");
    }
    /// <summary>
    /// CharacterController calls this for each collider it touches during Move; it sets VehicleHit,
    /// which Movement reads to skip gravity.
    /// </summary>
    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        if (hit.collider.tag == "Vehicle")
        {
            VehicleHit = false;
        }
        else
        {
            VehicleHit = false;
        }
    }
}
