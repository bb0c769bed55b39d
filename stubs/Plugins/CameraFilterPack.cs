// Stand-in for the Camera Filter Pack asset's grayscale filter (global namespace): a plain
// behaviour holding its fade. Written from the game's callers; not the asset.
using UnityEngine;

public class CameraFilterPack_Color_GrayScale : MonoBehaviour
{
    public float _Fade = 1f;
}
