// Stand-in for the ConfigurableJoint extension that the scripts call (SetTargetRotationLocal):
// sets a joint's target rotation from local rotations. Written from the game's callers and the
// documented meaning of ConfigurableJoint.targetRotation; not any published code.
using UnityEngine;

public static class ConfigurableJointExtensions
{
    // targetRotation is in the joint's own space (right = axis, up = secondaryAxis,
    // forward = axis x secondaryAxis, all in the body's local space) and is the rotation from the
    // start local rotation to the target one. In the body's local frame at the start that rotation
    // is Inverse(start) * target; J maps joint space to local space, so in joint space it reads
    // Inverse(J) * Inverse(start) * target * J.
    public static void SetTargetRotationLocal(this ConfigurableJoint joint, Quaternion targetLocalRotation, Quaternion startLocalRotation)
    {
        Vector3 forward = Vector3.Cross(joint.axis, joint.secondaryAxis).normalized;
        Quaternion jointToLocal = forward == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(forward, joint.secondaryAxis);
        Quaternion delta = Quaternion.Inverse(startLocalRotation) * targetLocalRotation;
        joint.targetRotation = Quaternion.Inverse(jointToLocal) * delta * jointToLocal;
    }
}
