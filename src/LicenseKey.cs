/*
 * Holds the game behind a license panel while the PlayerPrefs key "M" is 1 or less, which includes
 * an unset key since GetInt returns 0 for it. Each frame Update shows the panel and stops time
 * while unlicensed, and hides it and restores time otherwise. The input text turns black when it
 * matches the expected key and red when it does not. Enter stores 2 under "M" on a match, which
 * ends the gate on the next frame.
 */
using UnityEngine.UI;
using UnityEngine;

public class LicenseKey : MonoBehaviour
{
    public bool NotLicenced;
    public RFadeCanvas LicensePanel;
    public Text inputField;
    
    // Use this for initialization
    void Start()
    {
        LicensePanel.Fade = true;
    }
	
    // Update is called once per frame
    void Update()
    {
        // Read every frame, so a change to "M" made elsewhere takes effect on the next frame.
        if (PlayerPrefs.GetInt("M") <= 1)
        {
            NotLicenced = true;
            
        }
        else
        {
            NotLicenced = false;
           
        }


        if (NotLicenced)
        {
            // Time stops only on the frame the panel goes from Fade true to false, and restarts
            // only on the reverse change.
            if (LicensePanel.Fade)
            {
                Time.timeScale = 0;
            }

            LicensePanel.Fade = false;
        }
        else
        {
            if (LicensePanel.Fade == false)
            {
                Time.timeScale = 1;
            }
            LicensePanel.Fade = true;
        }

        if (NotLicenced && inputField.text == "user2019")
        {
            inputField.color = Color.black;
        }
        else
        {
            inputField.color = Color.red;
        }
    }

    public void Enter()
    {
        if (NotLicenced && inputField.text == "user2019")
        {
            PlayerPrefs.SetInt("M",2);
            LicensePanel.Fade = true;
            Time.timeScale = 1;
    
        }
    }
}
