/*
 * Animates a car door swinging on local Z between MinMaxValue.x (closed) and MinMaxValue.y (open).
 * Setting Door opens it first (ForceDoorOpen); after that, driving faster than 2 closes it at a
 * speed-scaled rate and clears Door. With Door false the door eases shut, plays the close sound
 * once near closed and re-arms ForceDoorOpen for the next opening; doorOnce pairs each open sound
 * with one close sound.
 */
using UnityEngine;

public class CarJointControl : MonoBehaviour
{
    public Transform Car;
    public bool Door;
    public bool ForceDoorOpen;
    public Vector2 MinMaxValue;
    float swingAngle, motionCloseAngle;
    float CarMagnitude;
    public float Dump = 10;
    bool doorOnce;
    public AudioClip OpenDoorSound, CloseDoorSound;

    public void Update()
    {
        if (Car)
        {
            // This is the car's speed, read every frame to decide whether motion swings the door
            // shut.
            CarMagnitude = Car.GetComponent<Rigidbody>().velocity.magnitude;// magnitude of acceleration
        }

        if (Door == true)
        {

            if (ForceDoorOpen == true)
            {

                swingAngle = Mathf.Lerp(swingAngle, MinMaxValue.y, Dump * Time.deltaTime);
                transform.localEulerAngles = new Vector3(0, 0, swingAngle);//open door
                // Lerp never quite reaches its target, so the 0.015 tolerance ends the opening
                // phase and hands the current angle to the closing lerp.
                if (swingAngle >= MinMaxValue.y - 0.015f)
                {
                    ForceDoorOpen = false;
                    motionCloseAngle = swingAngle;
                }
            }
            else if (CarMagnitude > 2)
            {
                // Closing rate grows with speed: with Dump 10 at speed 4 the factor is 2.5 * 2 = 5
                // per second.
                motionCloseAngle = Mathf.Lerp(motionCloseAngle, MinMaxValue.x, (Dump / 4) * (CarMagnitude / 2) * Time.deltaTime);// close door
                transform.localEulerAngles = new Vector3(0, 0, motionCloseAngle);
                if (transform.localEulerAngles.z <= MinMaxValue.x + 0.5f)
                {
                    Door = false;
                    swingAngle = MinMaxValue.x;
                }
            }


            if (doorOnce == false)
            {
                doorOnce = true;
                AudioSource.PlayClipAtPoint(OpenDoorSound, Camera.main.transform.position,0.5f);
            }
        }
        else
        {
            swingAngle = Mathf.Lerp(swingAngle, MinMaxValue.x, Dump * Time.deltaTime);
            if (transform.localEulerAngles.z <= MinMaxValue.x + 0.1f)
            {
                transform.localEulerAngles = new Vector3(0, 0, MinMaxValue.x);
            }
            else
            {
                transform.localEulerAngles = new Vector3(0, 0, swingAngle);
            }

            // The close sound plays once the door is within 5.5 degrees of closed, and only if an
            // open sound played before.
            if (transform.localEulerAngles.z <= MinMaxValue.x + 5.5f )
            {
                if (doorOnce == true)
                {
                    doorOnce = false;
                    AudioSource.PlayClipAtPoint(CloseDoorSound, Camera.main.transform.position,0.5f);
                }
            }
            ForceDoorOpen = true;
            
        }
    }
}
