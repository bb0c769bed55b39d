/*
 * Turns button input into smoothed steering and throttle values and feeds them to CarController
 * while it is enabled. While it is disabled, engine audio and horn fade out, and the wheels are
 * clamped with brake torque once the car has stopped. EnableCarComponents and DisableCarComponents
 * switch the controller, car audio and body sleep state. The Light button toggles the lights
 * whether or not the car is enabled.
 */
using UnityEngine;
using CnControls;

public class CarComponents : MonoBehaviour
{
    public UnityStandardAssets.Vehicles.Car.CarController car;
    public CarJointControl door;
    public Transform CarNear;
    public UnityStandardAssets.Vehicles.Car.BrakeLight brakeLights;
    public Transform CarExitPos;
    public Transform DivePos;
    public Transform SitPos;
    public Transform LeftHand;
    public AudioClip CarStartSound;
    public AudioClip CarStopSound;
    public GameObject Lights;
    bool lights;
    public AudioSource Horn;
    public WheelCollider[] wheels;

    public float currentSpeed;

    public float CarVelocity;

    float h;
    float v;

    public float carHealth = 100;

    // Start is called before the first frame update
    void Start()
    {
        // The body sleeps at start so a parked car stays put until EnableCarComponents wakes it.
        GetComponent<Rigidbody>().Sleep();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetButtonDown("Light"))
        {
            lights = !lights;
        }

        CarVelocity = GetComponent<Rigidbody>().velocity.magnitude;

        Lights.SetActive(lights);

        if (car.enabled)
        {
            // Input ramps at 5 per second, reaching full value in 0.2 s. W wins over S when both
            // are held, and D likewise wins over A.
            if (CnInputManager.GetButton("W") || CnInputManager.GetButton("S"))
            {
                if (CnInputManager.GetButton("W"))
                {
                    v = Mathf.MoveTowards(v, 1f, 5 * Time.deltaTime);
                }
                else if (CnInputManager.GetButton("S"))
                {
                    v = Mathf.MoveTowards(v, -1f, 5 * Time.deltaTime);
                }
            }
            else
            {
                v = Mathf.MoveTowards(v, 0, 5 * Time.deltaTime);
            }

            if (CnInputManager.GetButton("A") || CnInputManager.GetButton("D"))
            {
                if (CnInputManager.GetButton("D"))
                {
                    h = Mathf.MoveTowards(h, 1f, 5 * Time.deltaTime);
                }
                else if (CnInputManager.GetButton("A"))
                {
                    h = Mathf.MoveTowards(h, -1f, 5 * Time.deltaTime);
                }
            }
            else
            {
                h = Mathf.MoveTowards(h, 0, 5 * Time.deltaTime);
            }


            currentSpeed = car.CurrentSpeed;

            // v is passed twice, once for each pedal argument, and the Jump button is passed as
            // the last argument.
            car.Move(h, v, v, 0, CnInputManager.GetButton("Jump"));

            if (GetComponent<AudioSource>() != null)
            {
                GetComponent<AudioSource>().enabled = true;
            }

            // The horn fades back in while driving.
            Horn.volume = Mathf.Lerp(Horn.volume, 1, 4 * Time.deltaTime);
            Horn.enabled = true;

            // GetButtonDown together with the isPlaying check plays at most one honk per press.
            if (CnInputManager.GetButtonDown("H") && !Horn.isPlaying && Horn.enabled)
            {
                Horn.Play();
            }
        }
        else
        {
            currentSpeed = 0;
            if (GetComponent<AudioSource>() != null)
            {
                // The engine source fades at rate 4 and is disabled below 0.1 volume. The driving
                // branch re-enables it but does not restore its volume.
                GetComponent<AudioSource>().volume = Mathf.Lerp(GetComponent<AudioSource>().volume, 0, 4 * Time.deltaTime);

                if (GetComponent<AudioSource>().volume < 0.1f)
                {
                    GetComponent<AudioSource>().enabled = false;
                }
            }

            Horn.volume = Mathf.Lerp(Horn.volume, 0, 4 * Time.deltaTime);

            if (Horn.volume < 0.05f)
            {
                Horn.enabled = false;
            }

        }

        foreach (WheelCollider wc in wheels)
        {
            // Heavy brake torque is applied only once the car is disabled and nearly motionless.
            // Only EnableCarComponents releases it.
            if (!car.enabled && wc.rpm < 2f && CarVelocity < 0.05f)
            {
                wc.brakeTorque = 10000;
            }
        }

        // Brake lights update from input every frame, even while the car is disabled.
        brakeLights.UpdateLights(CnInputManager.GetAxis("Vertical"), CnInputManager.GetButton("Jump"));
    }

    public void EnableCarComponents()
    {

        GetComponent<Rigidbody>().WakeUp();

        gameObject.GetComponent<UnityStandardAssets.Vehicles.Car.CarController>().enabled = true;

        gameObject.GetComponent<UnityStandardAssets.Vehicles.Car.CarAudio>().enabled = true;


        // Releases the parking brake applied in Update.
        foreach (WheelCollider wc in wheels)
        {
            wc.brakeTorque = 0;
        }
    }

    public void DisableCarComponents()
    {

        // Brakes are not set here; Update applies them once the car has come to rest.
        GetComponent<Rigidbody>().Sleep();

        gameObject.GetComponent<UnityStandardAssets.Vehicles.Car.CarController>().enabled = false;

        gameObject.GetComponent<UnityStandardAssets.Vehicles.Car.CarAudio>().enabled = false;

    }
}
