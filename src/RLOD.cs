/*
 * Shows the object's own MeshRenderer, its child "LOD1" or neither, depending on distance to the
 * main camera. Dist holds the near and far limits, and SceneManagers overwrites it every frame.
 */
using UnityEngine;

public class RLOD : MonoBehaviour
{

    public GameObject lods;
    public Camera mainCam;

    public Vector2 Dist;

    // Use this for initialization
    void Start()
    {
        lods = transform.Find("LOD1").gameObject;
        mainCam = Camera.main;
        if(GetComponent<AutomaticLOD>() != null)
        {
            Destroy(GetComponent<AutomaticLOD>());
        }
    }

    float t;
    // Update is called once per frame
    void Update()
    {
        // Checks begin only after a quarter second; t is never reset, so from then on the check
        // runs every frame. With Dist (50, 200), a camera 120 units away shows LOD1.
        if (t > 0.25f)
        {
            float distanceOfCam = Vector3.Distance(transform.position, mainCam.transform.position);
            if (distanceOfCam > Dist.y)
            {
                GetComponent<MeshRenderer>().enabled = false;
                lods.gameObject.SetActive(false);
            }
            else if (distanceOfCam < Dist.x)
            {
                GetComponent<MeshRenderer>().enabled = true;
                lods.gameObject.SetActive(false);
            }
            else
            {
                GetComponent<MeshRenderer>().enabled = false;
                lods.gameObject.SetActive(true);
            }
        }
        else
        {
            t += Time.deltaTime;
        }

    }
}
