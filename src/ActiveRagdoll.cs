/*
 * Drives a physical ragdoll to follow an animated skeleton. Each frame, every joint in playerParts
 * takes its target rotation from the targetParts transform at the same index, measured against the
 * rest rotation captured in Start, with a drive strength taken from spring. AnimationControl
 * raises or lowers spring from hip speed, height above ground and the consciousness timer, and
 * sets the animator layer weights and hip drag. A downward raycast from the hips feeds that height
 * into screaming, layer weights and drag. LateUpdate runs after Update and rewrites the head drive
 * with HeadSpring.
 */
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

public class ActiveRagdoll : MonoBehaviour
{
    float f;
    public ConfigurableJoint[] playerParts;
    public ConfigurableJoint Head;
    public Transform[] targetParts;
    /// <summary>
    /// Rest local rotations of targetParts, stored by index in Start and passed with each animated
    /// rotation to SetTargetRotationLocal, so index i must mean the same bone in both arrays.
    /// </summary>
    Quaternion[] startRots;
    public Animator _anim;
    [Range(0, 5000)]
    public float spring = 5000;
    public float IdleSpring = 15;
    public float MediumSpring = 200;
    public float MaxiumSpring = 2000;
    /// <summary>
    /// Unlike spring, this is written into the head drives without being scaled by frame time.
    /// </summary>
    float HeadSpring = 10;

    public PlayerController _player;
    public LayerMask rayMask;
    /// <summary>
    /// Distance from the hips down to the first rayMask hit, or 999 when nothing is hit within 999
    /// units.
    /// </summary>
    public float playerHeight;

    /// <summary>
    /// Weight for animator layer 1, kept in 0..1 and stepped with MoveTowards so blends change
    /// gradually.
    /// </summary>
    float duckLayer = 0;

    /// <summary>
    /// Weight for animator layer 3, also read as a state: 0.75 and above selects MaxiumSpring while
    /// moving, and below 0.25 selects idle springs while slow.
    /// </summary>
    float struggleLayer = 0;
    public bool doTeeter;
    public bool canScream = true;

    /// <summary>
    /// Seconds left before another scream may start. It only counts down while the voice is silent.
    /// </summary>
    float screamCoolDown;
    public AudioSource voice;
    public AudioClip[] screaming;
    public AudioClip[] pain;

    /// <summary>
    /// Whether joint angular motion is currently Limited, so that the Free/Limited switch is
    /// applied once per change rather than every frame.
    /// </summary>
    bool limitJoints;

    /// <summary>
    /// Counts down at 1 per second in Update. Because MoveTowards lands exactly on 0,
    /// AnimationControl's == 0 test works, and any value above 0 selects the limp branch.
    /// </summary>
    public float consciousness;
    void Start()
    {

        // The array is sized by playerParts but read from targetParts, so targetParts needs at
        // least as many entries.
        startRots = new Quaternion[playerParts.Length];

        for (int i = 0; i < playerParts.Length; i++)
        {
            startRots[i] = targetParts[i].localRotation;
        }


        // Joints start fully free and do not collide with their connected body. Interpolation
        // smooths rendering between physics steps, and continuous detection reduces fast limbs
        // passing through colliders.
        foreach (ConfigurableJoint cj in playerParts)
        {
            cj.enableCollision = false;

            cj.angularXMotion = ConfigurableJointMotion.Free;
            cj.angularYMotion = ConfigurableJointMotion.Free;
            cj.angularZMotion = ConfigurableJointMotion.Free;

            cj.GetComponent<Rigidbody>().interpolation = RigidbodyInterpolation.Interpolate;
            cj.GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.Continuous;
        }

        doTeeter = false;

        // Only the limit values are set here; they take effect once AnimationControl switches
        // motion to Limited.
        SetUpLimits();

        foreach (ConfigurableJoint cj in playerParts)
        {
            cj.gameObject.tag = "PlayerParts";
            cj.gameObject.layer = LayerMask.NameToLayer("PlayerParts");
        }


    }

