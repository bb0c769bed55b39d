// Stand-in for Unity's Standard Assets utility scripts (UnityStandardAssets.Utility):
// DynamicShadowSettings as a plain behaviour; and the third-person character namespace
// (UnityStandardAssets.Characters.ThirdPerson), which the scripts only name in a using.
// Written from the game's callers; not the asset.
using UnityEngine;

namespace UnityStandardAssets.Utility
{
    public class DynamicShadowSettings : MonoBehaviour { }
}

namespace UnityStandardAssets.Characters.ThirdPerson
{
    // The scripts only name this namespace; a namespace needs a type to be a using target.
    internal static class Placeholder { }
}
