// Stand-in for Unity's video player (UnityEngine.Video): the scripts only switch its object on and
// off. Written from the game's callers; not Unity.
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour { }
}
