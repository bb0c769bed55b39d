// Stand-in for Unity's Standard Assets car (UnityStandardAssets.Vehicles.Car): CarController,
// CarAudio, CarUserControl, BrakeLight. Written from the game's callers; not the asset.
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
    public class CarController : MonoBehaviour
    {
        const float MsToMph = 2.23693629f;
        const float MaxSteerAngle = 25f;            // degrees
        const float FullTorque = 2500f;             // over all wheels
        const float BrakeTorque = 20000f;           // per wheel
        const float HandbrakeTorque = 50000f;       // per rear wheel
        const float Acceleration = 8f;              // m/s² at full throttle
        const float BrakeDeceleration = 20f;        // m/s² at full footbrake
        const float HandbrakeDeceleration = 15f;    // m/s² at full handbrake
        const float ReverseAcceleration = 4f;       // m/s²
        const float TopSpeed = 50f / MsToMph;       // m/s
        const float ReverseTopSpeed = 15f / MsToMph;
        const float TurnRate = 3f;                  // degrees of yaw per metre travelled at full lock
        const float BoostFactor = 1.5f;             // boost raises acceleration and top speed by this

        public float CurrentSpeed
        {
            get { Rigidbody body = GetComponent<Rigidbody>(); return body != null ? body.velocity.magnitude * MsToMph : 0f; }
        }

        // footbrake comes as the negative of the vertical input (as the car's user control passes
        // the same value for accel and footbrake): only its negative part brakes or reverses.
        public void Move(float steering, float accel, float footbrake, float handbrake, bool boost = false)
        {
            steering = Mathf.Clamp(steering, -1f, 1f);
            accel = Mathf.Clamp01(accel);
            footbrake = footbrake < 0f ? Mathf.Min(-footbrake, 1f) : 0f;
            handbrake = Mathf.Clamp01(handbrake);

            Rigidbody body = GetComponent<Rigidbody>();
            float dt = Time.deltaTime;
            float forward = body != null ? Vector3.Dot(body.velocity, transform.forward) : 0f;

            WheelCollider[] wheels = GetComponentsInChildren<WheelCollider>();
            foreach (WheelCollider w in wheels)
            {
                bool front = transform.InverseTransformPoint(w.transform.position).z >= 0f;
                if (front) w.steerAngle = steering * MaxSteerAngle;
                w.motorTorque = (forward > 1f || footbrake == 0f ? accel : -footbrake) * FullTorque / wheels.Length;
                w.brakeTorque = forward > 1f ? footbrake * BrakeTorque : 0f;
                if (!front && handbrake > 0f) w.brakeTorque = handbrake * HandbrakeTorque;
            }
            if (body == null) return;

            float boostFactor = boost ? BoostFactor : 1f;
            forward += accel * Acceleration * boostFactor * dt;
            if (footbrake > 0f)
                forward = forward > 1f ? Mathf.Max(forward - footbrake * BrakeDeceleration * dt, 0f)
                                       : forward - footbrake * ReverseAcceleration * dt;
            forward = Mathf.Clamp(forward, -ReverseTopSpeed, TopSpeed * boostFactor);
            forward = Mathf.MoveTowards(forward, 0f, handbrake * HandbrakeDeceleration * dt);

            transform.Rotate(0f, steering * TurnRate * forward * dt, 0f);
            body.velocity = transform.forward * forward + Vector3.Project(body.velocity, transform.up);
        }

        // Brakes hard: full brake torque on every wheel, no drive, and the body slows to a stop.
        public void Break()
        {
            foreach (WheelCollider w in GetComponentsInChildren<WheelCollider>())
            {
                w.motorTorque = 0f;
                w.brakeTorque = BrakeTorque;
            }
            Rigidbody body = GetComponent<Rigidbody>();
            if (body != null) body.velocity = Vector3.MoveTowards(body.velocity, Vector3.zero, BrakeDeceleration * Time.deltaTime);
        }
    }

    public class CarAudio : MonoBehaviour { }

    public class CarUserControl : MonoBehaviour { }

    public class BrakeLight : MonoBehaviour
    {
        // Lit while braking: vertical input below zero or the handbrake held.
        public void UpdateLights(float vertical, bool handbrake)
        {
            Renderer r = GetComponent<Renderer>();
            if (r != null) r.enabled = vertical < 0f || handbrake;
        }
    }
}
