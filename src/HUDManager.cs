/*
 * Runs the in-game HUD from Update each frame: it turns the minimap north marker, fades the weapon
 * panel, eases the shown money toward its total, picks which control canvases show from the
 * player's state, places an NPC health bar, and drives a phone. The phone is a three-state machine
 * whose frame slides to a position chosen by state and size, and it enters Cheats while the dial
 * page is open. A call chains Call, then Call1 five seconds later, then Call2 two seconds after
 * that, all through Invoke. Call2 matches the dialed text against fixed numbers to restore health
 * or queue NPC spawns, and LateNpcSpawn releases those spawns one at a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine;

public class HUDManager : MonoBehaviour
{
    /// <summary>
    /// In Off the phone slides to its lowered position and shows the lock screen; On and Cheats use
    /// other Y values, and PhoneManager moves between these two by whether DialPage is active.
    /// </summary>
    public enum PhoneState
    {
        Off,
        On,
        Cheats
    }

    public PlayerController player;
    [Header("Radar")]
    public RectTransform NorthBlip;

    [SerializeField] public RectTransform NorthBlipParent;
    [SerializeField] public Image HealthRadius;
    [SerializeField] public Camera MinimapCamera;

    public AudioClip[] WastedClips;
    public AudioSource Wasted;

    [Header("Controls")]
    public RFadeCanvas MovementCanvas;
    public RFadeCanvas SwimmingCanvas;
    public RFadeCanvas CarCanvas;
    public RFadeCanvas PunchButton;
    public RFadeCanvas GunButtons;
    [Header("Weapons")]
    public CanvasGroup WeaponsParent;
    /// <summary>
    /// Seconds since the last WeaponVisibleReset; the weapon panel stays visible while this is at
    /// most 8.
    /// </summary>
    private float Wtimer;
    
    [Header("Money")]
    public float CurrentMoney;
    private float smoothMoney;
    private int showMoney;
    public Text MoneyText;
    private string moneySting;
    /// <summary>
    /// Lerp rate per second; at 1 and 60 fps each frame closes about 1/60 of the remaining gap.
    /// </summary>
    public float SmoothMoneyChanges = 1f;
    
    [Header("Phone")]

    public Vector3 SmallPhoneYPos = new Vector3(-200, 74, 165);
    /// <summary>
    /// Each Y vector holds the frame's Y for Off in x, On in y and Cheats in z, not a 3D point;
    /// PhoneXPos.x is the X for the small phone and PhoneXPos.y the X for the large one.
    /// </summary>
    public Vector3 LargePhoneYPos = new Vector3(-200, 74, 165);
    public Vector2 PhoneXPos = new Vector2(-206, -206);
    
    public PhoneState phoneState;
    public RectTransform PhoneFrame;
    public RawImage AnimateScreenLock;
    /// <summary>
    /// Lock-screen scroll offset; it grows 0.2 per second and wraps to 0 past 360.
    /// </summary>
    private float animateFloat;

    [Space]
    public GameObject LockScreen;

    public GameObject DialPage;
    public GameObject CallScreen1;
    public GameObject CallScreen2;
    public GameObject DialPadBlock;
    public GameObject[] OtherPages;

    [Space]
    public RFadeCanvas CheatsActivated;

    public Text CheatActivatedTxt;
    public AudioClip CheatActivatedClip;
    /// <summary>
    /// Seconds since the last cheat matched; the banner's Fade stays false for the first 5 seconds,
    /// and Start sets this to 6 so the banner begins with Fade true.
    /// </summary>
    private float ctimer;
    public bool isCalling;
    public string dialString;
    /// <summary>
    /// Count of DialPad presses, used as the length to trim the header text to on each backspace.
    /// </summary>
    public int dialIndex;
    public Text headerDial;
    public Text[] NumText;
    /// <summary>
    /// Edge guard so CallingTune's Play or Stop runs once per change of isCalling rather than every
    /// frame.
    /// </summary>
    private bool callOnce;
    public AudioSource DialTune;
    public AudioSource CallingTune;
    public AudioSource BusyTune;
    /// <summary>
    /// 1 is the large phone at scale 1 and 2 the small one at scale 0.8; PhoneSizeChange cycles 1,
    /// 2, 1.
    /// </summary>
    public int currentPhoneSize = 1;
    /// <summary>
    /// World units along the target's up axis added before the NPC health bar is projected to the
    /// screen.
    /// </summary>
    public float UpFix = 1f;

    [Space]
    public GameObject NPCs;

    public GameObject SuperGT;

    [Header("NPC Health Indicator")]
    public RFadeCanvas NPCHPFade;

    [SerializeField] public RectTransform NPCHpIndicatorParent;
    [SerializeField] public Image HpNPCIndicator;
    
    public float TargetNPCHP;
    [Header("Pause-Menu")]
    public GameObject PauseScreen;

    public GameObject ControlsThatDisturbs;
    public GameObject MapContentSmall;
    public GameObject MapContentBig;
    /// <summary>
    /// NPCs still waiting to spawn; InstantiateNPCs adds to it and LateNpcSpawn takes one off per
    /// spawn.
    /// </summary>
    private int npccount;
  

    // Use this for initialization
    private void Start()
    {
        // The int overload of Random.Range excludes its upper bound, so any clip index can be
        // picked; volume starts at 0 so ControlManager can raise it after death.
        Wasted.clip = WastedClips[UnityEngine.Random.Range(0, WastedClips.Length)];
        Wasted.volume = 0f;
        Wasted.Stop();
        ctimer = 6f;
        MapContentBig.SetActive(false);
        MapContentSmall.SetActive(true);
        
    }

    /// <summary>
    /// Works only while the player is alive: it toggles the pause screen, sets ControlsThatDisturbs
    /// to the opposite, matches audio pause and timeScale to it, and always returns to the small
    /// map.
    /// </summary>
    public void Pause()
    { 
        if (player.died == false)
        {
            PauseScreen.SetActive(!PauseScreen.activeSelf);
            ControlsThatDisturbs.SetActive(!PauseScreen.activeSelf);

            AudioListener.pause = PauseScreen.activeSelf;
            if (PauseScreen.activeSelf)
            {
                Time.timeScale = 0f;
            }
            else
            {
                Time.timeScale = 1f;
            }

            MapContentBig.SetActive(false);
            MapContentSmall.SetActive(true);
            
        }
    }
    
    // Update is called once per frame
    private void Update()
    {
        // The parent turns with the minimap camera's yaw while the blip is reset to zero world
        // rotation, so the marker orbits but stays upright.
        NorthBlipParent.localEulerAngles = new Vector3(0,0,MinimapCamera.transform.eulerAngles.y);
        NorthBlip.eulerAngles = Vector3.zero;
        
        animateFloat += 0.2f * Time.deltaTime;
        if (animateFloat > 360)
        {
            animateFloat = 0f;
        }

        //Pause Input
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Pause();
        }
        //weapon animation display
        if (Wtimer > 8f)
        {
            // Once Wtimer passes 8 it stops counting and alpha eases toward 0 at rate 3 per second
            // until WeaponVisibleReset; before that alpha eases toward 0.8.
            WeaponsParent.alpha = Mathf.Lerp(WeaponsParent.alpha, 0f, 3f *
                                                                      Time.deltaTime);
        }
        else
        {
            WeaponsParent.alpha = Mathf.Lerp(WeaponsParent.alpha, 0.8f, 3f *
                                                                        Time.deltaTime);
            Wtimer += Time.deltaTime;
        }

        //limit earn money animation range
        CurrentMoney = Mathf.Lerp(CurrentMoney, smoothMoney, SmoothMoneyChanges * Time.deltaTime);
        // Rounded to a whole number, then left-padded to six digits: 345.6 becomes "346" and shows
        // "000346"; a string of seven or more characters matches no branch and leaves the old
        // text.
        moneySting = CurrentMoney.ToString("0");
        if (MoneyText)
        {
            if (moneySting.Length == 0)
            {
                MoneyText.text = "000000" + moneySting;
            }

            if (moneySting.Length == 1)
            {
                MoneyText.text = "00000" + moneySting;
            }

            if (moneySting.Length == 2)
            {
                MoneyText.text = "0000" + moneySting;
            }

            if (moneySting.Length == 3)
            {
                MoneyText.text = "000" + moneySting;
            }

            if (moneySting.Length == 4)
            {
                MoneyText.text = "00" + moneySting;
            }

            if (moneySting.Length == 5)
            {
                MoneyText.text = "0" + moneySting;
            }

            // Fill is Health / 100, so 100 health fills the ring; it runs only while MoneyText is
            // assigned, being inside that check.
            HealthRadius.fillAmount = player.Health / 100;
            if (moneySting.Length == 6)
            {
                MoneyText.text = moneySting;
            }
        }

        // PhoneManager runs last, after the control canvases and the NPC bar are set for this
        // frame.
        ControlManager();
        HPNPC();
        PhoneManager();
    }

    /// <summary>
    /// Each frame it eases the frame toward the target for the current state and size at rate 7 per
    /// second, and it also runs the cheat banner timer, the calling tune and the player's Call
    /// animator bool.
    /// </summary>
    private void PhoneManager()
    {
        if (phoneState.Equals(PhoneState.Off))
        {
            if (currentPhoneSize.Equals(1))
                PhoneFrame.anchoredPosition =
                    Vector2.Lerp(PhoneFrame.anchoredPosition, new Vector2(PhoneXPos.y, LargePhoneYPos.x),
                        7f * Time.deltaTime);

            if (currentPhoneSize.Equals(2))
                PhoneFrame.anchoredPosition =
                    Vector2.Lerp(PhoneFrame.anchoredPosition, new Vector2(PhoneXPos.x, SmallPhoneYPos.x),
                        7f * Time.deltaTime);


            // While Off, every page and both call screens are hidden and the lock screen shown, on
            // every frame.
            foreach (GameObject g in OtherPages)
            {
                g.SetActive(false);
            }

            CallScreen1.SetActive(false);
            CallScreen2.SetActive(false);
            LockScreen.SetActive(true);
        }


        // Call2 resets ctimer to 0 when a number matches, so the banner shows for 5 seconds after.
        ctimer += Time.deltaTime;
        if (ctimer > 5f)
        {
            CheatsActivated.Fade = true;
        }
        else
        {
            CheatsActivated.Fade = false;
        }

        //Calling Sound
        if (isCalling)
        {
            // callOnce starts false, so the first frame without a call runs Stop once and arms the
            // guard for the next call.
            if (callOnce)
            {
                callOnce = false;
                CallingTune.Play();
            }
        }
        else
        {
            if (callOnce == false)
            {
                callOnce = true;
                CallingTune.Stop();
            }
        }

        //call anim
        player.GetComponent<Animator>().SetBool("Call", isCalling);

        if (phoneState.Equals(PhoneState.On))
        {
            //Animate Phone Enable
            if (currentPhoneSize.Equals(1))
                PhoneFrame.anchoredPosition =
                    Vector2.Lerp(PhoneFrame.anchoredPosition, new Vector2(PhoneXPos.y, LargePhoneYPos.y),
                        7f * Time.deltaTime);
            if (currentPhoneSize.Equals(2))
                PhoneFrame.anchoredPosition =
                    Vector2.Lerp(PhoneFrame.anchoredPosition, new Vector2(PhoneXPos.x, SmallPhoneYPos.y),
                        7f * Time.deltaTime);

            // Opening the dial page moves On to Cheats, which lifts the frame to the z position;
            // the Cheats branch below returns to On once the page closes.
            if (DialPage.activeSelf)
            {
                phoneState = PhoneState.Cheats;
            }
        }

        if (currentPhoneSize.Equals(1))
            PhoneFrame.localScale = Vector3.one;
        else
            PhoneFrame.localScale = Vector3.one * 0.8f;
        //Animate Screen Switch
        if (phoneState.Equals(PhoneState.Cheats))
        {
            if (currentPhoneSize.Equals(1))
                PhoneFrame.anchoredPosition =
                    Vector2.Lerp(PhoneFrame.anchoredPosition, new Vector2(PhoneXPos.y, LargePhoneYPos.z),
                        7f * Time.deltaTime);
            if (currentPhoneSize.Equals(2))
                PhoneFrame.anchoredPosition =
                    Vector2.Lerp(PhoneFrame.anchoredPosition, new Vector2(PhoneXPos.x, SmallPhoneYPos.z),
                        7f * Time.deltaTime);
            if (DialPage.activeSelf == false)
            {
                phoneState = PhoneState.On;
            }
        }
        else
        {
            // Outside Cheats, one dialed character is removed per frame until dialIndex is 0;
            // seven digits clear in seven frames, and NumText is left unchanged here.
            if (dialIndex != 0)
            {
                dialIndex--;
                string temp = headerDial.text.Remove(dialIndex);
                headerDial.text = temp;
                dialString = temp;
            }
        }

        // The dial pad is blocked while a call runs so the number cannot change mid-call.
        DialPadBlock.SetActive(isCalling);


        if (phoneState != PhoneState.Off)
        {
            // Scrolls the lock-screen texture vertically by animateFloat while the phone is not
            // Off.
            AnimateScreenLock.uvRect = new Rect(0f, -animateFloat, 1f, 1f);
        }
    }

    /// <summary>
    /// A call starts only when something has been dialed and none is running: it swaps the dial
    /// page for the first call screen and schedules Call1 in 5 seconds.
    /// </summary>
    public void Call()
    {
        if (isCalling == false)
        {
            CallScreen1.SetActive(false);
            CallScreen2.SetActive(false);
        }

        if (dialString.Length > 0 && !IsInvoking("Call1") && !IsInvoking("Call1") && isCalling == false)
        {
            DialPage.SetActive(false);
            CallScreen1.SetActive(true);
            CallScreen2.SetActive(false);
            Invoke("Call1", 5f);
            isCalling = true;
        }
    }

    /// <summary>
    /// Shows the second call screen with the busy tone and schedules Call2 two seconds later, seven
    /// seconds after Call.
    /// </summary>
    private void Call1()
    {
        CallScreen1.SetActive(false);
        CallScreen2.SetActive(true);
        BusyTune.Play();
        Invoke("Call2", 2f);
        CancelInvoke("Call1");
    }

    /// <summary>
    /// NumText[0] holds the same text as dialString, since DialPad and BackSpace write both; after
    /// the checks the call ends, isUsingPhone is cleared and the lock screen shows.
    /// </summary>
    private void Call2()
    {
        if (NumText[0].text == "3625550100")
        {
            player.Health = 100f;
            ctimer = 0f;
            CheatActivatedTxt.text = "100% Health";

            AudioSource.PlayClipAtPoint(CheatActivatedClip, player.MainCamera.position, 0.6f);
        }

        // These numbers differ only by trailing zeros, one more zero for each extra NPC, from 1 to
        // 5.
        if (NumText[0].text == "6255550")
        {
            InstantiateNPCs(1);
            ctimer = 0f;
            CheatActivatedTxt.text = "1 NPC Spawned";
        }

        if (NumText[0].text == "62555500")
        {
            InstantiateNPCs(2);
            ctimer = 0f;
            CheatActivatedTxt.text = "2 NPC Spawned";
        }

        if (NumText[0].text == "625555000")
        {
            InstantiateNPCs(3);
            ctimer = 0f;
            CheatActivatedTxt.text = "3 NPC Spawned";
        }

        if (NumText[0].text == "6255550000")
        {
            InstantiateNPCs(4);
            ctimer = 0f;
            CheatActivatedTxt.text = "4 NPC Spawned";
        }

        if (NumText[0].text == "62555500000")
        {
            InstantiateNPCs(5);
            ctimer = 0f;
            CheatActivatedTxt.text = "5 NPC Spawned";
        }

        CallScreen1.SetActive(false);
        CallScreen2.SetActive(false);
        player.isUsingPhone = false;
        isCalling = false;
        LockScreen.SetActive(true);
        CancelInvoke("Call2");
    }

    /// <summary>
    /// Adds to the queue and starts a spawn chain 0.75 seconds later; InstantiateNPCs(3) spawns at
    /// 0.75, 1.5 and 2.25 seconds.
    /// </summary>
    private void InstantiateNPCs(int count)
    {
        npccount += count;
        if (npccount <= 0)
        {
            npccount = 0;
        }
        else
        {
            Invoke("LateNpcSpawn", 0.75f);
        }
    }

    private void LateNpcSpawn()
    {
        AudioSource.PlayClipAtPoint(CheatActivatedClip, player.MainCamera.position, 0.6f);
        GameObject g = Instantiate(NPCs);
        // Each NPC appears 2 units in front of the player, with the cheat sound played at the
        // camera.
        g.transform.position = player.transform.position + player.transform.forward * 2f;
        npccount--;
        if (npccount > 0)
        {
            Invoke("LateNpcSpawn", 0.75f);
        }
    }

    /// <summary>
    /// Cancelling both pending steps means Call2's effects never run; the dial page returns with
    /// the dialed text kept.
    /// </summary>
    public void HangUp()
    {
        isCalling = false;
        CallScreen1.SetActive(false);
        CallScreen2.SetActive(false);
        DialPage.SetActive(true);
        CancelInvoke("Call1");
        CancelInvoke("Call2");
    }

    /// <summary>
    /// Cycles the size and snaps the frame to the On position for the new size instead of easing
    /// there.
    /// </summary>
    public void PhoneSizeChange()
    {
        currentPhoneSize++;
        if (currentPhoneSize >= 3)
        {
            currentPhoneSize = 1;
        }

        if (currentPhoneSize.Equals(1))
            PhoneFrame.anchoredPosition = new Vector2(PhoneXPos.y, LargePhoneYPos.y);
        if (currentPhoneSize.Equals(2))
            PhoneFrame.anchoredPosition = new Vector2(PhoneXPos.x, SmallPhoneYPos.y);
    }


    /// <summary>
    /// Removes the last character and writes the shorter text to the header, dialString and every
    /// NumText; does nothing when dialIndex is 0.
    /// </summary>
    public void BackSpace()
    {
        if (dialIndex != 0)
        {
            dialIndex--;
            string temp = headerDial.text.Remove(dialIndex);
            headerDial.text = temp;
            dialString = temp;
            foreach (Text t in NumText) t.text = temp;
        }
    }

    /// <summary>
    /// Appends the pressed character, mirrors it to every display, and plays the key tone at a
    /// random pitch from 0.35 to 1.
    /// </summary>
    public void DialPad(string alphabet)
    {
        dialIndex++;
        dialString += alphabet;
        foreach (Text t in NumText)
        {
            t.text = dialString;
        }

        headerDial.text = dialString;
        DialTune.Play();
        DialTune.pitch = UnityEngine.Random.Range(0.35f, 1f);
    }

    /// <summary>
    /// The bar shows only when the target was hit by the player, is under 3 units away and the
    /// player is angry; fill is health / 100, placed at the target's screen point raised by UpFix,
    /// and TargetNPCHP copies the fill or is 0.
    /// </summary>
    private void HPNPC()
    {
        if (player.targetToFight != null)
        {
            if (player.targetToFight.HitByPlayer && player.TargetDistance < 3f && player.isAngry)
            {
                NPCHPFade.Fade = false;
                HpNPCIndicator.fillMethod = Image.FillMethod.Vertical;
                HpNPCIndicator.fillAmount = player.targetToFight.health / 100f;
                NPCHpIndicatorParent.position = player.MainCamera.GetComponent<Camera>().WorldToScreenPoint(
                    player.targetToFight.transform.position + player.targetToFight.transform.up * UpFix);
                TargetNPCHP = player.targetToFight.health / 100f;
            }
            else
            {
                NPCHPFade.Fade = true;
                TargetNPCHP = 0f;
            }
        }
        else
        {
            NPCHPFade.Fade = true;
            TargetNPCHP = 0f;
        }
    }
    

    /// <summary>
    /// While alive, one of the movement, swimming or car canvases shows according to the swimming
    /// and vehicle flags; swimming while in a vehicle matches no branch and keeps the last choice.
    /// </summary>
    private void ControlManager()
    {
        //controls default
        if (!player.isSwimming && !player.died && !player.isUsingVehicle)
        {
            MovementCanvas.Fade = false;
            SwimmingCanvas.Fade = true;
            CarCanvas.Fade = true;
        }

        //controls in swimming 
        if (player.isSwimming && !player.died && !player.isUsingVehicle)

        {
            SwimmingCanvas.Fade = false;
            MovementCanvas.Fade = true;
            CarCanvas.Fade = true;
        }

        //controls in car
        if (!player.isSwimming && !player.died && player.isUsingVehicle)
        {            
            SwimmingCanvas.Fade = true;
            MovementCanvas.Fade = true;
            CarCanvas.Fade = false;
        }

        if (player.died)
        {
            // The 0.0025 factor is not scaled by deltaTime, so the volume closes 0.25% of its gap
            // to 0.4 each frame, faster at higher frame rates.
            Wasted.volume = Mathf.Lerp(Wasted.volume, 0.4f, 0.0025f);
            // Checking this object's own fade first makes Wasted.Play run once per death.
            if (GetComponent<RFadeCanvas>().Fade == false)
            {
                GetComponent<RFadeCanvas>().Fade = true;
                Wasted.Play();
            }
        }

        //punch and gun buttons display

        if (player.CurrentWeapon == 0)
        {
            // Weapon 0 shows the punch button; any other value shows the gun buttons.
            PunchButton.Fade = false;
            GunButtons.Fade = true;
        }
        else
        {
            PunchButton.Fade = true;
            GunButtons.Fade = false;
        }
    }

    public void WeaponVisibleReset()
    {
        Wtimer = 0f;
    }

    /// <summary>
    /// Mathf.Round sends halves to the even number, so 12.5 adds 12 and 13.5 adds 14; the pickup
    /// also brings the weapon panel back.
    /// </summary>
    public void MoneyPickup(float value)
    {
        value = Mathf.Round(value);
        smoothMoney += value;
        WeaponVisibleReset();
    }
}
