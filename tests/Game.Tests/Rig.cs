/*
 * Builds in code the player scene the tests run against and wires the references between its
 * parts. These parts are: a ground box; the player with its animator states; a kinematic skeleton
 * with joints; fists and an RPG with inactive rocket, whizz and explosion prefabs; a camera rig;
 * an active-ragdoll animator; the HUD with its phone screens; and an NPC prefab. Player returns a
 * PlayerRig holding every part, and Ready adds half a second of frames. RigAnimatorLinks supplies
 * the base-layer transitions driven by the Run, Swim and Aim bools. Small helpers create objects,
 * UI elements, colliders, fading canvases and audio sources.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CnControls;

// The player as the game scene joins it: body, weapons, HUD, camera rig, active ragdoll, ground.
public class PlayerRig
{
    /// <summary>
    /// ground, camRig, hudRoot, ragdollRoot and the four prefabs are separate root objects, not
    /// children of root, so moving root does not move them.
    /// </summary>
    public GameObject root, ground, camRig, hudRoot, ragdollRoot, npcPrefab, rocket, wizz, explosion;
    public PlayerController player; public Animator anim; public CharacterController controller;
    public PlayerVehicle vehicle; public RagdollHelper helper; public Rigidbody hips; public Rigidbody[] bones;
    public Transform holder, targetCam, camPosReset; public Weapon fists, rpg; public GameObject[] icons;
    public HUDManager hud; public SimpleJoystick joystick; public Camera minimap;
    public PlayerCamera cam; public RCameraWall wall; public Animator camAnim; public Camera camera;
    public ActiveRagdoll ragdoll; public Animator ragdollAnim; public ConfigurableJoint[] joints;
}

// The controller's parameter transitions (Run, Swim, Aim), which the stand-in's Animator lacks.
public class RigAnimatorLinks : MonoBehaviour
{
    public Animator a;
    void LateUpdate()
    {
        // Runs once per frame on layer 0 only and waits while a transition is running, so one
        // crossfade finishes before the next is chosen.
        if (!a.enabled || a.IsInTransition(0)) return;
        AnimatorStateInfo s = a.GetCurrentAnimatorStateInfo(0);
        // WalkSideways carries the Walk tag, so with Run set it goes to Run before its Aim check
        // is reached. In the else branch each && pair binds before the ||, which makes the three
        // return-to-Walk cases independent.
        if (s.IsTag("Walk") && a.GetBool("Run")) a.CrossFade("Run", 0.2f);
        else if (s.IsTag("Run") && !a.GetBool("Run") || s.IsTag("Swimming") && !a.GetBool("Swim") || s.IsName("WalkSideways") && !a.GetBool("Aim")) a.CrossFade("Walk", 0.2f);
    }
}

public static class Rig
{
    // Player animator layers: 0 base, 1 action (punches), 2 upper body (weapon, hits), 3 phone, 4 RPG.
    public const int RPGLayer = 4;
    /// <summary>
    /// Shared with the player controller and used as the layer 1 Fight states, which return to Null
    /// after 0.8 s.
    /// </summary>
    public static readonly string[] CombatAnims = { "CrossPunch", "PunchHead", "PunchHeadRight", "Uppercut", "KickingLow", "Kicking" };
    /// <summary>
    /// Parallel arrays: boneParents gives each bone's parent index, with -1 meaning the hips, and
    /// bonePos gives its local offset. For example, LeftForeArm (3) hangs under LeftArm (2), 0.3 to
    /// the left. Every parent index is lower than its child's index.
    /// </summary>
    static readonly string[] boneNames = { "Spine", "Head", "LeftArm", "LeftForeArm", "RightArm", "RightForeArm", "LeftUpLeg", "LeftLeg", "RightUpLeg", "RightLeg" };
    static readonly int[] boneParents = { -1, 0, 0, 2, 0, 4, -1, 6, -1, 8 };
    static readonly Vector3[] bonePos = { V(0, .2f, 0), V(0, .45f, 0), V(-.2f, .35f, 0), V(-.3f, 0, 0), V(.2f, .35f, 0), V(.3f, 0, 0), V(-.1f, -.05f, 0), V(0, -.45f, 0), V(.1f, -.05f, 0), V(0, -.45f, 0) };

    static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);
    public static int Layer(string name) => LayerMask.NameToLayer(name);
    /// <summary>
    /// Sets one bit per layer index; layers 8 and 9, for example, give 0x300.
    /// </summary>
    public static int Mask(params string[] names) { int m = 0; foreach (string n in names) m |= 1 << Layer(n); return m; }
    // The player after half a second of frames: started and standing on the ground.
    public static PlayerRig Ready()
    {
        PlayerRig r = Player();
        Host.Run(0.5f);
        return r;
    }
    public static AudioClip Clip(string name, float seconds) => new AudioClip(name, seconds);
    // Holds a button (or key) down for one frame, runs that frame, and releases it.
    public static void Press(string button, float frame = 1f / 60f) { Input.SetButton(button, true); Host.Frame(frame); Input.SetButton(button, false); }
    public static void Press(KeyCode key, float frame = 1f / 60f) { Input.SetKey(key, true); Host.Frame(frame); Input.SetKey(key, false); }

    /// <summary>
    /// UI objects get a RectTransform when created. SetParent with worldPositionStays false keeps
    /// pos as a local position, and the active flag is applied last, after parenting.
    /// </summary>
    public static GameObject Obj(string name, Transform parent = null, Vector3 pos = default, bool active = true, bool ui = false)
    {
        var g = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        g.transform.SetParent(parent, false); g.transform.localPosition = pos; g.SetActive(active); return g;
    }
    public static T Add<T>(string name, Transform parent = null, Vector3 pos = default) where T : Component => Obj(name, parent, pos).AddComponent<T>();
    static GameObject UI(string name, Transform parent, bool active = true) => Obj(name, parent, default, active, true);
    static T UI<T>(string name, Transform parent) where T : Component => UI(name, parent).AddComponent<T>();
    static RectTransform Rect(string name, Transform parent) => (RectTransform)UI(name, parent).transform;
    /// <summary>
    /// The start state matches the flag: a fading canvas starts at alpha 0 with Fade true, and a
    /// shown one at alpha 1 with Fade false.
    /// </summary>
    static RFadeCanvas Fade(string name, Transform parent, bool fade)
    {
        var g = UI(name, parent); g.AddComponent<CanvasGroup>().alpha = fade ? 0 : 1;
        var f = g.AddComponent<RFadeCanvas>(); f.Fade = fade; return f;
    }
    static AudioSource Source(string name, Transform parent, AudioClip clip) { var s = Add<AudioSource>(name, parent); s.clip = clip; return s; }

    /// <summary>
    /// center becomes the object's position, not the collider's center offset.
    /// </summary>
    public static BoxCollider Box(string name, Vector3 center, Vector3 size, string layer = "Default")
    { var b = Add<BoxCollider>(name, null, center); b.size = size; b.gameObject.layer = Layer(layer); return b; }

    // States of one layer and tag; with a length each goes on to next.
    public static void States(Animator a, int layer, string tag, float length, string next, params string[] names)
    { foreach (string n in names) a.AddState(n, layer, tag, length, next); }

    public static PlayerRig Player(Vector3 at = default)
    {
        var r = new PlayerRig();
        // One unit tall and centered half a unit down, so the ground's top lies at at.y.
        r.ground = Box("Ground", at + V(0, -.5f, 0), V(500, 1, 500), "Ground").gameObject;
        var go = r.root = Obj("Player");
        go.tag = "Player"; go.layer = Layer("Player"); Transform pt = go.transform;
        var a = r.anim = go.AddComponent<Animator>();
        var cc = r.controller = go.AddComponent<CharacterController>();
        cc.center = V(0, 1, 0); cc.radius = .3f;
        r.helper = go.AddComponent<RagdollHelper>();
        var p = r.player = go.AddComponent<PlayerController>();
        var v = r.vehicle = go.AddComponent<PlayerVehicle>();
        go.AddComponent<RigAnimatorLinks>().a = a;

        void S(int l, string tag, float len, string next, params string[] n) => States(a, l, tag, len, next, n);
        // Layer 0 holds locomotion, get-up (LoseControl, 2 s) and car states. Layer 1 holds
        // punches, layer 2 upper-body weapon and hit states, layer 3 the phone and layer 4 the
        // RPG. With a length, RunStart runs 0.5 s into Run and CarEnter 2 s into CarSit.
        S(0, "Walk", 0, null, "Walk", "WalkSideways"); S(0, "Run", 0, null, "Run");
        S(0, "Run", .5f, "Run", "RunStart"); S(0, "", .6f, "Walk", "RunStop");
        S(0, "Turn", .6f, "Walk", "TurnR180"); S(0, "Skid", .6f, "Run", "Skid180");
        S(0, "Jump", 1, "Walk", "Jump", "Jump_Walk"); S(0, "Swimming", 0, null, "Swim");
        S(0, "LoseControl", 2, "Walk", "StandBack", "StandFront");
        S(0, "Hit", .6f, "Walk", "HeadHit", "HeadHitR", "HeadHitL");
        S(0, "CarIK", 2, "CarSit", "CarEnter"); S(0, "CarIK", 1, "CarSit", "CarEnterDirect");
        S(0, "CarIK", 0, null, "CarSit"); S(0, "", 1.5f, "CarExitClose", "CarExit");
        S(0, "", .5f, "Walk", "CarExitClose"); S(0, "LoseControl", 1.5f, "Walk", "CarDive");
        S(1, "Walk", 0, null, "Null"); S(1, "Fight", .8f, "Null", CombatAnims);
        S(2, "", 0, null, "Null", "WeaponNull"); S(2, "", .5f, "Null", "WeaponSwitch");
        S(2, "", .8f, "Null", "Thalli"); S(2, "RPG", 0, null, "RPGAiming");
        S(2, "Hit", .5f, "Null", "HeadHit1", "HeadHitR1", "HeadHitL1");
        S(3, "", 0, null, "PhoneIdle"); S(4, "", 0, null, "RPGNull");
        S(4, "RPG", 0, null, "RPGIdle"); S(4, "RPG", .75f, "RPGIdle", "RPGShoot");
        S(4, "RPG", 1, "RPGIdle", "RPGReload");

        // Skeleton: kinematic bodies with colliders; a joint on every bone but the hips.
        r.hips = Body(Obj("mixamorig:Hips", pt, V(0, 1, 0)));
        // Building in index order works because each bone's parent is built before it. The hips
        // get no joint, and each joint connects a bone to its parent.
        r.bones = new Rigidbody[10]; r.joints = new ConfigurableJoint[10];
        for (int i = 0; i < 10; i++)
        {
            Rigidbody up = boneParents[i] < 0 ? r.hips : r.bones[boneParents[i]];
            r.bones[i] = Body(Obj("mixamorig:" + boneNames[i], up.transform, bonePos[i]));
            (r.joints[i] = r.bones[i].gameObject.AddComponent<ConfigurableJoint>()).connectedBody = up;
        }
        // The weapon holder hangs off bone 5, RightForeArm.
        r.holder = Obj("Holder", r.bones[5].transform, V(.25f, 0, 0)).transform;
        r.targetCam = Obj("TargetCam", pt, V(0, 1.6f, 0)).transform;

        // Slot 0 the fists, slot 7 the RPG; its prefabs are inactive.
        var ex = (r.explosion = Obj("Explosion", null, default, false)).AddComponent<ExplotionPhysics>(); int hit = Mask("Default", "Ground", "NPC", "Vehicle");
        ex.NPCLayer = Mask("NPC"); ex.NPCParts = Mask("NpcParts"); ex.VehicleLayer = Mask("Vehicle"); ex.DefaultLayers = Mask("Default");
        Add<Projector>("Decal", r.explosion.transform);
        var rb = (r.rocket = Obj("Rocket", null, default, false)).AddComponent<RPGBullet>();
        rb.Layers = hit; rb.VehicleLayer = Mask("Vehicle"); rb.Explotion = r.explosion;
        var wz = (r.wizz = Obj("RocketWizz", null, default, false)).AddComponent<BulletWizzTransform>();
        wz.audioSound = r.wizz.AddComponent<AudioSource>(); wz.wizzSounds = new[] { Clip("Wizz", 1) };
        r.fists = Gun("Fists", r.holder);
        var rpg = (r.rpg = Gun("RPG", r.holder)).rpg;
        rpg.isRPG = true; rpg.reloadTime = 2; rpg.Rocket = r.rocket; rpg.RocketWizz = r.wizz;
        rpg.RocketInRPG = Obj("RocketInRPG", r.rpg.transform, V(0, 0, .5f));
        rpg.RPGPos = Obj("RPGPos", r.rpg.transform, V(0, 0, .9f)).transform;
        // The RPG is deactivated after setup, so only the fists are out at start. This RPGLayer is
        // a layer mask, while p.RPGLayer below is an animator layer index.
        rpg.RPGLayer = hit; r.rpg.gameObject.SetActive(false);

        var cr = r.camRig = Obj("CameraRig", null, at + V(0, 1.6f, 0));
        var c = r.cam = cr.AddComponent<PlayerCamera>(); r.wall = cr.AddComponent<RCameraWall>();
        var ca = r.camAnim = cr.AddComponent<Animator>();
        string[] cl = { "CamIdle", "CamRun", "CamShake" };
        // The camera animator has idle, run and shake on layers 0, 1 and 2.
        for (int l = 0; l < 3; l++) ca.AddState(cl[l], l);
        r.camPosReset = Obj("CamPosReset", cr.transform, V(0, 0, -1.5f)).transform;
        // The main camera sits under CamPosReset, 1.5 units behind the camera rig.
        var cg = Obj("Main Camera", r.camPosReset); cg.tag = "MainCamera"; r.camera = cg.AddComponent<Camera>();
        cg.AddComponent<CameraFilterPack_Color_GrayScale>(); cg.AddComponent<AudioListener>();
        c.player = p; c.TargetCam = r.targetCam; c.mainCam = r.camera; c.anim = ca; c.CamPosReset = r.camPosReset;
        c.Offset1 = V(.35f, .15f, 2.2f); c.Offset2 = V(.5f, .3f, 3.2f); c.Offset3 = V(.6f, .6f, 4.5f); c.Offset4 = V(.2f, .1f, .6f);
        c.CarOffset1 = V(0, 1, 6); c.CarOffset2 = V(0, 1.8f, 9); c.AimOffset = V(.6f, .05f, 1.2f);
        c.DefaultOffset = c.Offset1;
        // Both weapons take the main camera's transform as their camera.
        r.fists.MainCam = r.rpg.MainCam = cg.transform;

        // Active ragdoll: its own animated skeleton drives the player's joints.
        var rg = r.ragdollRoot = Obj("RagdollAnimator", null, at);
        var ra = r.ragdollAnim = rg.AddComponent<Animator>();
        States(ra, 0, "", 0, null, "Pain", "Teeter", "Teeter2", "UppercutHit", "KnockedOut", "DeathLeft", "CarDive");
        string[] rl = { "Duck", "NoAction", "Struggle", "Arms", "RagdollNull" };
        // Duck through RagdollNull go on layers 1 to 5, and a Ragdoll-tagged state joins
        // RagdollNull on layer 5.
        for (int l = 1; l < 6; l++) ra.AddState(rl[l - 1], l);
        ra.AddState("Ragdoll", 5, "Ragdoll");
        var ar = r.ragdoll = rg.AddComponent<ActiveRagdoll>();
        ar._anim = ra; ar._player = p; ar.rayMask = Mask("Ground"); ar.playerParts = r.joints; ar.Head = r.joints[1];
        // One target per bone name, in joint order, so targetParts[i] pairs with playerParts[i];
        // Head is joint 1.
        ar.targetParts = Array.ConvertAll(boneNames, n => Obj(n + "Target", rg.transform).transform);
        ar.voice = rg.AddComponent<AudioSource>(); ar.screaming = new[] { Clip("Scream", 2) }; ar.pain = new[] { Clip("Pain", 1) };

        var h = r.hudRoot = UI("HUD", null); Transform ht = h.transform;
        h.AddComponent<CanvasGroup>(); h.AddComponent<RFadeCanvas>().Fade = false;
        var u = r.hud = h.AddComponent<HUDManager>();
        u.player = p; p.hudManager = u; var rad = u.NorthBlipParent = Rect("Radar", ht);
        u.NorthBlip = Rect("NorthBlip", rad); u.HealthRadius = UI<Image>("HealthRing", rad);
        u.MinimapCamera = r.minimap = Add<Camera>("MinimapCamera", pt, V(0, 60, 0));
        u.WastedClips = new[] { Clip("Wasted1", 4), Clip("Wasted2", 4.5f) }; u.Wasted = Source("Wasted", ht, null);
        Transform ct = (u.ControlsThatDisturbs = UI("Controls", ht)).transform;
        u.MovementCanvas = Fade("MovementControls", ct, false); u.SwimmingCanvas = Fade("SwimmingControls", ct, true);
        u.CarCanvas = Fade("CarControls", ct, true); u.PunchButton = Fade("PunchButton", ct, false);
        u.GunButtons = Fade("GunButtons", ct, true); v.CarEnterButton = Fade("CarEnterButton", ct, true);
        r.joystick = UI<SimpleJoystick>("Joystick", u.MovementCanvas.transform);
        u.WeaponsParent = UI<CanvasGroup>("Weapons", ht); r.icons = new GameObject[8];
        // Eight icons match the eight weapon slots, and only icon 0, for the fists, starts active.
        for (int i = 0; i < 8; i++) r.icons[i] = UI("WeaponIcon" + i, u.WeaponsParent.transform, i == 0);
        u.MoneyText = UI<Text>("Money", ht);
        var pf = u.PhoneFrame = Rect("PhoneFrame", ht); u.AnimateScreenLock = UI<RawImage>("ScreenLockImage", pf);
        // Within the phone frame, only the lock screen starts shown; the dial page also appears in
        // OtherPages.
        u.LockScreen = UI("LockScreen", pf); u.DialPage = UI("DialPage", pf, false);
        u.OtherPages = new[] { UI("HomePage", pf, false), u.DialPage };
        u.CallScreen1 = UI("CallScreen1", pf, false); u.CallScreen2 = UI("CallScreen2", pf, false);
        u.DialPadBlock = UI("DialPadBlock", pf, false); u.headerDial = UI<Text>("HeaderNumber", pf);
        // The dial page's number and the calling screen's number are the two texts the phone tests
        // expect to mirror the dialed string.
        u.NumText = new[] { UI<Text>("Number", u.DialPage.transform), UI<Text>("CallingNumber", u.CallScreen1.transform) };
        u.DialTune = Source("DialTune", pf, Clip("Dial", .2f)); u.CallingTune = Source("CallingTune", pf, Clip("Calling", 5));
        u.BusyTune = Source("BusyTune", pf, Clip("Busy", 2)); u.CheatsActivated = Fade("CheatBanner", ht, true);
        u.CheatActivatedTxt = UI<Text>("CheatText", u.CheatsActivated.transform); u.CheatActivatedClip = Clip("Cheat", 1.5f);
        u.NPCHpIndicatorParent = (RectTransform)(u.NPCHPFade = Fade("NPCHealth", ht, true)).transform;
        u.HpNPCIndicator = UI<Image>("NPCHealthBar", u.NPCHpIndicatorParent);
        u.PauseScreen = UI("PauseScreen", ht, false); u.MapContentSmall = UI("MapSmall", ht); u.MapContentBig = UI("MapBig", ht, false);
        // The inactive, NPC-tagged prefab is the HUD's NPCs object, whose NPC(Clone) copies the
        // phone tests count.
        var npc = r.npcPrefab = u.NPCs = Obj("NPC", null, default, false); npc.tag = "NPC"; npc.layer = Layer("NPC");

        p.camControl = c; p.MainCamera = cg.transform; p.Joystick = r.joystick;
        // The phone object sits on bone 3, LeftForeArm, and stays hidden until used.
        p.GroundLayer = Mask("Ground"); p.CombatMask = Mask("NPC"); p.PhoneObj = Obj("Phone", r.bones[3].transform, V(.25f, 0, 0), false);
        p.RPGLayer = RPGLayer; p.CombatAnims = CombatAnims; p.HitClips = new[] { Clip("Hit1", .4f), Clip("Hit2", .5f) };
        // Slot 0 holds the fists and slot 7 the RPG; the other six slots stay null.
        p.weapons = new Weapon[8]; p.weapons[0] = r.fists; p.weapons[7] = r.rpg; p.WeaponIcons = r.icons;
        p.AimWeight = Vector2.one; p.PistolAimOffset = V(0, 0, 10); p.Holder = r.holder; p.ragdollActive = ar; p.hips = r.hips; p.helper = r.helper;
        p.RagdollDistance = 5;
        v.VehicleLayer = Mask("Vehicle"); v.SmoothPosRot = new Vector2(3, 3);
        // The animation names match layer 0 car states, whose lengths chain CarEnter into CarSit
        // and CarExit into CarExitClose.
        v.carSetup = new PlayerVehicle.CarDriving { _anim = a, EnterAnimation = "CarEnter", EnterDirectlyAnimation = "CarEnterDirect",
            SitAnimation = "CarSit", ExitAnimation = "CarExit", ExitCloseAnimation = "CarExitClose", DiveAnimation = "CarDive" };
        // Moved last: the player's children follow root, while the ground, camera rig and ragdoll
        // root were placed relative to at directly.
        pt.position = at;
        return r;
    }

    static Rigidbody Body(GameObject g)
    {
        // Each bone gets a 0.2-unit box collider, an impact check and a body that starts
        // kinematic. The fall test expects the hips kinematic again after recovery.
        g.AddComponent<BoxCollider>().size = V(.2f, .2f, .2f); g.AddComponent<PlayerImpactCheck>();
        var b = g.AddComponent<Rigidbody>(); b.isKinematic = true; return b;
    }
    // Unity's serializer makes the [Serializable] RPG block; C# leaves it null.
    static Weapon Gun(string name, Transform holder) { var w = Add<Weapon>(name, holder); w.rpg = new Weapon.RPG(); return w; }
}
