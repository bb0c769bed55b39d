/*
 * Drives a character getting into, sitting in and leaving a nearby car, through a per-frame state
 * machine in the status field. Each frame Update runs three steps in order. GetNearbyVehicles
 * picks the closest car within MinimumDistance into carSetup.car. GetIntoCar advances status
 * through Null, GoNear, Animation, Sit and Drive, and also handles exit, dive and door animations.
 * UIControl fades the enter button and reads the F button to start entering (isDriving = true) or
 * to call GetOutOfCar. OnAnimatorIK pins the left hand to the car while driving. A fast or
 * airborne exit dives out and ragdolls through Ragdolll after a delay.
 */
using System.Collections.Generic;
using UnityEngine;
public class PlayerVehicle : MonoBehaviour
{
    [Header("Nearby Vehicles")]

    public bool isDriving;
    /// <summary>
    /// Stays Null until isDriving is set with a car selected. It is put back to Null when the
    /// character walks too far away or exits.
    /// </summary>
    public GetIntoStatus status;
    public VehicleType vehicleType;

    public LayerMask VehicleLayer;
    [Space]

    public Vector2 SmoothPosRot;

    public CarDriving carSetup;

    [Space]
    public RFadeCanvas CarEnterButton;
    public float MinimumDistance = 2f;


    /// <summary>
    /// Eased toward 0.85 while the animator is in a state tagged CarIK and toward 0 otherwise, so
    /// the hand grip blends in and out.
    /// </summary>
    private float leftHandWeight;
    /// <summary>
    /// Time spent in the dive animation; the body push in GetIntoCar only happens while this is
    /// between 0.7 and 0.95 seconds.
    /// </summary>
    private float rgTimer;
    /// <summary>
    /// Set while status is not Drive so that the start-up in Drive runs a single time per entry.
    /// </summary>
    private bool carEnterOnce;


