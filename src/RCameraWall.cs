using UnityEngine;

/// <summary>
/// The camera rig's wall check. While enabled it keeps PlayerCamera.CamPosReset in front of the
/// first collider between the rig and the rest spot 1.5 units behind it, so walls do not come
/// between the camera and the player. While disabled, PlayerCamera eases the point back itself.
/// </summary>
public class RCameraWall : MonoBehaviour
{
    public LayerMask WallLayers = ~0;
    public float WallOffset = 0.2f;
    PlayerCamera cam;

    void Start()
    {
        cam = GetComponent<PlayerCamera>();
    }

    void LateUpdate()
    {
        Vector3 rest = transform.TransformPoint(new Vector3(0, 0, -1.5f));
        RaycastHit hit;
        if (Physics.Raycast(transform.position, rest - transform.position, out hit, 1.5f, WallLayers, QueryTriggerInteraction.Ignore)
            && hit.transform.root != cam.player.transform.root)
        {
            cam.CamPosReset.localPosition = new Vector3(0, 0, -Mathf.Max(hit.distance - WallOffset, 0));
        }
        else
        {
            cam.CamPosReset.localPosition = Vector3.Lerp(cam.CamPosReset.localPosition, new Vector3(0, 0, -1.5f), cam.SmoothChanges * Time.deltaTime);
        }
    }
}
