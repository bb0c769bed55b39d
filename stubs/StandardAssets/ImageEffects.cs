// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects): Bloom and
// BloomOptimized as plain behaviours (nothing is drawn). Written from the game's callers; not the asset.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Bloom : MonoBehaviour { }

    public class BloomOptimized : MonoBehaviour { }
}