    // Use this for initialization
    void Start()
    {

    }
    /// <summary>
    /// The position weight reaches at most 0.85 and the rotation weight half of that.
    /// </summary>
    void OnAnimatorIK()
    {
        if (isDriving)
        {
            if (vehicleType == VehicleType.Car)
            {
                if (carSetup.car != null)
                {
                    carSetup._anim.SetIKPositionWeight(AvatarIKGoal.LeftHand, leftHandWeight);
                    carSetup._anim.SetIKPosition(AvatarIKGoal.LeftHand, carSetup.car.LeftHand.position);

                    carSetup._anim.SetIKRotationWeight(AvatarIKGoal.LeftHand, leftHandWeight / 2);
                    carSetup._anim.SetIKRotation(AvatarIKGoal.LeftHand, carSetup.car.LeftHand.rotation);

                    if (!carSetup._anim.GetCurrentAnimatorStateInfo(0).IsTag("CarIK"))
                    {
                        // The grip fades out at rate 4 but blends in more slowly at rate 2.5.
                        leftHandWeight = Mathf.Lerp(leftHandWeight, 0, 4f * Time.deltaTime);
                    }
                    else
                    {
                        leftHandWeight = Mathf.Lerp(leftHandWeight, 0.85f, 2.5f * Time.deltaTime);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The order matters: the car chosen by GetNearbyVehicles this frame is the one GetIntoCar and
    /// UIControl act on.
    /// </summary>
    private void Update()
    {
        GetNearbyVehicles();

        GetIntoCar();
        UIControl();
    }

    private void UIControl()
    {
        if (vehicleType == VehicleType.Car && carSetup.car != null)
        {
            // Within 0.8 units of the car's CarNear point, Fade is cleared; farther away, or with
            // no car, it is set.
            if (Vector3.Distance(carSetup.car.CarNear.position, transform.position) < 0.8f)
            {
                CarEnterButton.Fade = false;
            }
            else
            {
                CarEnterButton.Fade = true;
            }
        }
        else
        {
            CarEnterButton.Fade = true;
        }


        if (CnControls.CnInputManager.GetButtonDown("F"))
        {
            if (vehicleType == VehicleType.Car)
            {
                if (carSetup.car != null)
                {
                    if (!isDriving)
                    {
                        // Entering also needs the 0.8 unit range and a current animator state
                        // tagged Walk. Setting isDriving only starts the sequence; GetIntoCar
                        // moves status from Null to GoNear on the next pass.
                        if (Vector3.Distance(carSetup.car.CarNear.position, transform.position) < 0.8f)
                        {
                            if (carSetup._anim.GetCurrentAnimatorStateInfo(0).IsTag("Walk"))
                            {
                                isDriving = true;
                            }
                        }
                    }
                    else
                    {
                        if (status == GetIntoStatus.Drive)
                        {
                            // An exit is only accepted after 1.5 seconds in Drive, so a second
                            // press of F right after sitting is ignored.
                            if (carExitTimer > 1.5f)
                            {
                                GetOutOfCar();
                            }
                        }
                    }
                }
            }
        }
    }


    private void GetIntoCar()
    {
        if (status != GetIntoStatus.Null && vehicleType == VehicleType.Car && carSetup.car != null)
        {
            // If the car explodes at any stage after entering starts, the character is killed
            // outright.
            if (carSetup.car.GetComponent<CarImpact>().Explode)
            {
                GetComponent<PlayerController>().Health = 0;
                GetComponent<PlayerController>().died = true;
            }
        }



        if (carSetup._anim.GetCurrentAnimatorStateInfo(0).IsName(carSetup.ExitAnimation))
        {
            if (carSetup.car)
            {
                // The target keeps the character's own height and takes only the exit point's X
                // and Z, so the Lerp moves it across the ground.
                Vector3 pos = new Vector3(carSetup.car.CarExitPos.position.x, transform.position.y, carSetup.car.CarExitPos.position.z);

                // The rate is (x + x) / 1.2 of SmoothPosRot: with x = 3 this is 5 per second,
                // times the frame time.
                transform.position = Vector3.Lerp(transform.position, pos, ((SmoothPosRot.x + SmoothPosRot.x) / 1.2f) * Time.deltaTime);

                transform.rotation = Quaternion.Lerp(transform.rotation, carSetup.car.CarExitPos.rotation, SmoothPosRot.y * Time.deltaTime);

                foreach (WheelCollider w in carSetup.car.wheels)
                {
                    // While the exit animation plays, every wheel is braked hard so the car stays
                    // still as the character climbs out.
                    w.brakeTorque = 100000;
                }
            }
        }






        if (carSetup._anim.GetCurrentAnimatorStateInfo(0).IsName(carSetup.DiveAnimation) && carSetup.car)
        {
            rgTimer += Time.deltaTime;

            // For a quarter second of the dive, the hips turn away from the car's right side and
            // slightly forward. The character slides 1.5 units per second toward the car's left,
            // and every body part gets a leftward velocity of 5 and a spin.
            if (rgTimer > 0.7f && rgTimer < 0.95f)
            {
                GetComponent<PlayerController>().hips.rotation = Quaternion.LookRotation(-carSetup.car.transform.right * 4f + carSetup.car.transform.forward * 3f);

                transform.position = transform.position + -carSetup.car.transform.right * 1.5f * Time.deltaTime;

                foreach (Rigidbody item in GetComponent<PlayerController>().bodyParts)
                {
                    item.velocity = -carSetup.car.transform.right * 5f;

                    item.AddTorque(carSetup.car.transform.right * 35f, ForceMode.VelocityChange);
                }
            }
        }
        else
        {
            // Resetting here restarts the dive window for the next dive.
            rgTimer = 0;
        }










        if (vehicleType == VehicleType.Car && isDriving)
        {
            if (carSetup.car != null)
            {
                if (status != GetIntoStatus.Null && status != GetIntoStatus.Drive)
                {
                    // During the walk-up, the animation and the sit-down, the car is held braked
                    // so it cannot roll.
                    foreach (WheelCollider w in carSetup.car.wheels)
                    {
                        w.brakeTorque = 100000;
                    }
                }
            }
        }




        if (carSetup.car != null)
        {
            // The car counts as grounded if any of its first four wheels touches ground, so the
            // wheels array needs at least four entries. GetOutOfCar reads this value to choose
            // between a normal exit and a dive.
            if (carSetup.car.wheels[0].isGrounded || carSetup.car.wheels[1].isGrounded || carSetup.car.wheels[2].isGrounded || carSetup.car.wheels[3].isGrounded)
            {
                carSetup.isGrounded = true;
            }
            else
            {
                carSetup.isGrounded = false;
            }
        }
        else
        {
            carSetup.isGrounded = false;
        }

        if (carSetup._anim.GetCurrentAnimatorStateInfo(0).IsName(carSetup.ExitCloseAnimation))
        {
            if (carSetup.car)
            {
                // The ExitCloseAnimation state closes the door.
                carSetup.car.door.Door = false;
            }
        }







        if (vehicleType == VehicleType.Car && isDriving)
        {
            if (carSetup.car != null)
            {
                // Leaving MinimumDistance of the CarNear point during entry cancels it and clears
                // the selected car. That undoes the isDriving set by UIControl.
                if (Vector3.Distance(carSetup.car.CarNear.position, transform.position) < MinimumDistance)
                {
                    if (status == GetIntoStatus.Null)
                    {
                        status = GetIntoStatus.GoNear;
                    }
                }
                else
                {
                    isDriving = false;
                    carSetup.car = null;
                    status = GetIntoStatus.Null;
                }




                if (status == GetIntoStatus.GoNear)
                {
                    // Walks the character onto the CarNear point at ground height with the same
                    // smoothing as the exit; within 0.15 units it moves on to Animation.
                    Vector3 pos = new Vector3(carSetup.car.CarNear.position.x, transform.position.y, carSetup.car.CarNear.position.z);

                    transform.position = Vector3.Lerp(transform.position, pos, ((SmoothPosRot.x + SmoothPosRot.x) / 1.2f) * Time.deltaTime);

                    transform.rotation = Quaternion.Lerp(transform.rotation, carSetup.car.CarNear.rotation, SmoothPosRot.y * Time.deltaTime);


                    if (Vector3.Distance(transform.position, pos) <= 0.15f)
                    {
                        status = GetIntoStatus.Animation;
                    }
                }


                if (status == GetIntoStatus.Animation)
                {
                    // An open door plays EnterDirectlyAnimation. A closed one is opened here and
                    // plays EnterAnimation. Either way the state moves to Sit in the same frame,
                    // so the crossfade is issued only once.
                    if (carSetup.car.door.Door)
                    {
                        carSetup._anim.CrossFade(carSetup.EnterDirectlyAnimation, carSetup.AnimSmooth);
                    }
                    else
                    {
                        carSetup.car.door.Door = true;
                        carSetup._anim.CrossFade(carSetup.EnterAnimation, carSetup.AnimSmooth);
                    }



                    status = GetIntoStatus.Sit;
                }


                if (status == GetIntoStatus.Sit)
                {
                    // Turning off the CharacterController stops it from pushing the character
                    // while it is placed and parented to the seat.
                    transform.GetComponent<CharacterController>().enabled = false;
                    transform.GetComponent<PlayerController>().isUsingVehicle = true;

                    // The SitAnimation string is matched as either a state tag or a state name.
                    if (carSetup._anim.GetCurrentAnimatorStateInfo(0).IsTag(carSetup.SitAnimation) || carSetup._anim.GetCurrentAnimatorStateInfo(0).IsName(carSetup.SitAnimation))
                    {
                        transform.SetParent(carSetup.car.SitPos.transform);

                        transform.localPosition = Vector3.Lerp(transform.localPosition, Vector3.zero, SmoothPosRot.x * Time.deltaTime);
                        transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.identity, SmoothPosRot.y * Time.deltaTime);

                        // Once within 0.15 units of SitPos, the character snaps exactly onto the
                        // seat and driving begins.
                        if (Vector3.Distance(transform.position, carSetup.car.SitPos.position) <= 0.15f)
                        {
                            status = GetIntoStatus.Drive;

                            transform.localPosition = Vector3.zero;
                            transform.localEulerAngles = Vector3.zero;
                        }
                    }
                }


                if (status == GetIntoStatus.Drive)
                {
                    // The character is re-pinned to the seat every frame in Drive so animation or
                    // physics cannot drift it.
                    transform.localPosition = Vector3.zero;
                    transform.localEulerAngles = Vector3.zero;


                    carActiveTimer += Time.deltaTime;
                    carExitTimer += Time.deltaTime;

                    // After 0.725 seconds the door closes. At 1.75 seconds the brakes are
                    // released, the start sound plays and the car's components are enabled, once
                    // per entry through carEnterOnce.
                    if (carActiveTimer > 0.725f)
                    {
                        carSetup.car.door.Door = false;
                    }
                    if (carActiveTimer > 1.75f)
                    {
                        if (carEnterOnce)
                        {
                            carSetup.car.door.Door = false;
                            carEnterOnce = false;

                            foreach (WheelCollider w in carSetup.car.wheels)
                            {
                                w.brakeTorque = 0;
                            }

                            AudioSource.PlayClipAtPoint(carSetup.car.CarStartSound, carSetup.car.transform.position, 0.3f);

                            carSetup.car.EnableCarComponents();
                        }
                    }
                }
                else
                {
                    // Any state other than Drive resets both timers and re-arms the one-time
                    // start-up.
                    carActiveTimer = 0;
                    carEnterOnce = true;
                    carExitTimer = 0;
                }
            }
        }
    }
    private float carActiveTimer;
    private float carExitTimer;

    private void GetOutOfCar()
    {
        if (isDriving)
        {
            status = GetIntoStatus.Null;
            isDriving = false;
            carSetup.car.door.Door = true;

            // Below a speed of 15 with a wheel on the ground, the character leaves normally: it is
            // unparented, its CharacterController is re-enabled, it plays the exit animation and
            // the car shuts down at once.
            if (carSetup.car.currentSpeed < 15 && carSetup.isGrounded)
            {
                transform.GetComponent<CharacterController>().enabled = true;
                transform.SetParent(null);
                transform.GetComponent<PlayerController>().isUsingVehicle = false;
                carSetup._anim.CrossFade(carSetup.ExitAnimation, carSetup.AnimSmooth);

                carSetup.car.DisableCarComponents();

                AudioSource.PlayClipAtPoint(carSetup.car.CarStopSound, carSetup.car.transform.position, 0.35f);
            }
            else
            {
                // Otherwise the character is moved to DivePos and both animators cross-fade into
                // the dive. Ragdolll runs 0.75 seconds later, and the car's components are
                // disabled after 2 seconds.
                transform.position = carSetup.car.DivePos.position;

                Invoke("Ragdolll", 0.75f);

                carSetup._anim.CrossFade(carSetup.DiveAnimation, 0.025f);

                GetComponent<PlayerController>().ragdollActive._anim.CrossFade(carSetup.DiveAnimation, 0.001f);

                carSetup.car.Invoke("DisableCarComponents", 2);
            }
        }
    }
    /// <summary>
    /// Called by Invoke from GetOutOfCar. It detaches the character, hands it to the ragdoll by
    /// setting loseControl, and throws the hips to the car's left with velocity 5 and a spin about
    /// the car's right axis.
    /// </summary>
    void Ragdolll()
    {
        transform.SetParent(null);
        transform.GetComponent<PlayerController>().isUsingVehicle = false;
        GetComponent<PlayerController>().loseControl = true;

        transform.GetComponent<PlayerController>().hips.velocity = -carSetup.car.transform.right * 5f;

        transform.GetComponent<PlayerController>().hips.AddTorque(carSetup.car.transform.right * 35f, ForceMode.VelocityChange);

        CancelInvoke("Ragdolll");
    }

    private void GetNearbyVehicles()
    {
        // While seated, diving or exiting, collisions between the Player and PlayerParts layers
        // and the Vehicle layer are turned off. These are global layer settings, so they affect
        // every object on those layers.
        if (isDriving || carSetup._anim.GetCurrentAnimatorStateInfo(0).IsName(carSetup.DiveAnimation) || carSetup._anim.GetNextAnimatorStateInfo(0).IsName(carSetup.DiveAnimation) || carSetup._anim.GetCurrentAnimatorStateInfo(0).IsName(carSetup.ExitAnimation) || carSetup._anim.GetNextAnimatorStateInfo(0).IsName(carSetup.ExitAnimation))
        {
            Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Vehicle"), true);
            Physics.IgnoreLayerCollision(LayerMask.NameToLayer("PlayerParts"), LayerMask.NameToLayer("Vehicle"), true);
        }
        else
        {
            Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Vehicle"), false);
            Physics.IgnoreLayerCollision(LayerMask.NameToLayer("PlayerParts"), LayerMask.NameToLayer("Vehicle"), false);
        }



        //return: sitting vehicle
        if (isDriving)
        {
            // The selection is left alone while seated, so the car in use stays in carSetup.car.
            return;
        }



        if (carSetup.car != null)
        {
            if (Vector3.Distance(transform.position, carSetup.car.transform.position) >= MinimumDistance)
            {
                carSetup.car = null;
            }
            carSetup.car = null;
        }



        // Only colliders on VehicleLayer whose root is tagged Vehicle are candidates. Distances
        // are measured from each root and rounded to whole units.
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, MinimumDistance, VehicleLayer);
        List<Collider> _nearestObj = new List<Collider>(2);
        List<int> Distances = new List<int>(2);

        foreach (var hitCollider in hitColliders)
        {
            if (hitCollider.transform.root.tag == "Vehicle")
            {
                int Distance = Mathf.RoundToInt((hitCollider.transform.root.position - transform.position).magnitude);

                Distances.Add(Distance);
                _nearestObj.Add(hitCollider);
            }
        }
        if (_nearestObj.Count > 0)
        {
            // IndexOf returns the first of equal minima. Because distances are rounded, 0.6 and
            // 1.4 both become 1, and whichever collider came first wins.
            var index = Distances.IndexOf(Mathf.Min(Distances.ToArray()));
            var objInVisualRange = _nearestObj[index].transform.root;

            // A candidate without a CarComponents root is not selected, and vehicleType falls back
            // to Null below.
            if (objInVisualRange.GetComponent<CarComponents>() != null)
            {
                carSetup.car = objInVisualRange.GetComponent<CarComponents>();
                vehicleType = VehicleType.Car;
            }
        }


        if (carSetup.car == null)
        {
            vehicleType = VehicleType.Null;
        }
    }





    [System.Serializable]
    public class CarDriving
    {
        public CarComponents car;
        public Animator _anim;

        //Animations
        public string EnterAnimation;
        public string EnterDirectlyAnimation;
        public string ExitAnimation;
        public string ExitCloseAnimation;
        public string DiveAnimation;
        public string SitAnimation;
        public float AnimSmooth = 0.1f;
        public bool isGrounded;
    }




    /// <summary>
    /// Entry stages in the order GetIntoCar advances them; Null means not entering or seated.
    /// </summary>
    public enum GetIntoStatus
    {
        Null,
        GoNear,
        Animation,
        Sit,
        Drive
    }

    public enum VehicleType
    {
        Null,
        Car,
        Bike,
        JetPack
    }
}
