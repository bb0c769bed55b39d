// Stand-in for the FxPro image-effect asset (global namespace): a plain behaviour, nothing is drawn.
// Written from the game's callers; not the asset.
using UnityEngine;

public class FxPro : MonoBehaviour { }
