/*
 * Chase camera for a bike. FixedUpdate records the bike's yaw, adds pointer or touch input to
 * targetHeight and widens the field of view with speed. LateUpdate then eases the camera yaw
 * toward that yaw plus targetHeight, eases the height separately, places the camera behind the
 * bike and aims it at the bike. targetHeight is used as a yaw offset in degrees, kept within
 * -180..180. OnEnable caches the root Rigidbody, so bike must be assigned before the component is
 * enabled.
 */
using UnityEngine;

public class BikeCamera : MonoBehaviour
{
    public float distance = 6.4f;
    public float height = 1.4f;
    public float rotationDamping = 3.0f;
    public float heightDamping = 2.0f;
    public float zoom = 0.5f;
    public Transform bike;
    public GameObject camerai;
    public float DefaultFOV = 60.0f;
    public float targetHeight;
    public Vector2 Offset;
    public bool rotate;
    Vector3 rotationVector;
    public Rigidbody bikeRigid;

    void OnEnable()
    {
        bikeRigid = bike.root.GetComponent<Rigidbody>();
    }

    void OnDisable()
    {
        bikeRigid = null;
    }

    void LateUpdate()
    {
        // Calculate the current rotation angles
        var wantedRotationAngle = rotationVector.y + targetHeight;
        var wantedHeight = bike.position.y + height;

        var currentRotationAngle = transform.eulerAngles.y;
        var currentHeight = transform.position.y;

        currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);

        currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);

        var currentRotation = Quaternion.Euler(0.0f, currentRotationAngle, 0.0f);


        // Set the position of the camera on the x-z plane to:
        // distance meters behind the bike
        transform.position = bike.position + bike.transform.right * Offset.x + bike.transform.up * Offset.y;
        // Starts from the bike plus the side and up offsets, then steps back along the smoothed
        // yaw. The Y value is replaced next with the separately smoothed height.
        transform.position -= currentRotation * Vector3.forward * distance;

        var temp = transform.position;
        temp.y = currentHeight;
        transform.position = temp;

        // Always look at the bike
        transform.LookAt(bike);
    }

    void FixedUpdate()
    {
        var localVelocity = bike.InverseTransformDirection(bikeRigid.velocity);

        // With rotate on, the yaw is not updated while reversing faster than 2 m/s, so the camera
        // keeps facing the last forward direction.
        if (localVelocity.z >= -2 || rotate == false)
        {
            rotationVector.y = bike.eulerAngles.y;
        }



        var speed = bike.root.GetComponent<Rigidbody>().velocity.magnitude;
        // FOV grows linearly with speed. At 20 m/s with the defaults it is 60 + 20 × 0.5 = 70.
        camerai.GetComponent<Camera>().fieldOfView = DefaultFOV + speed * zoom;

        if (Application.isMobilePlatform)
        {

            foreach (Touch touch in Input.touches)
            {
                // Only touches on the right half of the screen orbit the camera.
                if (touch.position.x >= Screen.width / 2)
                {
                    if (touch.position.x > Screen.width / 2)
                    {
                        targetHeight += touch.deltaPosition.x * 2;
                    }
                }
            }

        }
        else
        {
            targetHeight += Input.GetAxis("Mouse X") * 3f;

        }

        // Moving forward faster than 5 m/s pulls the offset back to 0 at 80 degrees per second.
        if (localVelocity.z > 5)
        {
            targetHeight = Mathf.MoveTowards(targetHeight, 0, 80 * Time.deltaTime);
        }

        // Wraps the offset by one turn. For example, 200 becomes -160.
        if (targetHeight > 180)
        {
            targetHeight = targetHeight - 360;
        }
        if (targetHeight < -180)
        {
            targetHeight = targetHeight + 360;
        }


    }


}
