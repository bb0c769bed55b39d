/*
 * Drives a third-person camera rig that follows the player every LateUpdate. Mouse movement or
 * drags on the right half of the touch screen build up yaw and pitch, which are clamped, smoothed
 * and applied to this transform; the rig is then placed at an offset from a follow target.
 * CameraModes then chooses the offset, pitch limits and field of view for the next frame from the
 * player's state (running, aiming, swimming, driving, dead) and from a "V" button that cycles
 * views. After death, DeathCamera steers the main camera's local rotation, time slows toward 0.4
 * and a grayscale filter fades in.
 */
using UnityEngine;
using CnControls;

public class PlayerCamera : MonoBehaviour
{
    public PlayerController player;
    public bool lockCursor;
    public float mouseSensitivity = 10;
    /// <summary>
    /// The clamp range used in LateUpdate; CameraModes overwrites it each frame from one of the
    /// per-mode ranges below.
    /// </summary>
    public Vector2 pitchMinMax = new Vector2(-40, 85);

    /// <summary>
    /// CameraModes rewrites this every frame (55 walking, 60 running, 95 after death), and the
    /// camera's field of view eases toward it.
    /// </summary>
    public float DefaultFOV = 55;
    public float rotationSmoothTime = .12f;
    /// <summary>
    /// Rate factor multiplied by deltaTime for the field-of-view, offset and reset-point lerps;
    /// aiming doubles it.
    /// </summary>
    public float SmoothChanges = 2f;
    public Vector2 AimPitch = new Vector2(-40, 85);
    public Vector2 pitchMinMax1 = new Vector2(-40, 85);
    public Vector2 pitchMinMax2 = new Vector2(-40, 85);
    public Vector2 pitchMinMax3 = new Vector2(-40, 85);
    public Vector2 pitchMinMax4 = new Vector2(-40, 85);
    public Vector2 pitchMinMaxSwim = new Vector2(10, 85);
    public Vector2 CarpitchMinMax1 = new Vector2(-40, 85);
    public Vector2 CarpitchMinMax2 = new Vector2(-40, 85);
    /// <summary>
    /// Chosen every frame: the player's hips while control is lost, otherwise TargetCam.
    /// </summary>
    private Transform target;
    public Transform TargetCam;
    /// <summary>
    /// Current offset in the rig's own axes (x right, y up, z distance behind the target), eased
    /// toward the active mode's offset.
    /// </summary>
    public Vector3 DefaultOffset;
    /// <summary>
    /// View index: V adds one, and it wraps to 0 at 4 on foot, at 2 in a vehicle, and is forced to
    /// 0 on death.
    /// </summary>
    private float modes;
    public Camera mainCam;
    /// <summary>
    /// SmoothDamp velocity state; it must persist between frames for the smoothing to work.
    /// </summary>
    private Vector3 rotationSmoothVelocity;
    private Vector3 currentRotation;

    private float yaw;
    public Animator anim;
    private float pitch;
    /// <summary>
    /// Weight of camera animator layer 2: set to 1 when Shake is raised, then decays toward 0.
    /// </summary>
    private float ShakeWeight;
    /// <summary>
    /// One-shot flag consumed by CamAnim, which only runs while the player is alive.
    /// </summary>
    public bool Shake;

    /// <summary>
    /// Mirrors Time.timeScale so the death slowdown can ease from its last value.
    /// </summary>
    private float timescale;
    /// <summary>
    /// Touch sensitivity from PlayerPrefs "mouse"; touch deltas are divided by (4 - sensitive), so
    /// larger values turn faster.
    /// </summary>
    private float sensitive;
    /// <summary>
    /// Copied from the player at the end of LateUpdate, so CameraModes sees the previous frame's
    /// value.
    /// </summary>
    private bool isAiming;
    public Transform CamPosReset;
    [Header("Camera Modes")]
    public Vector3 AimOffset;
    public Vector3 Offset1;
    public Vector3 Offset2;
    public Vector3 Offset3;
    public Vector3 Offset4;
    public Vector3 CarOffset1;
    public Vector3 CarOffset2;

    [Header("DeathCamera")]
    public Vector2 rotationRange = new Vector3(70, 70);
    public float rotationSpeed = 10;
    public float dampingTime = 0.2f;
    public bool autoZeroHorizontalOnMobile = false;
    public bool autoZeroVerticalOnMobile = true;
    /// <summary>
    /// Chooses between axis-driven look and absolute mouse-position look in DeathCamera.
    /// </summary>
    public bool relative = true;

    /// <summary>
    /// x is pitch and y is yaw, both offsets from m_OriginalRotation; the follow angles ease toward
    /// the target angles.
    /// </summary>
    Vector3 m_TargetAngles;
    Vector3 m_FollowAngles;
    Vector3 m_FollowVelocity;
    Quaternion m_OriginalRotation;

