/*
 * Runs a looping day–night cycle in which an angle advances toward 360 each frame. That angle
 * drives the sun's pitch and intensity, the flare, star and moon alphas, the moon light, cloud
 * scrolling, the two-colour sky, fog, ambient colour and the night lights. Start applies the saved
 * fog setting, hides the flare, stars and moon, and snaps the sky to the current angle, so Update
 * can ease everything from there. Angles between 0 and 180 count as day throughout.
 */
using UnityEngine;

public class DayCycleUser : MonoBehaviour {

    /// <summary>
    /// Cycle angle in degrees, also used as the sun's X rotation; Update resets it to 0 once it
    /// passes 360.
    /// </summary>
    public float dayCycle = 0;
    public Gradient bottomGrad;
    public Gradient topGrad;
    /// <summary>
    /// Recomputed in Start and in every Update, so a value set in the inspector is overwritten.
    /// </summary>
    public int gradColorRange = 0;

    public bool instant = false;
    Color bottomColor;
    Color topColor;

    public Material skyMat;
    public Material cloudMat;
    public Material sunFlare;
    public Material theStars;
    public Material theMoon;
    public Light theSun;
    public Light moonLight;
    public Light[] nightLights;

    public float cycleSpeed = 10;
    public float sunStrength = 1.1f;
    /// <summary>
    /// Fog is on by default; a saved "Fog" value other than 1 turns it off.
    /// </summary>
    bool fog = true;
    public float fogIntencity = 1;

    // Use this for initialization
    void Start () {
        if (PlayerPrefs.HasKey("Fog"))
        {
            if (PlayerPrefs.GetInt("Fog") == 1)
            {
                fog = true;
            }
            else
            {
                fog = false;
            }
        }
        RenderSettings.fog = fog;
        Color sunflare = sunFlare.GetColor("_Color");
        sunflare.a = 0;
        sunFlare.SetColor("_Color", sunflare);

        Color stars = theStars.GetColor("_Color");
        stars.a = 0;
        theStars.SetColor("_Color", stars);

        Color moon = theMoon.GetColor("_Color");
        moon.a = 0;
        theMoon.SetColor("_Color", moon);

        // Integer division splits 360 degrees evenly over the top gradient's keys; for example, 4
        // keys give 90, so an angle of 200 selects key 2. bottomGrad must have at least as many
        // keys, since both gradients are read with the same index.
        int colorRange = 360 / topGrad.colorKeys.Length;
        gradColorRange = Mathf.FloorToInt(dayCycle / colorRange);
        // The clamp is needed because integer division can leave a remainder: 7 keys give 51, and
        // 360/51 floors to 7, one past the last index 6.
        gradColorRange = Mathf.Min(gradColorRange, topGrad.colorKeys.Length - 1);

        bottomColor = bottomGrad.colorKeys[gradColorRange].color;
        topColor = topGrad.colorKeys[gradColorRange].color;
        skyMat.SetColor("_Color2", bottomColor);
        skyMat.SetColor("_Color1", topColor);
    }
	
