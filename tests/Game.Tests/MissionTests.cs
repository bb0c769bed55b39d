/*
 * Plays the first mission end to end on a small rig. Build places the player and a moving car
 * inside an inactive Sene, lays out twelve route points 20 apart on z, and wires cameras, voices
 * and canvases. Go moves the player and steps one frame, so each call lets the Mission update its
 * route state. Tests follow the intro timer, the shrinking route line, the route-state choice, the
 * closing cutscene and the bobbing arrow.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Video;
using UnityStandardAssets.Vehicles.Car;
using Xunit;

public class MissionTests : World
{
    /// <summary>
    /// Set by Build and read by Go and the assertions, so every test must call Build first.
    /// </summary>
    PlayerRig r;
    Transform[] route;

    Mission Build(float timer = 5)
    {
        // The player starts at z 240, beyond the last route point at 220, so no route state
        // applies until the player moves.
        r = Rig.Player(new Vector3(0, 0, 240));
        var sene = Rig.Obj("Sene", null, default, false);
        r.root.transform.SetParent(sene.transform);
        var car = Rig.Obj("Car", sene.transform, new Vector3(3, 0, 3));
        // The car starts moving at 10 along z so the test can see the cutscene stop it.
        car.AddComponent<Rigidbody>().velocity = new Vector3(0, 0, 10);
        car.AddComponent<CarController>(); car.AddComponent<CarAudio>(); car.AddComponent<AudioSource>();
        var m = Rig.Add<Mission>("Mission");
        m.player = r.player; m.Sene = sene; m.timer = timer; m.FirstMission = true; m.Car = car.transform;
        m.Intro = Rig.Add<VideoPlayer>("Intro");
        m.RouteRenderer = Rig.Add<LineRenderer>("Route");
        route = new Transform[12];
        // Point i sits at (0, 1, 20i): StartRoute at z 0, R1 to R10 between, and Destination at z
        // 220.
        for (int i = 0; i < 12; i++) route[i] = Rig.Obj("P" + i, null, new Vector3(0, 1, 20 * i)).transform;
        route[0].rotation = Quaternion.Euler(0, 90, 0);
        m.StartRoute = route[0]; m.R1 = route[1]; m.R2 = route[2]; m.R3 = route[3]; m.R4 = route[4]; m.R5 = route[5];
        m.R6 = route[6]; m.R7 = route[7]; m.R8 = route[8]; m.R9 = route[9]; m.R10 = route[10]; m.Destination = route[11];
        m.Arrow = Rig.Obj("Arrow", null, default, true, true).transform;
        // The mansion camera starts inactive; the end cutscene must switch it on.
        var cut = Rig.Obj("MansionCamera", null, new Vector3(0, 5, -10), false);
        m.ThisIsTheMansionCamera = cut.transform;
        (m.ThisIsTheMantion = Rig.Add<AudioSource>("Voice1", cut.transform)).clip = Rig.Clip("Voice1", 3);
        (m.ThisIsTemporary = Rig.Add<AudioSource>("Voice2", cut.transform)).clip = Rig.Clip("Voice2", 3);
        m.Noti = Rig.Clip("Noti", 1);
        m.PlayerCanvas = Fade("PlayerCanvas", false); m.NotiCanvas = Fade("NotiCanvas", true);
        m.OffAudios = new[] { Rig.Add<AudioSource>("Music") };
        return m;
    }

    static RFadeCanvas Fade(string name, bool fade)
    {
        var g = Rig.Obj(name, null, default, true, true); g.AddComponent<CanvasGroup>();
        var f = g.AddComponent<RFadeCanvas>(); f.Fade = fade; return f;
    }

    /// <summary>
    /// One frame after moving lets the Mission react to exactly this position.
    /// </summary>
    void Go(float x, float y, float z) { r.root.transform.position = new Vector3(x, y, z); Host.Frame(); }

    [Fact]
    public void MissionRunsFromIntroAlongTheRouteToCompletion()
    {
        Mission m = Build();
        Host.Run(1f);
        Assert.False(m.Sene.activeSelf);
        m.SkipMissionIntro();
        Host.Frame();
        Assert.True(m.Sene.activeSelf && !m.Intro.gameObject.activeSelf);
        Assert.Null(r.root.transform.parent); Assert.Null(m.Car.parent);
        Assert.False(r.vehicle.isDriving);
        Host.Run(0.5f);
        Assert.True(r.vehicle.isDriving);
        // Thirteen positions are the twelve route points plus the player's position as the last
        // entry.
        Assert.Equal(13, m.RouteRenderer.positionCount);
        for (int state = 1; state <= 11; state++)
        {
            // For state s the player stands 3 short of point 12 - s. For s = 1 that is z 217 near
            // Destination at 220, so the line keeps points 0 to 10 and adds the player, 13 - 1 =
            // 12 positions.
            Go(1, 0, 20 * (12 - state) - 3);
            LineRenderer l = m.RouteRenderer;
            Assert.Equal(state, m.m1Route);
            Assert.Equal(13 - state, l.positionCount);
            Assert.Equal(route[0].position, l.GetPosition(0));
            Assert.Equal(route[11 - state].position, l.GetPosition(l.positionCount - 2));
            Assert.Equal(r.root.transform.position, l.GetPosition(l.positionCount - 1));
        }
        // Console output is captured so the count of MissionComplete lines can be checked after
        // the cutscene.
        var log = new StringWriter(); TextWriter was = Console.Out; Console.SetOut(log);
        try
        {
            // Standing 3 from StartRoute gives state 12, which ends the drive and starts the
            // cutscene on the next frame.
            Go(1, 0, 3);
            Assert.Equal(12, m.m1Route);
            Host.Frame();
            Assert.False(m.RouteRenderer.enabled || m.OffAudios[0].enabled || r.camRig.activeSelf || m.Arrow.gameObject.activeSelf);
            Assert.True(m.ThisIsTheMansionCamera.gameObject.activeSelf && m.ThisIsTheMantion.isPlaying);
            Assert.False(m.Car.GetComponent<CarController>().enabled || m.Car.GetComponent<CarAudio>().enabled);
            Assert.Equal(0.05f, m.Car.GetComponent<AudioSource>().volume);
            // The second voice must start in the window after 1.9 s and by 2.1 s. By then the car
            // is stopped at the origin, turned to StartRoute's rotation.
            Host.Run(1.9f);
            Assert.False(m.ThisIsTemporary.isPlaying);
            Host.Run(0.2f);
            Assert.True(m.ThisIsTemporary.isPlaying);
            Assert.Equal(0f, m.Car.GetComponent<Rigidbody>().velocity.magnitude);
            Assert.True(Vector3.Distance(new Vector3(0, 0, 0), m.Car.position) < 0.01f);
            Assert.True(Quaternion.Angle(route[0].rotation, m.Car.rotation) < 1f);
            Host.Run(4.8f);
            Assert.True(m.NotiCanvas.Fade);
            Host.Run(3f);
        }
        finally { Console.SetOut(was); }
        Assert.True(m.PlayerCanvas.Fade); Assert.False(m.NotiCanvas.Fade);
        // Splitting on MissionComplete gives one more piece than matches, so a count of 1 means it
        // was logged exactly once.
        Assert.Equal(1, log.ToString().Split("MissionComplete").Length - 1);
        Assert.Equal(1, PlayerPrefs.GetInt("M"));
    }

    [Theory]
    [InlineData(40, 220, 20, 1)]
    [InlineData(0, 226, 20, 0)]
    [InlineData(0, 2, 4, 11)]
    public void RouteStateTakesTheLowestPointWithinFiveOnTheGround(float y, float z, float r1, int state)
    {
        Mission m = Build();
        route[1].position = new Vector3(0, 1, r1);
        m.SkipMissionIntro();
        Host.Run(1.5f);
        Go(0, y, z);
        Assert.Equal(state, m.m1Route);
    }

    [Fact]
    public void IntroShowsTheSceneOnlyAfterTheTimer()
    {
        // With a 3 s timer, Sene stays hidden and the intro stays up at 2 s, and Sene shows by 3
        // s.
        Mission m = Build(3);
        Host.Run(2f);
        Assert.False(m.Sene.activeSelf);
        Assert.True(m.Intro.gameObject.activeSelf);
        Host.Run(1f);
        Assert.True(m.Sene.activeSelf);
    }

    [Fact]
    public void ArrowBobsBetweenTwoAndAHalfAndThreeAndAHalfFacingTheCamera()
    {
        Mission m = Build();
        m.SkipMissionIntro();
        Host.Run(4f);
        float lo = 9, hi = 0;
        // 180 frames are sampled to catch the lowest and highest points of the bob, expected near
        // 2.5 and 3.5.
        for (int i = 0; i < 180; i++)
        {
            Host.Frame();
            float y = ((RectTransform)m.Arrow).anchoredPosition.y;
            lo = Math.Min(lo, y); hi = Math.Max(hi, y);
        }
        Assert.InRange(lo, 2.48f, 2.52f); Assert.InRange(hi, 3.48f, 3.52f);
        // Only the flat direction to the camera counts, and pitch plus roll must sum to zero, so
        // the arrow turns only in yaw.
        Vector3 to = r.camera.transform.position - m.Arrow.position; to.y = 0;
        Assert.True(Vector3.Angle(to, m.Arrow.forward) < 1f);
        Assert.Equal(0f, m.Arrow.eulerAngles.x + m.Arrow.eulerAngles.z, 2);
    }
}