    float s;

    private void Start()
    {
        if (lockCursor)
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
        // Time.timeScale is global, so normal speed is restored here in case an earlier death
        // slowdown left it lowered.
        timescale = 1f;
        Time.timeScale = timescale;
        mainCam.GetComponent<CameraFilterPack_Color_GrayScale>().enabled = false;
        // Detached so the rig's position and rotation come only from this script, not from a
        // parent's movement.
        transform.parent = null;
        m_OriginalRotation = mainCam.transform.localRotation;
        if (PlayerPrefs.HasKey("mouse") == true)
        {
            sensitive = PlayerPrefs.GetFloat("mouse");
        }
        else
        {
            // The default is written back so later reads find a stored value.
            sensitive = 1.5f;
            PlayerPrefs.SetFloat("mouse", sensitive);
        }

    }
    /// <summary>
    /// Blends camera animator layers: layer 1 rises toward 1 only while the player's base state is
    /// tagged Run, isRunning is set and InputY is positive, and falls toward 0 otherwise; layer 2
    /// follows ShakeWeight.
    /// </summary>
    void CamAnim()
    {

        // A lerp factor of 3 * deltaTime decays roughly exponentially: at 60 fps each frame
        // removes 5% of the remaining weight.
        ShakeWeight = Mathf.Lerp(ShakeWeight, 0f, 3 * Time.deltaTime);
        // Both the current and the next state are checked, so the blend starts dropping as soon as
        // a transition into a LoseControl state begins.
        if (player.loseControl == true || player.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsTag("LoseControl") || player.GetComponent<Animator>().GetNextAnimatorStateInfo(0).IsTag("LoseControl"))
        {
            anim.SetLayerWeight(1, Mathf.Lerp(anim.GetLayerWeight(1), 0f, 3 * Time.deltaTime));
        }
        else if (player.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsTag("Run") == true && player.isRunning == true && player.GetComponent<Animator>().GetFloat("InputY") > 0f)
        {
            anim.SetLayerWeight(1, Mathf.Lerp(anim.GetLayerWeight(1), 1f, 3 * Time.deltaTime));
        }
        else
        {
            anim.SetLayerWeight(1, Mathf.Lerp(anim.GetLayerWeight(1), 0f, 3 * Time.deltaTime));
        }

        // Applied before Shake is consumed, so a new shake shows from the next call, already
        // decayed once (about 0.95 at 60 fps).
        anim.SetLayerWeight(2, ShakeWeight);

        if (Shake == true)
        {
            Shake = false;
            ShakeWeight = 1f;
        }
    }
    void LateUpdate()
    {
        if (PlayerPrefs.HasKey("mouse") == true)
        {
            sensitive = PlayerPrefs.GetFloat("mouse");
        }
        else
        {
            sensitive = 1.5f;
            PlayerPrefs.SetFloat("mouse", sensitive);
        }

        //---Touch Area---
        foreach (Touch touch in Input.touches)
        {
            if (touch.position.x > Screen.width / 2)
            {
                // With the default sensitivity of 1.5 the divisor is 2.5, so a 25-pixel drag turns
                // 10 degrees.
                yaw += touch.deltaPosition.x / (4f - sensitive);
                pitch -= touch.deltaPosition.y / (4f - sensitive);
            }
        }

        if (!Application.isMobilePlatform)
        {
            yaw += Input.GetAxis("Mouse X") * mouseSensitivity;
            pitch -= Input.GetAxis("Mouse Y") * mouseSensitivity;
        }
        //---Touch Area---

        pitch = Mathf.Clamp(pitch, pitchMinMax.x, pitchMinMax.y);
        // Yaw is never wrapped, so the smoothed value never has to jump across 360 degrees.
        currentRotation = Vector3.SmoothDamp(currentRotation, new Vector3(pitch, yaw), ref rotationSmoothVelocity, rotationSmoothTime);

        // After death the rig's rotation freezes and DeathCamera drives the view instead.
        if (!player.died)
        {
            transform.eulerAngles = currentRotation;
            CamAnim();
        }


        if (player.loseControl == true || player.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsTag("LoseControl") || player.GetComponent<Animator>().GetNextAnimatorStateInfo(0).IsTag("LoseControl"))
        {
            target = player.hips.transform;
        }
        else
        {
            target = TargetCam.transform;
        }

        mainCam.fieldOfView = Mathf.Lerp(mainCam.fieldOfView, DefaultFOV, SmoothChanges * Time.deltaTime);
        // Positive z places the camera behind the target: an offset of (0.5, 1.5, 3) puts it 3
        // units back, 0.5 right and 1.5 up.
        transform.position = target.position - transform.forward * DefaultOffset.z + transform.right * DefaultOffset.x + transform.up * DefaultOffset.y;
        // Runs after positioning, so the new offset and pitch limits take effect next frame.
        CameraModes();
        isAiming = player.isAiming;
    }
    private void CameraModes()
    {
        if (CnInputManager.GetButtonDown("V"))
        {
            modes += 1;
        }

        if (player.died)
        {
            DefaultFOV = 95f;
            DeathCamera();
            anim.enabled = false;
            // A fixed factor of 0.05 closes 5% of the gap each frame, so the slowdown is faster at
            // higher frame rates.
            timescale = Mathf.Lerp(timescale, 0.4f, 0.05f);
            Time.timeScale = timescale;
            mainCam.GetComponent<CameraFilterPack_Color_GrayScale>().enabled = true;
            // Unscaled time keeps the fade from being slowed by the slow motion itself.
            mainCam.GetComponent<CameraFilterPack_Color_GrayScale>()._Fade = Mathf.Lerp(mainCam.GetComponent<CameraFilterPack_Color_GrayScale>()._Fade, 0.95f, 2.5f * Time.unscaledDeltaTime);
            modes = 0;
        }
        else
        {
            if (player.isRunning == true)
            {
                DefaultFOV = 60f;
            }
            else
            {
                DefaultFOV = 55f;
            }
            if (pitch < -30f)
            {
                // Example: walking at pitch -35 gives 55 - (40 - 35) = 50.
                DefaultFOV = DefaultFOV - (40f + pitch);
            }
        }
        if (player.isUsingVehicle == false)
        {

            if (isAiming == false)
            {
                // With forward input, yaw is pulled until the camera's forward is perpendicular to
                // the player root's right, turning it behind the player; a dot of 0.5 with InputY
                // 1 turns 0.75 degrees per frame.
                yaw -= 10 * Vector3.Dot(transform.forward, player.transform.root.right) * 0.15f * player.GetComponent<Animator>().GetFloat("InputY");
                if (modes == 0)
                {
                    DefaultOffset = Vector3.Lerp(DefaultOffset, Offset1, SmoothChanges * Time.deltaTime);
                    if (player.isSwimming == false)
                    {
                        pitchMinMax = pitchMinMax1;
                    } else
                    {
                        pitchMinMax = pitchMinMaxSwim;
                    }
                }
                if (modes == 1)
                {
                    DefaultOffset = Vector3.Lerp(DefaultOffset, Offset2, SmoothChanges * Time.deltaTime);
                    if (player.isSwimming == false)
                    {
                        pitchMinMax = pitchMinMax2;
                    }
                    else
                    {
                        pitchMinMax = pitchMinMaxSwim;
                    }
                }
                if (modes == 2)
                {
                    DefaultOffset = Vector3.Lerp(DefaultOffset, Offset3, SmoothChanges * Time.deltaTime);
                    if (player.isSwimming == false)
                    {
                        pitchMinMax = pitchMinMax3;
                    }
                    else
                    {
                        pitchMinMax = pitchMinMaxSwim;
                    }
                }
                if (modes == 3)
                {

                    DefaultOffset = Vector3.Lerp(DefaultOffset, Offset4, SmoothChanges * Time.deltaTime);
                    if (player.isSwimming == false)
                    {
                        pitchMinMax = pitchMinMax4;
                    }
                    else
                    {
                        pitchMinMax = pitchMinMaxSwim;
                    }
                    // The RCameraWall component stays enabled only outside mode 3 and when the
                    // offset's z exceeds 0.85.
                    GetComponent<RCameraWall>().enabled = false;
                }
                else if (DefaultOffset.z > 0.85f)
                {
                    GetComponent<RCameraWall>().enabled = true;
                }
                else
                {
                    GetComponent<RCameraWall>().enabled = false;
                }
                // Wraps after the mode branches, so on the frame modes reaches 4 no offset is
                // applied and mode 0 resumes next frame.
                if (modes >= 4)
                {
                    modes = 0;
                }
            }
            else
            {
                DefaultOffset = Vector3.Lerp(DefaultOffset, AimOffset, (SmoothChanges + SmoothChanges) * Time.deltaTime);
                pitchMinMax = AimPitch;
                GetComponent<RCameraWall>().enabled = false;
            }
        }
        else
        {
            if (CnInputManager.GetButton("W"))
            {
                // W pulls the camera toward the root's forward; S uses the negated factor, which
                // makes facing the rear the stable direction.
                yaw -= 10 * Vector3.Dot(transform.forward, player.transform.root.right) * 0.75f;
                pitch = Mathf.Lerp(pitch, 3.5f, 4f * Time.deltaTime);
            }
            if (CnInputManager.GetButton("S"))
            {
                yaw -= 10 * Vector3.Dot(transform.forward, player.transform.root.right) * -0.75f;
                pitch = Mathf.Lerp(pitch, 3.5f, 4f * Time.deltaTime);
            }
            if (modes == 0)
            {
                DefaultOffset = Vector3.Lerp(DefaultOffset, CarOffset1, SmoothChanges * Time.deltaTime);
                pitchMinMax = CarpitchMinMax1;
            }
            if (modes == 1)
            {
                DefaultOffset = Vector3.Lerp(DefaultOffset, CarOffset2, SmoothChanges * Time.deltaTime);
                pitchMinMax = CarpitchMinMax2;
            }
            // The vehicle view has only two modes.
            if (modes >= 2)
            {
                modes = 0;
            }
        }

        if (GetComponent<RCameraWall>().enabled == false)
        {
            // Whenever the RCameraWall component is off, the reset point eases back to 1.5 units
            // behind along local z.
            CamPosReset.transform.localPosition = Vector3.Lerp(CamPosReset.transform.localPosition, new Vector3(0, 0, -1.5f), SmoothChanges * Time.deltaTime);
        }
    }