	// Update is called once per frame
	void Update () {

        dayCycle += cycleSpeed * Time.deltaTime;
        if (dayCycle > 360)
        {
            dayCycle = 0;
        }

        theSun.transform.rotation = Quaternion.Euler(dayCycle, -45, 0);

        // WHEN SUN
        if (dayCycle > 0 && dayCycle < 180)
        {
            // Around noon (80–110) the sun eases to an intensity 0.1 lower, at a quarter of the
            // normal rate.
            if(dayCycle > 80 && dayCycle < 110)
            {
                theSun.intensity = Mathf.MoveTowards(theSun.intensity, sunStrength-0.1f, 0.5f * cycleSpeed * Time.deltaTime);
            }
            else
            {
                theSun.intensity = Mathf.MoveTowards(theSun.intensity, sunStrength, 2f * cycleSpeed * Time.deltaTime);
            }
            
        }
        else
        {
            theSun.intensity = Mathf.MoveTowards(theSun.intensity, 0, 2f * cycleSpeed * Time.deltaTime);
        }

        //Sun Flare Materialtransparens

        // WHEN SUN
        if (dayCycle > 0 && dayCycle < 170)
        {
            
            Color col = sunFlare.GetColor("_Color");
            // Lerp with a per-frame fraction eases rather than moving linearly: at cycleSpeed 10
            // and 0.02 s frames, 2% of the remaining gap closes each frame. The flare fades out by
            // day and returns from 170 on.
            col.a = Mathf.Lerp(col.a, 0, 0.1f * cycleSpeed * Time.deltaTime);
            sunFlare.SetColor("_Color", col);
        }
        else
        {

            Color col = sunFlare.GetColor("_Color");
            col.a = Mathf.Lerp(col.a, 1, 0.1f * cycleSpeed * Time.deltaTime);
            sunFlare.SetColor("_Color", col);
        }

        if (dayCycle > 180 && dayCycle < 330)
        {
            Color col = theStars.GetColor("_Color");
            col.a = Mathf.MoveTowards(col.a, 1, 0.1f * cycleSpeed * Time.deltaTime);
            theStars.SetColor("_Color", col);
        }
        else
        {

            Color col = theStars.GetColor("_Color");
            col.a = Mathf.MoveTowards(col.a, 0, 0.1f * cycleSpeed * Time.deltaTime);
            theStars.SetColor("_Color", col);
        }


        if (dayCycle > 190 && dayCycle < 330)
        {
            Color col = theMoon.GetColor("_Color");
            // The moon fades in at 0.02×cycleSpeed per second but fades out ten times faster; at
            // cycleSpeed 10 that is five seconds in and half a second out.
            col.a = Mathf.MoveTowards(col.a, 1f, 0.02f * cycleSpeed * Time.deltaTime);
            theMoon.SetColor("_Color", col);
            moonLight.intensity = Mathf.MoveTowards(moonLight.intensity, 1, 0.5f * cycleSpeed * Time.deltaTime);
        }
        else
        {
            Color col = theMoon.GetColor("_Color");
            col.a = Mathf.MoveTowards(col.a, 0f, 0.2f * cycleSpeed * Time.deltaTime);
            theMoon.SetColor("_Color", col);
            moonLight.intensity = Mathf.MoveTowards(moonLight.intensity, 0, 0.5f * cycleSpeed * Time.deltaTime);
        }

        // Scrolls the clouds horizontally at cycleSpeed/500 units per second (0.02 at speed 10)
        // and resets the offset to zero once it passes 1.
        cloudMat.mainTextureOffset += new Vector2(1,0) * cycleSpeed / 500 * Time.deltaTime;
        if (cloudMat.mainTextureOffset.x > 1)
        {
            cloudMat.mainTextureOffset = new Vector3(0, 0);
        }

        int colorRange = 360 / topGrad.colorKeys.Length;
        gradColorRange = Mathf.FloorToInt(dayCycle / colorRange);
        gradColorRange = Mathf.Min(gradColorRange, topGrad.colorKeys.Length - 1);

        if (instant)
        {
            bottomColor = bottomGrad.colorKeys[gradColorRange].color;
            topColor = topGrad.colorKeys[gradColorRange].color;
        }
        else
        {
            bottomColor = Color.Lerp(skyMat.GetColor("_Color2"), bottomGrad.colorKeys[gradColorRange].color, 0.1f * cycleSpeed * Time.deltaTime);
            topColor = Color.Lerp(skyMat.GetColor("_Color1"), topGrad.colorKeys[gradColorRange].color, 0.1f * cycleSpeed * Time.deltaTime);
        }

        skyMat.SetColor("_Color2", bottomColor);
        skyMat.SetColor("_Color1", topColor);

        if (fog)
        {
            // The fog colour is recomputed each frame between the freshly set bottom and top
            // colours, and Color.Lerp clamps its fraction. At speed 10 with 0.02 s frames, the fog
            // sits 40% of the way toward the top colour.
            RenderSettings.fogColor = Color.Lerp(skyMat.GetColor("_Color2"), skyMat.GetColor("_Color1"), 2 * cycleSpeed * Time.deltaTime);

            RenderSettings.fog = fog;
            if (dayCycle > 30 && dayCycle < 150)
            {
                RenderSettings.fogDensity = Mathf.Lerp(RenderSettings.fogDensity, 0.0018f * fogIntencity, 0.2f * cycleSpeed * Time.deltaTime);
            }
            else
            {
                RenderSettings.fogDensity = Mathf.Lerp(RenderSettings.fogDensity, 0.002f * fogIntencity, 0.2f * cycleSpeed * Time.deltaTime);
            }
        }

        if (dayCycle > 0 && dayCycle < 180)
        {
            RenderSettings.ambientSkyColor = Color.Lerp(RenderSettings.ambientSkyColor, new Color(0.5f, 0.55f, 0.6f, 1), 0.1f * cycleSpeed * Time.deltaTime);
        }
        else
        {
            RenderSettings.ambientSkyColor = Color.Lerp(RenderSettings.ambientSkyColor, skyMat.GetColor("_Color2"), 2f * cycleSpeed * Time.deltaTime);
        }
        
        if (nightLights.Length > 0)
        {
            if (dayCycle > 0 && dayCycle < 180)
            {
                foreach (Light l in nightLights)
                {
                    // Night lights change at a fixed 0.5 per second, independent of cycleSpeed, so
                    // going from 0 to 3 takes six seconds.
                    l.intensity = Mathf.MoveTowards(l.intensity, 0, 0.5f * Time.deltaTime);

                }
            }
            else
            {
                foreach (Light l in nightLights)
                {
                    l.intensity = Mathf.MoveTowards(l.intensity, 3, 0.5f * Time.deltaTime);

                }
            }
            
        }
    }
}