    void Update()
    {
        RaycastHit RayforTeeter;

        if (Physics.Raycast(_player.hips.transform.position, Vector3.down, out RayforTeeter, 999, rayMask))
        {
            playerHeight = RayforTeeter.distance;
        }
        else
        {
            playerHeight = 999;

        }

        // With kinematic hips the drives are left as they are: spring is reset, both layer weights
        // are cleared, and layer 0 cross-fades to Pain. The check against Pain or an active
        // transition stops the fade from restarting every frame.
        if (_player.hips.isKinematic)
        {
            duckLayer = 0;
            struggleLayer = 0;
            spring = IdleSpring;


            _anim.SetFloat("Speed", 1);
            if (!_anim.GetCurrentAnimatorStateInfo(0).IsName("Pain") && !_anim.IsInTransition(0))
            {
                _anim.CrossFade("Pain", 0.2f);
            }

        }
        else
        {
            // Drive strength scales with frame time. For example, spring 2000 at a 0.02 s frame
            // writes 40.
            foreach (ConfigurableJoint cj in playerParts)
            {
                JointDrive xDrive = cj.angularXDrive;
                xDrive.positionSpring = spring * Time.deltaTime;
                cj.angularXDrive = xDrive;

                JointDrive yzDrive = cj.angularYZDrive;
                yzDrive.positionSpring = spring * Time.deltaTime;
                cj.angularYZDrive = yzDrive;
            }

            // Copies the animated pose onto the physical joints every frame.
            for (int i = 0; i < playerParts.Length; i++)
            {
                Quaternion keyFrameRot = targetParts[i].localRotation;
                playerParts[i].SetTargetRotationLocal(keyFrameRot, startRots[i]);
            }

            // Runs only while the hips are simulated, so the consciousness logic is frozen during
            // the kinematic branch.
            AnimationControl();
        }

        if (voice && canScream)
        {
            if (!voice.isPlaying)
            {
                // Drains at 1 per second, but only while nothing is playing, so a long clip delays
                // the next scream.
                screamCoolDown = Mathf.MoveTowards(screamCoolDown, 0, 1 * Time.deltaTime);
            }



            // A scream needs height above 10, the cooldown at exactly 0 (MoveTowards reaches it
            // exactly), and dynamic hips.
            if (playerHeight > 10f && screamCoolDown == 0 && !_player.hips.isKinematic)
            {
                if (!voice.isPlaying)
                {
                    // The integer overload of Random.Range returns 0, 1 or 2, so the cooldown is a
                    // whole number of seconds, possibly 0.
                    screamCoolDown = Random.Range(0, 3);
                    voice.clip = screaming[Random.Range(0, screaming.Length)];
                    voice.volume = 0.4f;
                    voice.Play();
                }
                
            }

        }


        if (_player)
        {
            consciousness = Mathf.MoveTowards(consciousness, 0, 1f * Time.deltaTime);
        }
        else
        {
            consciousness = 3;
        }






    }

    public void LateUpdate()
    {

        // Runs after Update, so the head ends each frame with the unscaled HeadSpring, whatever
        // else wrote the head drive earlier.
        JointDrive xDrive = Head.angularXDrive;
        xDrive.positionSpring = HeadSpring;
        Head.angularXDrive = xDrive;

        JointDrive yzDrive = Head.angularYZDrive;
        yzDrive.positionSpring = HeadSpring;
        Head.angularYZDrive = yzDrive;


    }

