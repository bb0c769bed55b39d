/*
 * Moves a projectile along its own forward axis while casting a short ray ahead each frame. It
 * explodes on the first hit against Layers or after four seconds.
 */
using UnityEngine;

public class RPGBullet : MonoBehaviour{

    public float bulletSpeed = 10;
    public LayerMask Layers;
    public LayerMask VehicleLayer;
    public GameObject Explotion;
    public float CheckHited = 1;

    private float timer;
    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime;

        transform.Translate(Vector3.forward * bulletSpeed * Time.deltaTime);
        // Spinning about the local Z axis leaves the forward direction, and so the path and the
        // ray, unchanged.
        transform.Rotate(new Vector3(0, 0, 55) * Time.deltaTime);

        RaycastHit rc;

        if(Physics.Raycast(transform.position, transform.forward, out rc, CheckHited, Layers))
        {
            Blast();
        }

        if(timer > 4)
        {
            Blast();
        }

    }

    private void Blast()
    {
        // Blast needs a Player-tagged object with a PlayerController and an Explotion prefab
        // containing a Projector; the projector is removed after 1.25 s and the explosion after
        // 2.5 s.
        GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>().camControl.Shake = true;

        GameObject explosion = Instantiate(Explotion, transform.position, transform.rotation, null);
        explosion.GetComponentInChildren<Projector>().transform.LookAt(explosion.transform.position);
        Destroy(explosion.GetComponentInChildren<Projector>().gameObject, 1.25f);
        Destroy(explosion, 2.5f);
        Destroy(gameObject);
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.position, transform.position + transform.forward * CheckHited);
    }
}
