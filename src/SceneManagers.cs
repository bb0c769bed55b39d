/*
 * Provides UI toggles for a screen object and three image effects. Each frame it scrolls the sea
 * texture, pushes LodSetup into every RLOD, places the water ring under the player and drives the
 * player's swimming flag from SeaTrigger. After the player dies, it reloads SceneName.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using UnityEngine.SceneManagement;

public class SceneManagers : MonoBehaviour{

    [Header("Sea-Water")]
    public Material SeaMaterial;
    public Trigger SeaTrigger;
    public Trigger WaterWaveTrigger;
    public float SmoothWaves = 0;
    float offset;
    public PlayerController player;
    private float swimtimer = 0;
    bool SwimOnce;
    public GameObject WaterRing;
    public string OffsetValue;

    [Header("Death")]
    private float deathTimer;
    public float DeathCoolDown = 15;
    public RFadeCanvas BlackFade;
    public string SceneName;

    public LODGroup lodGroup;
    public LOD lod;
    public GameObject Screen;
    public FxPro fxPro;
    public Bloom bloom;
    public BloomOptimized bo;

    [Header("Level Of Detail")]
    public RLOD[] lods;
    public Vector2 LodSetup;

    public void ScreenOn()
    {
        Screen.SetActive(!Screen.activeSelf);
    }

    public void fxpro(Text txt)
    {
        fxPro.enabled = !fxPro.enabled;
        // Each toggle handler flips its component and writes the new state into the given label.
        if (fxPro.enabled)
        {
            txt.text = "On";
        }
        else
        {
            txt.text = "Off";
        }
    }
    public void bloomOn(GameObject txt)
    {
        bloom.enabled = !bloom.enabled;
        if (bloom.enabled)
        {
            txt.GetComponent<Text>().text = "On";
        }
        else
        {
            txt.GetComponent<Text>().text = "Off";
        }
    }
    public void bloomo(Text txt)
    {
        bo.enabled = !bo.enabled;
        if (bo.enabled)
        {
            txt.text = "On";
        }
        else
        {
            txt.text = "Off";
        }
    }

    // Use this for initialization
    void Start () {
        Application.targetFrameRate = 40;
        // Replaces any list set in the inspector with every RLOD in the scene at startup; objects
        // created later are not included.
        lods = FindObjectsOfType<RLOD>();
    }

    void Awake()
    {
        Application.targetFrameRate = 40;
    }
    
    // Update is called once per frame
    void Update () {
        swimtimer += Time.deltaTime;
        offset += SmoothWaves * Time.deltaTime;
        if (SeaMaterial)
        {
            // OffsetValue names the texture property, and offset grows by SmoothWaves per second
            // on both axes.
            SeaMaterial.SetTextureOffset(OffsetValue, new Vector2( offset, offset));
        }

        foreach(RLOD l in lods)
        {
            l.Dist = LodSetup;
        }

        if (WaterWaveTrigger.Triggered)
        {
            WaterRing.SetActive(true);
            WaterRing.transform.position = new Vector3(player.transform.position.x, WaterRing.transform.position.y, player.transform.position.z);
        }
        else
        {
            WaterRing.SetActive(false);
        }

        // For 1.5 s after start and after each exit from the sea, swimming is forced off. Leaving
        // the water resets swimtimer, so re-entering within that time stays non-swimming until the
        // time elapses.
        if (swimtimer > 1.5f)
        {
            player.isSwimming = SeaTrigger.Triggered;

            if (player.isSwimming == false && SwimOnce)
            {
                SwimOnce = false;
                swimtimer = 0;
            }
            if(player.isSwimming && SwimOnce == false)
            {
                SwimOnce = true;
            }

        }
        else
        {
            player.isSwimming = false;
        }

        if (player.died)
        {
            // After DeathCoolDown seconds, the fade canvas's Fade flag is set, and the scene loads
            // once the canvas alpha is at or below 0.01.
            if(deathTimer > DeathCoolDown)
            {
                BlackFade.Fade = true;
                if (BlackFade.GetComponent<CanvasGroup>().alpha <= 0.01f)
                {
                    SceneManager.LoadScene(SceneName);
                }
            }
            else
            {
                deathTimer += Time.deltaTime;
            }
        }
    }
}