    void AnimationControl()
    {
        //Ragdoll
        if (_anim.GetCurrentAnimatorStateInfo(5).IsTag("Ragdoll"))
        {
            spring += 1000 * Time.deltaTime;
        }

        // Zero is the active state: spring follows motion. Any value above zero falls to the limp
        // branch further down.
        if (consciousness == 0)
        {
            // Returning to active frees joint motion once, so the limits set by the limp branch
            // stop applying.
            if (limitJoints)
            {
                foreach (ConfigurableJoint cj in playerParts)
                {
                    cj.angularXMotion = ConfigurableJointMotion.Free;
                    cj.angularYMotion = ConfigurableJointMotion.Free;
                    cj.angularZMotion = ConfigurableJointMotion.Free;
                }

                limitJoints = false;
            }


            // One-shot request, cleared here. A 1 in 3 roll picks Teeter and otherwise Teeter2,
            // and spring jumps to 1000 to drive the pose.
            if (doTeeter)
            {
                doTeeter = false;
                if (Random.Range(0, 3) == 0)
                {
                    _anim.CrossFade("Teeter", 0.2f);
                }
                else
                {
                    _anim.CrossFade("Teeter2", 0.2f);
                }

                spring = 1000f;
            }

            // Above 2 m/s the target is MaxiumSpring while struggling hard, or MediumSpring
            // otherwise. Lerp with t = rate × deltaTime closes a fixed share of the gap each
            // frame, so it eases in rather than arriving exactly. HeadSpring trails spring.
            if (_player.hips.velocity.magnitude > 2f)
            {
                if (struggleLayer >= 0.75f)
                {
                    spring = Mathf.Lerp(spring, MaxiumSpring, 7 * Time.deltaTime);

                }
                else
                {
                    spring = Mathf.Lerp(spring, MediumSpring, 5 * Time.deltaTime);
                }

                HeadSpring = Mathf.Lerp(HeadSpring, spring, 8 * Time.deltaTime);
            }
            else
            {
                if (struggleLayer < 0.25f)
                {
                    // Near standstill the target is two thirds of IdleSpring; with the default 15
                    // that is 10.
                    if (_player.hips.velocity.magnitude < 0.25f)
                    {
                        spring = Mathf.Lerp(spring, IdleSpring / 1.5f, 8 * Time.deltaTime);
                    }
                    else
                    {
                        spring = Mathf.Lerp(spring, IdleSpring, 8 * Time.deltaTime);
                    }

                    // Head stiffness creeps toward 50 at only 1 per second, so recovery is slow.
                    HeadSpring = Mathf.MoveTowards(HeadSpring, 50f, 1 * Time.deltaTime);


                }
                else
                {
                    // A struggle weight of 0.25 or more keeps a moderate 300 even when slow.
                    spring = Mathf.Lerp(spring, 300, 4 * Time.deltaTime);
                }
            }

            // Above 5 m/s, layer 2 is forced to NoAction. The check against the state and any
            // transition prevents restarting the fade each frame.
            if (_player.hips.GetComponent<Rigidbody>().velocity.magnitude > 5)
            {
                if (!_anim.GetCurrentAnimatorStateInfo(2).IsName("NoAction") && !_anim.IsInTransition(2))
                {
                    _anim.CrossFade("NoAction", 0.1f);
                }

                

                // High falls raise the struggle weight, and low fast motion raises the duck weight
                // three times faster.
                if (playerHeight > 5)
                {
                    duckLayer = Mathf.MoveTowards(duckLayer, 0, 1f * Time.deltaTime);
                    struggleLayer = Mathf.MoveTowards(struggleLayer, 1, 1f * Time.deltaTime);
                }
                else
                {
                    duckLayer = Mathf.MoveTowards(duckLayer, 1, 3f * Time.deltaTime);
                    struggleLayer = Mathf.MoveTowards(struggleLayer, 0, 3f * Time.deltaTime);
                }






            }
            else
            {
                // Slow but high (above 3) builds struggle at half speed. Near the ground both
                // weights fade.
                if (playerHeight > 3)
                {
                    duckLayer = Mathf.MoveTowards(duckLayer, 0, 1f * Time.deltaTime);
                    struggleLayer = Mathf.MoveTowards(struggleLayer, 1, 0.5f * Time.deltaTime);
                }
                else
                {
                    duckLayer = Mathf.MoveTowards(duckLayer, 0, 0.25f * Time.deltaTime);
                    struggleLayer = Mathf.MoveTowards(struggleLayer, 0, 3f * Time.deltaTime);
                }

                
            }

            // Extra drag applies only below 200 units of height and above 80 m/s. Every other case
            // uses 0.1.
            if (playerHeight < 200)
            {
                if (_player.hips.velocity.magnitude > 80f)
                {
                    _player.hips.drag = 2;
                }
                else
                {
                    _player.hips.drag = 0.1f;
                }
            }
            else
            {
                _player.hips.drag = 0.1f;
            }

        }
        else
        {
            // Limp branch: hip drag is cleared, both layers fade, and spring falls at 5000 per
            // second to zero, with the head following.
            f = 0f;
            _player.hips.drag = 0;
            duckLayer = Mathf.MoveTowards(duckLayer, 0, 0.25f * Time.deltaTime);
            struggleLayer = Mathf.MoveTowards(struggleLayer, 0, 5f * Time.deltaTime);
            if (spring > 0)
            {
                spring = Mathf.MoveTowards(spring, 0, 5000f * Time.deltaTime);
                HeadSpring = spring;
            }

            // Motion is switched to Limited once, which is when the SetUpLimits values take
            // effect.
            if (!limitJoints)
            {
                foreach (ConfigurableJoint cj in playerParts)
                {
                    cj.angularXMotion = ConfigurableJointMotion.Limited;
                    cj.angularYMotion = ConfigurableJointMotion.Limited;
                    cj.angularZMotion = ConfigurableJointMotion.Limited;
                }

                limitJoints = true;
            }

            // Speed is set near zero instead of zero.
            _anim.SetFloat("Speed", 0.01f);

            if (voice)
            {
                // The voice fades at 1 volume unit per second, so from the scream volume of 0.4 it
                // goes silent in 0.4 s.
                voice.volume = Mathf.MoveTowards(voice.volume, 0, 1 * Time.deltaTime);
            }
        }

        // Head drive written here as well as in LateUpdate; the LateUpdate write is what remains.
        JointDrive xDrive = Head.angularXDrive;
        xDrive.positionSpring = HeadSpring;
        Head.angularXDrive = xDrive;

        JointDrive yzDrive = Head.angularYZDrive;
        yzDrive.positionSpring = HeadSpring;
        Head.angularYZDrive = yzDrive;


        _anim.SetLayerWeight(1, duckLayer);
        _anim.SetLayerWeight(3, struggleLayer);

        // Dot product of the hip forward axis with world up, from -1 (facing down) to 1 (facing
        // up). DirVel is smoothed toward it at rate 3.
        float vertical = Vector3.Dot(_player.hips.transform.forward, Vector3.up);

        _anim.SetFloat("DirVel", Mathf.Lerp(_anim.GetFloat("DirVel"), vertical, 3 * Time.deltaTime));



    }

