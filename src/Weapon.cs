/*
 * Fires RPG rockets. Update gates the Shoot button on a reload timer, ShootRPG aims from the main
 * camera with a small random spread, ClientShootRPG re-aims from the muzzle, and
 * InstantiateImpactRPG spawns the rocket and a short-lived whizz object. Firing and reloading
 * animations play through the player's Animator.
 */
using UnityEngine;
using CnControls;

public class Weapon : MonoBehaviour {

    #region SetUp
    #region RPG Setup
    [System.Serializable]
    public class RPG
    { 
        //RPG
        public bool isRPG = false;
        public GameObject Rocket;
        public GameObject RocketInRPG;
        public GameObject RocketWizz;
        public Transform RPGPos;
        public LayerMask RPGLayer;
        public float reloadTime;
    }

    /// <summary>
    /// Seconds since the last shot; because it starts at 0, the first shot also waits reloadTime.
    /// </summary>
    float reloadrpg = 0;

    #region Player, Animator, MainCam Setup
    PlayerController player;
    public RPG rpg;
    public Transform MainCam;
    float handWeight;
    Animator anim;
    #endregion
    #endregion
    #endregion

    #region TheStart, Update, OnAnimatorIk
    // Use this for initialization
    void Start () {
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
        anim = player.GetComponent<Animator>();
    }

    void OnAnimatorIK()
    {
    }

    // Update is called once per frame
    void Update () {
      

        if (rpg.isRPG)
        {

            if (CnInputManager.GetButtonDown("Shoot") && reloadrpg > rpg.reloadTime)
            {
                reloadrpg = 0;
                // The timer resets immediately, so a second press cannot queue another shot during
                // the 0.1 s delay.
                Invoke("ShootRPG", 0.1f);
            }
            reloadrpg += Time.deltaTime;
            if (reloadrpg > rpg.reloadTime)
            {
                rpg.RocketInRPG.SetActive(true);
            }
            else
            {
                rpg.RocketInRPG.SetActive(false);
            }


        }
    }
    #endregion

    private void ShootRPG()
    {
        // The integer overload of Random.Range excludes its maximum, so radius is 0 or 1; against
        // a depth of 120, the spread stays under half a degree.
        float radius = Random.Range(0, 2);
        float angle = Random.Range(0.0f, 2 * Mathf.PI);
        anim.Play("RPGShoot");
        Invoke("ReloadRPG", .75f);

        Vector3 direction = new Vector3(radius * Mathf.Cos(angle), radius * Mathf.Sin(angle), 120);
        direction = MainCam.TransformDirection(direction.normalized);
        RaycastHit hit;

        if (Physics.Raycast(MainCam.position, direction, out hit, 1000, rpg.RPGLayer))
        {
            ClientShootRPG(hit.point);
        }
        else
        {
            // If nothing is hit within 1000 units, the target is the point 500 units along the
            // aim.
            ClientShootRPG(MainCam.position + direction * 500);
        }
    }

    public void ClientShootRPG(Vector3 _hitPos)
    {
        Vector3 attackDirection = _hitPos - rpg.RPGPos.position;
        RaycastHit hit;


        if (Physics.Raycast(rpg.RPGPos.position, attackDirection, out hit, 9999, rpg.RPGLayer))
        {
            // A ray that hits this weapon's own hierarchy spawns nothing.
            if (hit.transform.root == transform.root)
                return;

            InstantiateImpactRPG(hit.point, hit.normal, hit.transform.root.tag, hit.transform);
        }
        else
        {
            InstantiateImpactRPG(_hitPos, Vector3.zero, "Air", transform);
        }
    }

    void InstantiateImpactRPG(Vector3 _pos, Vector3 _normal, string _tag, Transform _transform)
    {
        Vector3 impactPos = new Vector3(Random.Range(0, 360), Random.Range(0, 360), Random.Range(0, 360));

        Vector3 _targetDir = _pos - rpg.RPGPos.position;
        float dist = _targetDir.magnitude;

        GameObject rocket = Instantiate(rpg.Rocket, rpg.RPGPos.position, Quaternion.LookRotation(_targetDir));

        if (_tag == "Air") {
            dist = 1000;
            _targetDir = _targetDir.normalized;
        }
            

        // For a real hit, the whizz starts a third of the way to the target and lives dist/50
        // seconds; a target 30 units away gives a start 10 units out and a 0.6 s life. In air, it
        // starts a third of a unit out and lives 20 s.
        GameObject rocketWiz = Instantiate(rpg.RocketWizz, rpg.RPGPos.position + _targetDir/3, Quaternion.LookRotation(_targetDir));
        Destroy(rocketWiz, (dist / 50));
    }

    private void ReloadRPG()
    {
        anim.CrossFade("RPGReload", 0.1f);
    }
}
