/*
 * Runs a driving mission. An intro video plays until tm passes timer, or until SkipMissionIntro
 * jumps tm there. Then the scene object Sene is shown, the player and car are detached from their
 * parents, and driving is switched on half a second later. With FirstMission set, Mission1 runs
 * every frame: it measures the player's distance to a chain of waypoints, sets the route state
 * m1Route and redraws a LineRenderer trail. Reaching state 12 at StartRoute starts an arrival
 * cutscene in Update, which switches cameras, plays two voice lines, eases the car into place and
 * after seven seconds marks completion in PlayerPrefs. LateUpdate keeps a marker arrow facing the
 * camera and bobbing.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;

public class Mission : MonoBehaviour
{
    public PlayerController player;
    public VideoPlayer Intro;
    public GameObject Sene;
    /// <summary>
    /// Seconds the intro lasts, compared against tm, which counts up in Update.
    /// </summary>
    public float timer;

    [Header("Mission-1")]
    public bool FirstMission;
    [Space]
    public LineRenderer RouteRenderer;
    /// <summary>
    /// Route state: 0 before any waypoint, 1 at Destination, 2 to 11 at R10 down to R1, and 12 at
    /// StartRoute.
    /// </summary>
    public int m1Route;

    /// <summary>
    /// The route line joins the waypoints in this order.
    /// </summary>
    public Transform StartRoute, R1, R2, R3, R4, R5, R6, R7, R8, R9, R10, Destination;
    public Transform Car;
    public Transform Arrow;

    public float PingPong = 1;

    public AudioSource ThisIsTheMantion;
    public AudioSource ThisIsTemporary;


    /// <summary>
    /// Camera object shown during the arrival cutscene; the notification clip also plays at its
    /// position.
    /// </summary>
    public Transform ThisIsTheMansionCamera;
    
    public AudioClip Noti;
    public RFadeCanvas PlayerCanvas;
    public RFadeCanvas NotiCanvas;
    /// <summary>
    /// These sources are disabled every frame while the route state is 12 or more.
    /// </summary>
    [Space]
    public AudioSource[] OffAudios;

    /// <summary>
    /// sceneStarted makes the detach-and-drive setup run only once. completionArmed and
    /// cutsceneStarted control the once-per-arrival steps and are reset while the state is below
    /// 12.
    /// </summary>
    bool sceneStarted, completionArmed;
    bool cutsceneStarted;

    /// <summary>
    /// tm drives the intro timing; arrivalTimer counts seconds spent with the route state at 12 or
    /// more.
    /// </summary>
    float tm, arrivalTimer;

    void Start()
    {

    }
    /// <summary>
    /// Called through Invoke half a second after the scene starts; it needs a PlayerVehicle on the
    /// player object.
    /// </summary>
    void drive()
    {
        player.GetComponent<PlayerVehicle>().isDriving = true;
    }

    /// <summary>
    /// Moves tm just past timer, so the next Update swaps the intro for the scene.
    /// </summary>
    public void SkipMissionIntro()
    {
        tm = timer + 0.1f;
    }

    /// <summary>
    /// Set once and never cleared here, so the second line plays at most once per component.
    /// </summary>
    bool secondLinePlayed;
    void Update()
    {
        // Stays true every frame after the intro time, so Sene stays active and the intro stays
        // hidden.
        if (tm > timer)
        {
            Sene.SetActive(true);
            Intro.gameObject.SetActive(false);
        }

        float dist = Vector3.Distance(Destination.position, new Vector3(player.transform.position.x,
         Destination.position.y, player.transform.position.z));

        // Route state 12 is set on reaching StartRoute and starts the arrival sequence.
        // arrivalTimer measures the time since then.
        if (m1Route >= 12)
        {



            arrivalTimer += Time.deltaTime;

            foreach (AudioSource a in OffAudios)
            {
                a.enabled = false;
            }

            // Entry steps run once per arrival: swap to the cutscene camera, play the first line,
            // hide the arrow, turn off the car's controller and engine audio, and leave its
            // AudioSource at low volume.
            if (!cutsceneStarted)
            {
                cutsceneStarted = true;
                player.camControl.transform.gameObject.SetActive(false);
                ThisIsTheMansionCamera.gameObject.SetActive(true);
                ThisIsTheMantion.Play();
                Arrow.gameObject.SetActive(false);
                Car.GetComponent<UnityStandardAssets.Vehicles.Car.CarAudio>().enabled = false;
                Car.GetComponent<UnityStandardAssets.Vehicles.Car.CarController>().enabled = false;
                Car.GetComponent<AudioSource>().volume = 0.05f;
            }
            // The second line starts two seconds after arrival.
            if (!secondLinePlayed && arrivalTimer > 2)
            {
                secondLinePlayed = true;
                ThisIsTemporary.Play();
            }

            // Completion fires once, 7 seconds after arrival. completionArmed is set again only
            // while the route state is below 12.
            if (completionArmed && arrivalTimer > 7)
            {
                completionArmed = false;
                PlayerCanvas.Fade = true;
                NotiCanvas.Fade = false;

                // The clip is played at the cutscene camera, which is the camera now active.
                AudioSource.PlayClipAtPoint(Noti, ThisIsTheMansionCamera.position);


                print("MissionComplete");


                // Stores mission completion as 1 under key M.
                PlayerPrefs.SetInt("M", 1);

            }
        }
        else
        {
            completionArmed = true;
            cutsceneStarted = false;
        }

        // tm advances here and again in the else branch. Without FirstMission it always grows at
        // twice frame time; with FirstMission it does so only until tm passes 1. With a timer of
        // 5, the intro ends after about 2.5 s without FirstMission and about 4.5 s with it.
        tm += Time.deltaTime;
        if (FirstMission && tm > 1)
        {
            // Mission1 waits until the intro object is inactive, which the tm > timer step above
            // brings about.
            if (!Intro.gameObject.activeSelf)
            {
                Intro.gameObject.SetActive(false);
                Mission1();
            }
        }
        else
        {
            tm += Time.deltaTime;
        }


        // On the first frame Sene is active, the player and car are unparented so they move in
        // world space, and driving is switched on 0.5 s later.
        if (!sceneStarted && Sene.activeSelf)
        {
            sceneStarted = true;
            player.transform.SetParent(null);
            Car.SetParent(null);
            Invoke("drive", 0.5f);


        }
    }


    private void LateUpdate()
    {
        // Turns the arrow toward the main camera, then keeps only its yaw so it stays upright.
        if (Sene.activeSelf && m1Route != 12)
        {
            Arrow.LookAt(Camera.main.transform.position);
            Arrow.eulerAngles = new Vector3(0, Arrow.eulerAngles.y, 0);
        }


        // Bobs arrowHeight between 2.5 and 3.5 at one unit per second, a two-second cycle. It
        // starts at 0 and falling, so the first frame flips it to rising and it climbs from near 0
        // to 3.5 first.
        if (arrowRising)
        {
            arrowHeight += Time.deltaTime;
            if (arrowHeight > 3.5f)
            {
                arrowRising = false;
            }
        }
        else
        {
            arrowHeight -= Time.deltaTime;
            if (arrowHeight < 2.5f)
            {
                arrowRising = true;
            }
        }

        // Applies the height as the arrow's anchored UI position, with x always 0.
        Arrow.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, arrowHeight);
    }

    float arrowHeight;
    bool arrowRising;




    /// <summary>
    /// Blend factor for the car's arrival easing, growing from 0 toward 10.
    /// </summary>
    float smooth;
    void Mission1()
    {

        // Each distance ignores height by using the waypoint's own Y in place of the player's.
        float dist = Vector3.Distance(StartRoute.position, new Vector3(player.transform.position.x,
         StartRoute.position.y, player.transform.position.z));

        float dist1 = Vector3.Distance(R1.position, new Vector3(player.transform.position.x,
         R1.position.y, player.transform.position.z));

        float dist2 = Vector3.Distance(R2.position, new Vector3(player.transform.position.x,
         R2.position.y, player.transform.position.z));


        float dist3 = Vector3.Distance(R3.position, new Vector3(player.transform.position.x,
         R3.position.y, player.transform.position.z));


        float dist4 = Vector3.Distance(R4.position, new Vector3(player.transform.position.x,
         R4.position.y, player.transform.position.z));

        float dist5 = Vector3.Distance(R5.position, new Vector3(player.transform.position.x,
         R5.position.y, player.transform.position.z));


        float dist6 = Vector3.Distance(R6.position, new Vector3(player.transform.position.x,
         R6.position.y, player.transform.position.z));


        float dist7 = Vector3.Distance(R7.position, new Vector3(player.transform.position.x,
         R7.position.y, player.transform.position.z));

        float dist8 = Vector3.Distance(R8.position, new Vector3(player.transform.position.x,
         R8.position.y, player.transform.position.z));


        float dist9 = Vector3.Distance(R9.position, new Vector3(player.transform.position.x,
         R9.position.y, player.transform.position.z));


        float dist10 = Vector3.Distance(R10.position, new Vector3(player.transform.position.x,
         R10.position.y, player.transform.position.z));


        float dist11 = Vector3.Distance(Destination.position, new Vector3(player.transform.position.x,
         Destination.position.y, player.transform.position.z));



        // Any waypoint within 5 units sets the state. Checks run from StartRoute to Destination
        // and later ones overwrite earlier ones, so a player near both R1 (11) and R2 (10) gets
        // 10. The state follows the player both ways as they move between points.
        if (dist < 5)
        {
            m1Route = 12;

        }
        if (dist1 < 5)
        {
            m1Route = 11;
        }
        if (dist2 < 5)
        {
            m1Route = 10;
        }
        if (dist3 < 5)
        {
            m1Route = 9;
        }
        if (dist4 < 5)
        {
            m1Route = 8;
        }
        if (dist5 < 5)
        {
            m1Route = 7;
        }
        if (dist6 < 5)
        {
            m1Route = 6;
        }
        if (dist7 < 5)
        {
            m1Route = 5;
        }
        if (dist8 < 5)
        {
            m1Route = 4;
        }
        if (dist9 < 5)
        {
            m1Route = 3;
        }
        if (dist10 < 5)
        {
            m1Route = 2;
        }
        if (dist11 < 5)
        {
            m1Route = 1;
        }


        // The line joins the waypoints still ahead and ends at the player. State 0 uses all 12
        // waypoints plus the player, and each state drops one more from the Destination end. State
        // 3 (R9 reached) draws StartRoute through R8 and then the player: 10 points.
        if (m1Route == 0)
        {
            RouteRenderer.positionCount = 13;

            RouteRenderer.SetPosition(0, StartRoute.position);
            RouteRenderer.SetPosition(1, R1.position);
            RouteRenderer.SetPosition(2, R2.position);
            RouteRenderer.SetPosition(3, R3.position);
            RouteRenderer.SetPosition(4, R4.position);
            RouteRenderer.SetPosition(5, R5.position);
            RouteRenderer.SetPosition(6, R6.position);
            RouteRenderer.SetPosition(7, R7.position);
            RouteRenderer.SetPosition(8, R8.position);
            RouteRenderer.SetPosition(9, R9.position);
            RouteRenderer.SetPosition(10, R10.position);
            RouteRenderer.SetPosition(11, Destination.position);
            RouteRenderer.SetPosition(12, player.transform.position);
        }
        else if (m1Route == 1)
        {
            RouteRenderer.positionCount = 12;



            RouteRenderer.SetPosition(0, StartRoute.position);
            RouteRenderer.SetPosition(1, R1.position);
            RouteRenderer.SetPosition(2, R2.position);
            RouteRenderer.SetPosition(3, R3.position);
            RouteRenderer.SetPosition(4, R4.position);
            RouteRenderer.SetPosition(5, R5.position);
            RouteRenderer.SetPosition(6, R6.position);
            RouteRenderer.SetPosition(7, R7.position);
            RouteRenderer.SetPosition(8, R8.position);
            RouteRenderer.SetPosition(9, R9.position);
            RouteRenderer.SetPosition(10, R10.position);
            RouteRenderer.SetPosition(11, player.transform.position);

        }
        else if (m1Route == 2)
        {
            RouteRenderer.positionCount = 11;



            RouteRenderer.SetPosition(0, StartRoute.position);
            RouteRenderer.SetPosition(1, R1.position);
            RouteRenderer.SetPosition(2, R2.position);
            RouteRenderer.SetPosition(3, R3.position);
            RouteRenderer.SetPosition(4, R4.position);
            RouteRenderer.SetPosition(5, R5.position);
            RouteRenderer.SetPosition(6, R6.position);
            RouteRenderer.SetPosition(7, R7.position);
            RouteRenderer.SetPosition(8, R8.position);
            RouteRenderer.SetPosition(9, R9.position);
            RouteRenderer.SetPosition(10, player.transform.position);

        }
        else if (m1Route == 3)
        {
            RouteRenderer.positionCount = 10;



            RouteRenderer.SetPosition(0, StartRoute.position);
            RouteRenderer.SetPosition(1, R1.position);
            RouteRenderer.SetPosition(2, R2.position);
            RouteRenderer.SetPosition(3, R3.position);
            RouteRenderer.SetPosition(4, R4.position);
            RouteRenderer.SetPosition(5, R5.position);
            RouteRenderer.SetPosition(6, R6.position);
            RouteRenderer.SetPosition(7, R7.position);
            RouteRenderer.SetPosition(8, R8.position);
            RouteRenderer.SetPosition(9, player.transform.position);
        }
        else if (m1Route == 4)
        {
            RouteRenderer.positionCount = 9;



            RouteRenderer.SetPosition(0, StartRoute.position);
            RouteRenderer.SetPosition(1, R1.position);
            RouteRenderer.SetPosition(2, R2.position);
            RouteRenderer.SetPosition(3, R3.position);
            RouteRenderer.SetPosition(4, R4.position);
            RouteRenderer.SetPosition(5, R5.position);
            RouteRenderer.SetPosition(6, R6.position);
            RouteRenderer.SetPosition(7, R7.position);
            RouteRenderer.SetPosition(8, player.transform.position);
        }
        else if (m1Route == 5)
        {
            RouteRenderer.positionCount = 8;



            RouteRenderer.SetPosition(0, StartRoute.position);
            RouteRenderer.SetPosition(1, R1.position);
            RouteRenderer.SetPosition(2, R2.position);
            RouteRenderer.SetPosition(3, R3.position);
            RouteRenderer.SetPosition(4, R4.position);
            RouteRenderer.SetPosition(5, R5.position);
            RouteRenderer.SetPosition(6, R6.position);
            RouteRenderer.SetPosition(7, player.transform.position);
        }
        else if (m1Route == 6)
        {
            RouteRenderer.positionCount = 7;



            RouteRenderer.SetPosition(0, StartRoute.position);
            RouteRenderer.SetPosition(1, R1.position);
            RouteRenderer.SetPosition(2, R2.position);
            RouteRenderer.SetPosition(3, R3.position);
            RouteRenderer.SetPosition(4, R4.position);
            RouteRenderer.SetPosition(5, R5.position);
            RouteRenderer.SetPosition(6, player.transform.position);
        }
        else if (m1Route == 7)
        {
            RouteRenderer.positionCount = 6;



            RouteRenderer.SetPosition(0, StartRoute.position);
            RouteRenderer.SetPosition(1, R1.position);
            RouteRenderer.SetPosition(2, R2.position);
            RouteRenderer.SetPosition(3, R3.position);
            RouteRenderer.SetPosition(4, R4.position);
            RouteRenderer.SetPosition(5, player.transform.position);
        }
        else if (m1Route == 8)
        {
            RouteRenderer.positionCount = 5;


            RouteRenderer.SetPosition(0, StartRoute.position);
            RouteRenderer.SetPosition(1, R1.position);
            RouteRenderer.SetPosition(2, R2.position);
            RouteRenderer.SetPosition(3, R3.position);
            RouteRenderer.SetPosition(4, player.transform.position);
        }
        else if (m1Route == 9)
        {
            RouteRenderer.positionCount = 4;


            RouteRenderer.SetPosition(0, StartRoute.position);
            RouteRenderer.SetPosition(1, R1.position);
            RouteRenderer.SetPosition(2, R2.position);
            RouteRenderer.SetPosition(3, player.transform.position);
        }
        else if (m1Route == 10)
        {
            RouteRenderer.positionCount = 3;



            RouteRenderer.SetPosition(0, StartRoute.position);
            RouteRenderer.SetPosition(1, R1.position);
            RouteRenderer.SetPosition(2, player.transform.position);
        }
        else if (m1Route == 11)
        {
            RouteRenderer.positionCount = 2;


            RouteRenderer.SetPosition(0, StartRoute.position);
            RouteRenderer.SetPosition(1, player.transform.position);
        }
        else if (m1Route == 12)
        {
            // On arrival the line is hidden, and each frame the car is pulled toward StartRoute's
            // position (at its own height) and rotation, while CarController's Break is called.
            RouteRenderer.enabled = false;



            // smooth approaches 10 exponentially, so the pull starts gently and strengthens. At 60
            // fps smooth first becomes 0.75, so the car covers about 1.25% of the remaining
            // distance that frame.
            smooth = Mathf.Lerp(smooth, 10, 4.5f * Time.deltaTime);
            Vector3 po = new Vector3(StartRoute.position.x, Car.position.y, StartRoute.position.z);
            Car.transform.position = Vector3.Lerp(Car.position, po, smooth * Time.deltaTime);
            Car.transform.rotation = Quaternion.Lerp(Car.rotation, StartRoute.rotation, smooth * Time.deltaTime);
            Car.GetComponent<UnityStandardAssets.Vehicles.Car.CarController>().Break();
        }


    }
}