    /// <summary>
    /// Limits are chosen by joint name and the checks are not exclusive. A name containing
    /// "ForeArm" also contains "Arm", so the arm limits are written first and then overwritten by
    /// the forearm block.
    /// </summary>
    void SetUpLimits()
    {
        foreach (ConfigurableJoint cj in playerParts)
        {
            if (cj.name.Contains("UpLeg"))
            {

                var lowXLimit = cj.lowAngularXLimit;
                lowXLimit.limit = -70;
                cj.lowAngularXLimit = lowXLimit;

                var highXLimit = cj.highAngularXLimit;
                highXLimit.limit = 45;
                cj.highAngularXLimit = highXLimit;

                var yLimit = cj.angularYLimit;
                yLimit.limit = 25;
                cj.angularYLimit = yLimit;

                var zLimit = cj.angularZLimit;
                zLimit.limit = 30;
                cj.angularZLimit = zLimit;


            }

            if (cj.name.Contains("LeftLeg") || cj.name.Contains("RightLeg"))
            {

                var lowXLimit = cj.lowAngularXLimit;
                lowXLimit.limit = -5;
                cj.lowAngularXLimit = lowXLimit;

                var highXLimit = cj.highAngularXLimit;
                highXLimit.limit = 70;
                cj.highAngularXLimit = highXLimit;

                var yLimit = cj.angularYLimit;
                yLimit.limit = 0f;
                cj.angularYLimit = yLimit;

                var zLimit = cj.angularZLimit;
                zLimit.limit = 5;
                cj.angularZLimit = zLimit;

            }


            // The spine is matched by exact name, unlike the substring checks.
            if (cj.name == "mixamorig:Spine")
            {
                var lowXLimit = cj.lowAngularXLimit;
                lowXLimit.limit = -70;
                cj.lowAngularXLimit = lowXLimit;

                var highXLimit = cj.highAngularXLimit;
                highXLimit.limit = 25;
                cj.highAngularXLimit = highXLimit;

                var yLimit = cj.angularYLimit;
                yLimit.limit = 25f;
                cj.angularYLimit = yLimit;

                var zLimit = cj.angularZLimit;
                zLimit.limit = 25f;
                cj.angularZLimit = zLimit;
            }

            if (cj.name.Contains("Arm"))
            {
                var lowXLimit = cj.lowAngularXLimit;
                lowXLimit.limit = -45;
                cj.lowAngularXLimit = lowXLimit;

                var highXLimit = cj.highAngularXLimit;
                highXLimit.limit = 90;
                cj.highAngularXLimit = highXLimit;

                var yLimit = cj.angularYLimit;
                yLimit.limit = 45;
                cj.angularYLimit = yLimit;

                var zLimit = cj.angularZLimit;
                zLimit.limit = 45;
                cj.angularZLimit = zLimit;
            }
            if (cj.name.Contains("ForeArm"))
            {
                var lowXLimit = cj.lowAngularXLimit;
                lowXLimit.limit = -80;
                cj.lowAngularXLimit = lowXLimit;

                var highXLimit = cj.highAngularXLimit;
                highXLimit.limit = 10;
                cj.highAngularXLimit = highXLimit;

                var yLimit = cj.angularYLimit;
                yLimit.limit = 10;
                cj.angularYLimit = yLimit;

                var zLimit = cj.angularZLimit;
                zLimit.limit = 10;
                cj.angularZLimit = zLimit;
            }

            // A Y limit of 0 locks head twist once motion is Limited.
            if (cj.name.Contains("Head"))
            {
                var lowXLimit = cj.lowAngularXLimit;
                lowXLimit.limit = -30;
                cj.lowAngularXLimit = lowXLimit;

                var highXLimit = cj.highAngularXLimit;
                highXLimit.limit = 30;
                cj.highAngularXLimit = highXLimit;

                var yLimit = cj.angularYLimit;
                yLimit.limit = 0;
                cj.angularYLimit = yLimit;

                var zLimit = cj.angularZLimit;
                zLimit.limit = 30;
                cj.angularZLimit = zLimit;
            }
        }
    }
}
