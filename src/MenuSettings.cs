/*
 * Runs a settings menu. Start sets the slider ranges, and LoadPlayerPrefs then restores each saved
 * choice or uses a default when its key is missing. Button handlers step integer counters for
 * shadows, texture quality, bloom and speaker mode, and save them at once. Update runs every
 * frame: it wraps those counters, refreshes the labels and pushes the values into QualitySettings
 * and AudioListener. Slider save handlers wait until the coolDown timer passes one second. Screen
 * size is a percentage of the native resolution read in Start, picked from four slider steps.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuSettings : MonoBehaviour
{
	/// <summary>
	/// Shadow level 0–4: 0 turns shadows off, and 1–4 pick Low to VeryHigh shadow resolution.
	/// Update wraps 5 back to 0.
	/// </summary>
	int shadows;

	/// <summary>
	/// Number of top mip levels skipped for textures (0 High, 1 Medium, 2 Low). Update wraps 3 back
	/// to 0.
	/// </summary>
	int textureQuality;

	/// <summary>
	/// Update labels this Off for 0 or less and On for 1, and wraps values above 1 to 0.
	/// </summary>
	int bloom;
	/// <summary>
	/// Speaker mode 1–5 as used by AudioMode. After loading it holds the saved value minus one, so
	/// the next press applies the saved mode again.
	/// </summary>
	int audioMode;

    [Header("Components")]
	public UnityStandardAssets.Utility.DynamicShadowSettings DynamicShadows;

    /// <summary>
    /// Native resolution captured once in Start; ScreenResolutionToggle scales it by
    /// currentScreenRes.
    /// </summary>
    private int resH;
	private int resW;
	private bool changeResolution;
	/// <summary>
	/// Percentage of native size: 100, 80, 60 or 50 for slider steps 3 down to 0.
	/// </summary>
	private int currentScreenRes = 100;



    /// <summary>
    /// Seconds since start, kept just above 5 at most by Update. The slider save handlers write
    /// only after it exceeds 1.
    /// </summary>
    float coolDown;

    [Header("UI's")]

    // USER INTERFACE COMPONENTS
    public Text ShadowStats;
    public Slider ShadowDistanceSlider;


    public Text TextureStats;



    public Slider ResolutionSlider;
	public Text ResolutionStatus;

	public Text BloomStats;

	public Slider MouseSensitiveSlider;
    public Slider VolumeSlider;


	public Text AudioModeStats;



    private void Start()
    {
	



		ShadowDistanceSlider.minValue = 20f;
		ShadowDistanceSlider.maxValue = 80;
		ShadowDistanceSlider.wholeNumbers = true;

		// Later percentage changes scale from these values, not from the current window size.
		resH = Screen.currentResolution.height;
		resW = Screen.currentResolution.width;
		ResolutionSlider.minValue = 0;
		ResolutionSlider.maxValue = 3;
		ResolutionSlider.wholeNumbers = true;



        MouseSensitiveSlider.maxValue = 3f;
        MouseSensitiveSlider.minValue = 0f;


        VolumeSlider.maxValue = 1;
        VolumeSlider.minValue = 0;
        VolumeSlider.value = 1;

        // Slider ranges are set first because a Slider clamps any assigned value to its current
        // range.
        LoadPlayerPrefs();
    }

    /// <summary>
    /// Each setting is read from PlayerPrefs if its key exists. Otherwise a default is used and,
    /// for every setting but AudioMode, written back.
    /// </summary>
    private void LoadPlayerPrefs()
    {
        if (PlayerPrefs.HasKey("shadows"))
        {
            shadows = PlayerPrefs.GetInt("shadows");
        }
        else
		{
			shadows = 0;
			PlayerPrefs.SetInt("shadows", shadows);
		}
		
		if (PlayerPrefs.HasKey("SD"))
            ShadowDistanceSlider.value = PlayerPrefs.GetFloat("SD");
        else
			PlayerPrefs.SetFloat("SD", ShadowDistanceSlider.value);


		if (PlayerPrefs.HasKey("textureQuality"))
		{
			textureQuality = PlayerPrefs.GetInt("textureQuality");
		}
		else
		{
			textureQuality = 0;
			PlayerPrefs.SetInt("textureQuality", textureQuality);

		}

		// The resolution step is stored as the slider's float value, 3 (full size) by default.
		if (PlayerPrefs.HasKey("resolution"))
		{
			ResolutionSlider.value = PlayerPrefs.GetFloat("resolution");
		}
		else
		{
			ResolutionSlider.value = 3;
			PlayerPrefs.SetFloat("resolution", ResolutionSlider.value);
		}
		changeResolution = true;

		if (PlayerPrefs.HasKey("bloom"))
		{
			 bloom = PlayerPrefs.GetInt("bloom");
		}
		else
		{
			bloom = 0;
			PlayerPrefs.SetInt("bloom", bloom);
		}



		if (PlayerPrefs.HasKey("mouse"))
		{
			 MouseSensitiveSlider.value = PlayerPrefs.GetFloat("mouse");
		}
		else
		{
			MouseSensitiveSlider.value = 1.5f;
			PlayerPrefs.SetFloat("mouse", MouseSensitiveSlider.value);
		}

		if (PlayerPrefs.HasKey("AudioMode"))
		{
			audioMode = PlayerPrefs.GetInt("AudioMode");
	
		}
		else
		{
			audioMode = 4;
		}
		// Example: a saved mode 2 becomes 1 here, and the first AudioMode call raises it back to 2
		// and applies Stereo. With no key, 4 becomes 3 and the first press gives Surround.
		audioMode -= 1;



	}


    private void Update()
    {
        if(coolDown < 5)
        {
            coolDown = coolDown + Time.deltaTime;
        }
      
        

        if (shadows.Equals(0))
        {
            ShadowStats.text = "Off";
			QualitySettings.shadows = ShadowQuality.Disable;
		}
        else
        {
			QualitySettings.shadows = ShadowQuality.All;

		}
        if (shadows.Equals(1))
        {
            ShadowStats.text = "Low";
            QualitySettings.shadowResolution = ShadowResolution.Low;
        }
        if (shadows.Equals(2))
        {
            ShadowStats.text = "Medium";
            QualitySettings.shadowResolution = ShadowResolution.Medium;
        }
        
        if (shadows.Equals(3))
        {
            ShadowStats.text = "High";
            QualitySettings.shadowResolution = ShadowResolution.High;
        }

        if (shadows.Equals(4))
        {
            ShadowStats.text = "VeryHigh";
            QualitySettings.shadowResolution = ShadowResolution.VeryHigh;
        }

		
		// A press past VeryHigh leaves the field at 5 and this sets it to Off. A saved 5 loaded at
		// start is wrapped the same way.
		if (shadows >= 5)
        {
            shadows = 0;
        }



		AudioListener.volume = VolumeSlider.value;

		// Distance is kept at 20 or more. Above 75 the DynamicShadowSettings component is enabled
		// and QualitySettings.shadowDistance keeps its last value; from 20 to 75 the component is
		// off and the slider value is written straight into shadowDistance.
		if (ShadowDistanceSlider.value < 20)
        {
            ShadowDistanceSlider.value = 20;
        }
        else
        {
            if (ShadowDistanceSlider.value > 75)
            {
                DynamicShadows.enabled = true;
            }
            else
            {
                DynamicShadows.enabled = false;
                QualitySettings.shadowDistance = ShadowDistanceSlider.value;
              

            }

            if (ShadowDistanceSlider.value > 80)
            {
                ShadowDistanceSlider.value = 80;
            }

        }

        // Skips that many top mip levels, so 1 loads textures at half size and 2 at quarter size.
        QualitySettings.masterTextureLimit = textureQuality;

        if (textureQuality.Equals(0))
        {
            TextureStats.text = "High";
        }
        if (textureQuality.Equals(1))
        {
            TextureStats.text = "Medium";
        }
		if (textureQuality.Equals(2))
		{
			TextureStats.text = "Low";
		}

		if (textureQuality >= 3)
        {
            textureQuality = 0;
        }


		// Maps slider steps to a size percentage. The label is a fixed string, while the real size
		// comes from resW and resH.
		if (ResolutionSlider.value == 3)
		{
			currentScreenRes = 100;
			ResolutionStatus.text = "1270 x 720";
		}
		if (ResolutionSlider.value == 2)
		{
			currentScreenRes = 80;
			ResolutionStatus.text = "1058 x 600";
		}
		if (ResolutionSlider.value == 1)
		{
			currentScreenRes = 60;
			ResolutionStatus.text = "900 x 514";
		}
		if (ResolutionSlider.value == 0)
		{
			currentScreenRes = 50;
			ResolutionStatus.text = "635 x 360";
		}

		if (changeResolution)
	    { 
			changeResolution = false;
   	        
	    }





		if (bloom <= 0)
		{
            BloomStats.text = "Off";
        }
        if (bloom.Equals(1))
        {
			BloomStats.text = "On";
		}
		if (bloom > 1)
		{
			bloom = 0;
			
		}

	}


    /// <summary>
    /// Each press steps the level and saves the value before wrapping; Update applies it and wraps
    /// it.
    /// </summary>
    public void ShadowResolutionToggle()
    {
		 
		shadows++;
        PlayerPrefs.SetInt("shadows", shadows);

	}



    /// <summary>
    /// Writes nothing during the first second after start.
    /// </summary>
    public void ShadowDistanceToggle()
    {
        if(coolDown > 1f)
            PlayerPrefs.SetFloat("SD", ShadowDistanceSlider.value);

	}

    public void TextureResolutionToggle()
    {
		
		textureQuality++;
        PlayerPrefs.SetInt("textureQuality", textureQuality);
	}



    public void ScreenResolutionToggle()
    {
		
        // Inside the first second nothing is saved, but the screen is still resized using the last
        // percentage, which is 100 (the native size) until the first Update sets it.
        if(coolDown > 1f)
		{
			PlayerPrefs.SetFloat("resolution", ResolutionSlider.value);
			changeResolution = true;
			if (ResolutionSlider.value == 3)
			{
				currentScreenRes = 100;
				ResolutionStatus.text = "1270 x 720";
			}
			if (ResolutionSlider.value == 2)
			{
				currentScreenRes = 80;
				ResolutionStatus.text = "1058 x 600";
			}
			if (ResolutionSlider.value == 1)
			{
				currentScreenRes = 60;
				ResolutionStatus.text = "900 x 514";
			}
			if (ResolutionSlider.value == 0)
			{
				currentScreenRes = 50;
				ResolutionStatus.text = "635 x 360";
			}
		}
			
     // The integer math multiplies before it divides. At 1920x1080 and step 2 (80%), this requests
     // 1536x864 in full-screen mode.
     Screen.SetResolution(resW * currentScreenRes / 100, resH * currentScreenRes / 100, true);
		
		
	}


	/// <summary>
	/// Cycles through 1–5 by button press, wrapping to 1 before applying. The value saved is the
	/// one just applied.
	/// </summary>
	public void AudioMode()
	{
		audioMode++;
		if(audioMode >= 6 || audioMode <= 0)
        {
            audioMode = 1;
        }
		PlayerPrefs.SetInt("AudioMode", audioMode);

		if (audioMode == 1)
		{
			AudioModeStats.text = "Raw";
			AudioSettings.speakerMode = AudioSpeakerMode.Raw;
		}

		if (audioMode == 2)
		{ 
			AudioModeStats.text = "Stereo";
			AudioSettings.speakerMode = AudioSpeakerMode.Stereo;
		}
		if (audioMode == 3)
		{
            AudioModeStats.text = "Quad";
            AudioSettings.speakerMode = AudioSpeakerMode.Quad;
		}
		if (audioMode == 4)
		{
            AudioModeStats.text = "Surround";
            AudioSettings.speakerMode = AudioSpeakerMode.Surround;

		}
		if (audioMode == 5)
		{
            AudioModeStats.text = "Prologic";
            AudioSettings.speakerMode = AudioSpeakerMode.Prologic;

		}

	}

	/// <summary>
	/// Saves the raw count, which can be 2 until Update wraps the field to 0.
	/// </summary>
	public void BloomToggle()
	{
		bloom++;
		PlayerPrefs.SetInt("bloom", bloom);
	}

	/// <summary>
	/// Like ShadowDistanceToggle, saves only after the first second.
	/// </summary>
	public void MouseSensitiveToggle()
    {
        if(coolDown > 1f)
            PlayerPrefs.SetFloat("mouse", MouseSensitiveSlider.value);
    }


   
}
