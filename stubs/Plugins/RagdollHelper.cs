// Stand-in for the RagdollHelper outside script (global namespace): switches the bodies under its
// object between ragdoll and animation. Written from the game's callers; not the script.
using UnityEngine;

public class RagdollHelper : MonoBehaviour
{
    public float ragdollToMecanimBlendTime = 0.5f;
    bool state;

    // True makes every Rigidbody under this object (not its own) non-kinematic; false makes them
    // kinematic again.
    public bool ragdolled
    {
        get => state;
        set
        {
            state = value;
            foreach (Rigidbody b in GetComponentsInChildren<Rigidbody>(true))
                if (b.gameObject != gameObject) b.isKinematic = !value;
        }
    }
}
