// Stand-in for the Automatic LOD asset's component (global namespace): a plain behaviour (the
// scripts only find and remove it). Written from the game's callers; not the asset.
using UnityEngine;

public class AutomaticLOD : MonoBehaviour { }