    void DeathCamera()
    {
        // The rig has no parent, so this sets its world rotation to the main camera's stored local
        // rotation.
        transform.localRotation = m_OriginalRotation;
        float xAxisValue, yAxisValue;

        if (relative)
        {
            xAxisValue = Input.GetAxis("Mouse X");
            yAxisValue = Input.GetAxis("Mouse Y");

            // Target and follow shift by the same 360 degrees, so the gap SmoothDamp closes stays
            // the same.
            if (m_TargetAngles.y > 180)
            {
                m_TargetAngles.y -= 360;
                m_FollowAngles.y -= 360;
            }
            if (m_TargetAngles.x > 180)
            {
                m_TargetAngles.x -= 360;
                m_FollowAngles.x -= 360;
            }
            if (m_TargetAngles.y < -180)
            {
                m_TargetAngles.y += 360;
                m_FollowAngles.y += 360;
            }
            if (m_TargetAngles.x < -180)
            {
                m_TargetAngles.x += 360;
                m_FollowAngles.x += 360;
            }

            foreach (Touch touch in Input.touches)
            {
                if (touch.position.x > Screen.width / 2)
                {
                    m_TargetAngles.y += touch.deltaPosition.x / 2.5f;
                    m_TargetAngles.x += touch.deltaPosition.y / 2.5f;
                }
            }

            if (!Application.isMobilePlatform)
            {
                m_TargetAngles.y += Input.GetAxis("Mouse X") * mouseSensitivity;
                m_TargetAngles.x += Input.GetAxis("Mouse Y") * mouseSensitivity;
            }

            // The final targets come from the axis values read at the top: 0 maps to the range's
            // center and 1 maps to half the range, so Mouse X 0.5 with a range of 70 gives
            // lerp(-35, 35, 0.75) = 17.5.
            m_TargetAngles.y = Mathf.Lerp(-rotationRange.y * 0.5f, rotationRange.y * 0.5f, xAxisValue * 0.5f + 0.5f);
            m_TargetAngles.x = Mathf.Lerp(-rotationRange.x * 0.5f, rotationRange.x * 0.5f, yAxisValue * 0.5f + 0.5f);
            m_TargetAngles.y = Mathf.Clamp(m_TargetAngles.y, -rotationRange.y * 0.5f, rotationRange.y * 0.5f);
            m_TargetAngles.x = Mathf.Clamp(m_TargetAngles.x, -rotationRange.x * 0.5f, rotationRange.x * 0.5f);
        }

        else
        {
            xAxisValue = Input.mousePosition.x;
            yAxisValue = Input.mousePosition.y;

            // The screen center maps to 0 and the right edge maps to +35 when the range is 70.
            m_TargetAngles.y = Mathf.Lerp(-rotationRange.y * 0.5f, rotationRange.y * 0.5f, xAxisValue / Screen.width);
            m_TargetAngles.x = Mathf.Lerp(-rotationRange.x * 0.5f, rotationRange.x * 0.5f, yAxisValue / Screen.height);
        }

        m_FollowAngles = Vector3.SmoothDamp(m_FollowAngles, m_TargetAngles, ref m_FollowVelocity, dampingTime);

        // x is negated because a positive Euler x tilts the camera downward, so upward input looks
        // up.
        mainCam.transform.localRotation = m_OriginalRotation * Quaternion.Euler(-m_FollowAngles.x, m_FollowAngles.y, 0);
    }
}
