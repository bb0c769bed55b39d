/*
 * Makes one ragdoll's joints copy the pose of another through joint target rotations. Start
 * collects the ConfigurableJoints under PlayerHips and RagdollHips, pairing them by index, and
 * stores each target joint's starting local rotation. Each frame, Update sets the drive springs
 * and frees all angular motion. It then passes each target's current local rotation with its
 * stored start rotation to SetTargetRotationLocal on the matching player joint.
 */
using UnityEngine;

public class RagdollGuide : MonoBehaviour {

    public ConfigurableJoint[] playerParts;
    public ConfigurableJoint[] targetParts;

    public Transform PlayerHips;
    public Transform RagdollHips;
    public Quaternion[] startRots;

    [Range(0, 5000)]
    public float spring = 5000;
    // Use this for initialization
    void Start()
    {
        playerParts = PlayerHips.GetComponentsInChildren<ConfigurableJoint>();
        targetParts = RagdollHips.GetComponentsInChildren<ConfigurableJoint>();

        // Entry 0 is replaced by entry 1 in both arrays, so both indices refer to the second joint
        // found and the pairing stays aligned.
        playerParts[0] = playerParts[1];
        targetParts[0] = targetParts[1];

        // Sized from playerParts, so targetParts needs at least as many joints.
        startRots = new Quaternion[playerParts.Length];

        for (int i = 0; i < playerParts.Length; i++)
        {
            startRots[i] = targetParts[i].transform.localRotation;
        }

        foreach (ConfigurableJoint item in playerParts)
        {
            item.gameObject.tag = "NpcParts";
        }
    }
	
	// Update is called once per frame
	void Update() {
        foreach (ConfigurableJoint CG in playerParts)
        {
            JointDrive xDrive = CG.angularXDrive;
            // The spring is scaled by frame time: at 5000 and a frame time of 0.02 the drive
            // spring is 100.
            xDrive.positionSpring = spring * Time.deltaTime;
            CG.angularXDrive = xDrive;

            JointDrive yzDrive = CG.angularYZDrive;
            yzDrive.positionSpring = spring * Time.deltaTime;
            CG.angularYZDrive = yzDrive;

            CG.angularXMotion = ConfigurableJointMotion.Free;
            CG.angularYMotion = ConfigurableJointMotion.Free;
            CG.angularZMotion = ConfigurableJointMotion.Free;
        }

        for (int i = 0; i < playerParts.Length; i++)
        {
            Quaternion targetRot = targetParts[i].transform.localRotation;

            playerParts[i].SetTargetRotationLocal(targetRot, startRots[i]);
        }
    }
}
