/*
 * Pulls one set of rigidbody joints toward another hierarchy's matching joints by setting
 * velocities each physics step. Start pairs the ConfigurableJoints under hips1 and hips2 by index.
 * When overrideRig is set, it also applies the inspector trigger, kinematic and interpolation
 * settings to this object's colliders and to the hips2 rigidbodies.
 */
using UnityEngine;

public class RagdollStability : MonoBehaviour {

    public ConfigurableJoint[] targetBody;
    public Transform hips1;
    public ConfigurableJoint[] bodyParts;
    public Transform hips2;
    Collider[] colliders;
    public bool isKinematic;
    public bool isTrigger;
    [Range(0, 2000)]
    public float spring = 1000;
    public bool overrideRig = true;
    public RigidbodyInterpolation interpolation = RigidbodyInterpolation.Interpolate;

    // Use this for initialization
    void Start() {
        targetBody = hips1.GetComponentsInChildren<ConfigurableJoint>();
        bodyParts = hips2.GetComponentsInChildren<ConfigurableJoint>();

        colliders = GetComponentsInChildren<Collider>();

        if (overrideRig)
        {
            foreach (Collider co in colliders)
            {
                co.isTrigger = isTrigger;
            }

            foreach (ConfigurableJoint t in bodyParts)
            {
                Rigidbody rb = t.GetComponent<Rigidbody>();

                rb.isKinematic = isKinematic;
                rb.interpolation = interpolation;
            }
        }
    }

    void FixedUpdate()
    {
        // Velocity is the gap times spring times the step time: a 0.1 gap with spring 1000 and a
        // 0.02 step gives 2 units per second toward the target.
        for (int i = 0; i < bodyParts.Length; i++)
        {
            bodyParts[i].GetComponent<Rigidbody>().velocity = (targetBody[i].transform.position - bodyParts[i].transform.position) * spring * Time.deltaTime;
        }
    }
}
