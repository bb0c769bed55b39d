/*
 * Exercises the scene upkeep component. Build wires a SceneManagers instance to a player rig, a
 * sea material, triggers, a water ring, a fade canvas, camera effects and LOD distances, and
 * registers a "City" scene whose load increments a counter. Lod places buildings along x so their
 * distance from the player picks a detail level. Each test then advances frames through Host and
 * checks one behaviour: sea scrolling, LOD visibility, the ring following the player inside the
 * wave trigger, the delayed reload after death, the effect buttons, or which events set
 * Trigger.Triggered.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class SceneUpkeepTests : World
{
    PlayerRig r;
    /// <summary>
    /// Counts loads of "City". The death test expects it to stay 0 while the fade runs and to reach
    /// 1 half a second later.
    /// </summary>
    int loads;

    SceneManagers Build()
    {
        r = Rig.Player();
        var s = Rig.Add<SceneManagers>("SceneManagers");
        s.player = r.player;
        s.SeaMaterial = new Material(); s.OffsetValue = "_WaveOffset"; s.SmoothWaves = 0.1f;
        s.SeaTrigger = Rig.Add<Trigger>("Sea");
        s.WaterWaveTrigger = Rig.Add<Trigger>("WaveTrigger");
        s.WaterRing = Rig.Obj("WaterRing", null, new Vector3(0, 0.2f, 0));
        var black = Rig.Obj("BlackFade", null, default, true, true);
        black.AddComponent<CanvasGroup>();
        (s.BlackFade = black.AddComponent<RFadeCanvas>()).Fade = false;
        s.DeathCoolDown = 3; s.SceneName = "City";
        Host.RegisterScene("City", () => loads++);
        s.Screen = Rig.Obj("Screen");
        s.fxPro = r.camera.gameObject.AddComponent<FxPro>();
        s.bloom = r.camera.gameObject.AddComponent<Bloom>();
        s.bo = r.camera.gameObject.AddComponent<BloomOptimized>();
        // These distances are applied to LODs present at start. The near building (30) is inside
        // 50, the mid one (70) is between 50 and 100, and the far one (150) is past 100.
        s.LodSetup = new Vector2(50, 100);
        return s;
    }

    static RLOD Lod(float x)
    {
        var g = Rig.Obj("Building", null, new Vector3(x, 0, 0));
        g.AddComponent<MeshRenderer>(); g.AddComponent<AutomaticLOD>();
        Rig.Obj("LOD1", g.transform);
        return g.AddComponent<RLOD>();
    }

    /// <summary>
    /// Pairs the full mesh renderer's state with the lods object's active state. {true,false} means
    /// full detail, {false,true} means reduced detail, and {false,false} means hidden.
    /// </summary>
    static bool[] Shown(RLOD l) => new[] { l.GetComponent<MeshRenderer>().enabled, l.lods.activeSelf };

    [Fact]
    public void SeaScrollsLodsSwitchRingFollowsAndDeathReloads()
    {
        SceneManagers s = Build();
        RLOD near = Lod(30), mid = Lod(70), far = Lod(150);
        Host.Run(1f);
        // With SmoothWaves at 0.1 and one second run, the x offset is expected to reach 0.1.
        Assert.Equal(0.1f, s.SeaMaterial.GetTextureOffset("_WaveOffset").x, 3);
        Assert.Equal(new Vector2(50, 100), far.Dist);
        // The nearest building is expected to lose its AutomaticLOD component.
        Assert.Null(near.GetComponent<AutomaticLOD>());
        Assert.Equal(new[] { true, false }, Shown(near));
        Assert.Equal(new[] { false, true }, Shown(mid));
        Assert.Equal(new[] { false, false }, Shown(far));
        Assert.False(s.WaterRing.activeSelf);
        // Inside the wave trigger, the ring should show on the next frame at the player's x and z,
        // keeping its 0.2 height.
        s.WaterWaveTrigger.SendMessage("OnTriggerEnter", r.controller);
        r.root.transform.position = new Vector3(4, 0, 6);
        Host.Frame();
        Assert.True(s.WaterRing.activeSelf);
        Assert.Equal(new Vector3(4, 0.2f, 6), s.WaterRing.transform.position);
        s.WaterWaveTrigger.SendMessage("OnTriggerExit", r.controller);
        Host.Frame();
        Assert.False(s.WaterRing.activeSelf);

        r.player.Health = -1;
        float died = Time.time;
        // Frames until the fade starts. The loop is capped at 2000 frames so the asserts fail
        // instead of the test hanging.
        for (int i = 0; i < 2000 && !s.BlackFade.Fade; i++) Host.Frame();
        Assert.True(r.player.died);
        // DeathCoolDown is 3, so the fade should begin three seconds after death, allowing for one
        // frame of slack.
        Assert.InRange(Time.time - died, 3f, 3.05f);
        Assert.True(s.BlackFade.GetComponent<CanvasGroup>().alpha > 0.5f);
        Assert.Equal(0, loads);
        Host.Run(0.5f);
        Assert.Equal(1, loads);
        Assert.Equal("City", SceneManager.GetActiveScene().name);
        // A destroyed Unity object compares as false, so the manager must be gone after the
        // reload.
        Assert.False(s);
    }

    [Fact]
    public void LodsMadeAfterStartKeepTheirOwnDistances()
    {
        Build();
        Host.Frame();
        RLOD late = Lod(30);
        late.Dist = new Vector2(10, 20);
        Host.Run(1f);
        // A LOD created after the first frame keeps its own 10/20 distances. At x 30 it is past
        // both, so it is hidden.
        Assert.Equal(new Vector2(10, 20), late.Dist);
        Assert.Equal(new[] { false, false }, Shown(late));
    }

    [Fact]
    public void EffectButtonsToggleTheirPartsAndLabels()
    {
        SceneManagers s = Build();
        Host.Frame();
        var label = Rig.Add<Text>("Label");
        // Each button flips its target. Labels read "Off" after a disable and "On" after an
        // enable.
        s.ScreenOn(); Assert.False(s.Screen.activeSelf);
        s.ScreenOn(); Assert.True(s.Screen.activeSelf);
        s.fxpro(label); Assert.Equal((false, "Off"), (s.fxPro.enabled, label.text));
        s.fxpro(label); Assert.Equal((true, "On"), (s.fxPro.enabled, label.text));
        s.bloomOn(label.gameObject); Assert.Equal((false, "Off"), (s.bloom.enabled, label.text));
        s.bloomOn(label.gameObject); Assert.Equal((true, "On"), (s.bloom.enabled, label.text));
        s.bloomo(label); Assert.Equal((false, "Off"), (s.bo.enabled, label.text));
        s.bloomo(label); Assert.Equal((true, "On"), (s.bo.enabled, label.text));
    }

    /// <summary>
    /// Trigger-type triggers react only to OnTrigger events and Collision-type triggers only to
    /// OnCollision events, in both cases only for the Player tag. Exit clears Triggered in every
    /// case.
    /// </summary>
    [Theory]
    [InlineData(Trigger.TriggerType.Trigger, false, "Player", true)]
    [InlineData(Trigger.TriggerType.Trigger, true, "Player", false)]
    [InlineData(Trigger.TriggerType.Collision, true, "Player", true)]
    [InlineData(Trigger.TriggerType.Collision, false, "Player", false)]
    [InlineData(Trigger.TriggerType.Trigger, false, "NPC", false)]
    public void TriggerSetsOnlyForItsTypeAndTag(Trigger.TriggerType type, bool collision, string tag, bool set)
    {
        var t = Rig.Add<Trigger>("Trigger");
        t.triggerType = type;
        var c = Rig.Add<BoxCollider>("Body");
        c.tag = tag;
        t.SendMessage(collision ? "OnCollisionEnter" : "OnTriggerEnter", collision ? new Collision { collider = c } : c);
        Assert.Equal(set, t.Triggered);
        t.SendMessage(collision ? "OnCollisionExit" : "OnTriggerExit", collision ? new Collision { collider = c } : c);
        Assert.False(t.Triggered);
    }
}
