/*
 * Drives the main menu through a Menu built on a hidden canvas with seven intro fades, intro and
 * menu audio, buttons, and three loading slides. The tests check the intro timeline, menu music
 * looping, Escape handling, and the loading screen. They also check scene activation timing after
 * LoadScene and the loading music that outlives the menu.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests : World
{
    /// <summary>
    /// Creates a UI object with a RectTransform; SetParent with false keeps local values, so a null
    /// parent leaves it at the root.
    /// </summary>
    static GameObject Ui(string name, Transform parent = null)
    {
        var g = new GameObject(name, typeof(RectTransform));
        g.transform.SetParent(parent, false);
        return g;
    }

    /// <summary>
    /// Alpha starts at 0 so every fader reads as hidden until the Menu fades it in.
    /// </summary>
    static RFadeCanvas Fader(string name, Transform parent = null)
    {
        GameObject g = Ui(name, parent);
        g.AddComponent<CanvasGroup>().alpha = 0;
        return g.AddComponent<RFadeCanvas>();
    }

    /// <summary>
    /// Each clip gets its own length so the tests can time when playback ends.
    /// </summary>
    static AudioSource Sound(string name, float seconds)
    {
        var s = new GameObject(name).AddComponent<AudioSource>();
        s.clip = new AudioClip(name, seconds);
        return s;
    }

    /// <summary>
    /// menuMusic sets the menu clip's length; a short clip lets the looping test see the music end
    /// and restart.
    /// </summary>
    static Menu Build(float menuMusic = 30f)
    {
        GameObject canvas = Ui("MenuCanvas");
        canvas.AddComponent<CanvasGroup>();
        canvas.AddComponent<RFadeCanvas>();
        Menu menu = canvas.AddComponent<Menu>();
        // Creates faders I1 to I7, and the tuple assignment hands out s[0] to s[6] in that order.
        RFadeCanvas[] s = Enumerable.Range(1, 7).Select(i => Fader("I" + i)).ToArray();
        (menu.I1, menu.I2, menu.I3, menu.I4, menu.I5, menu.I6, menu.I7) = (s[0], s[1], s[2], s[3], s[4], s[5], s[6]);
        menu.IntroSound = Sound("IntroSound", 12f);
        menu.MenuSound = Sound("MenuSound", menuMusic);
        menu.StartMission = Ui("Start Mission", canvas.transform);
        menu.StartFreeRoam = Ui("Free Roam", canvas.transform);
        menu.BackButtonCutObjects = new[] { Ui("Settings", canvas.transform), Ui("Credits") };
        menu.LoadingObject = Fader("Loading").gameObject;
        // Each loading slide is a fader under LoadingObject with a foreground and a background
        // child, whose scales the slide test watches.
        menu.loadingImages = Enumerable.Range(1, 3).Select(i =>
        {
            RFadeCanvas parent = Fader("LoadingSlide" + i, menu.LoadingObject.transform);
            return new Menu.LoadingImages { ParentFade = parent, ForeGround = Ui("Foreground", parent.transform), BackGround = Ui("Background", parent.transform) };
        }).ToArray();
        menu.ForegroundOffset = new Vector3(1, 1, 0.1f);
        AudioSource loading = Sound("LoadingMusic", 60f);
        menu.LoadingSound = loading.gameObject.AddComponent<MenuMusic>();
        menu.LoadingSound._musicSource = loading;
        return menu;
    }

    /// <summary>
    /// Alpha over 0.5 counts as shown, so a fade caught midway reads by which side of half it is
    /// on.
    /// </summary>
    static bool Shown(Component c) => c.GetComponent<CanvasGroup>().alpha > 0.5f;
    /// <summary>
    /// I7 is left out: it covers the whole intro and is asserted on its own.
    /// </summary>
    static RFadeCanvas[] Intro(Menu m) => new[] { m.I1, m.I2, m.I3, m.I4, m.I5, m.I6 };

    /// <summary>
    /// The 1e-4 slack keeps float drift in Time.time from adding one extra frame when the target is
    /// reached exactly.
    /// </summary>
    static void RunTo(float time)
    {
        while (Time.time < time - 1e-4f) Host.Frame();
    }

    [Fact]
    public void IntroShowsSlidesInTurnThenMenuMusicAndStartMission()
    {
        Menu menu = Build();
        // Expected intro timeline: slide 0 at 2 s, slide 1 at 4.5 s, slides 2 and 3 at 7 s, slides
        // 2 and 4 at 10 s, slide 5 at 13 s. Meanwhile I7 stays shown and the menu music stays
        // silent.
        var expected = new (float at, int[] shown)[] { (2f, new[] { 0 }), (4.5f, new[] { 1 }), (7f, new[] { 2, 3 }), (10f, new[] { 2, 4 }), (13f, new[] { 5 }) };
        foreach (var (at, shown) in expected)
        {
            RunTo(at);
            Assert.Equal(shown, Enumerable.Range(0, 6).Where(i => Intro(menu)[i].gameObject.activeSelf && Shown(Intro(menu)[i])));
            Assert.True(Shown(menu.I7));
            Assert.False(menu.MenuSound.isPlaying);
        }
        // By 13 s the last slide has grown to about 2.5 times its scale.
        Assert.InRange(menu.I6.transform.localScale.x, 2.4f, 2.6f);
        // Menu music must start in the window after 14.4 s and by 15 s. By then I7 has faded,
        // slides 3 to 5 are off, and only Start Mission is offered.
        RunTo(14.4f);
        Assert.False(menu.MenuSound.isPlaying);
        RunTo(15f);
        Assert.True(menu.MenuSound.isPlaying);
        Assert.False(Shown(menu.I7));
        Assert.DoesNotContain(new[] { menu.I4, menu.I5, menu.I6 }, i => i.gameObject.activeSelf);
        Assert.True(menu.StartMission.activeSelf);
        Assert.False(menu.StartFreeRoam.activeSelf);
    }

    [Fact]
    public void MenuMusicIsRestartedWheneverItStops()
    {
        // With a 1 s menu clip, each 0.9 s run crosses the point where the clip ends, so a restart
        // must happen each time.
        Menu menu = Build(menuMusic: 1f);
        RunTo(15f);
        for (int i = 0; i < 3; i++)
        {
            Host.Run(0.9f);
            Assert.True(menu.MenuSound.isPlaying);
        }
    }

    [Fact]
    public void StoredMOfOneStillOffersStartMission()
    {
        // An M of 1 still shows Start Mission and keeps Free Roam hidden.
        PlayerPrefs.SetInt("M", 1);
        Menu menu = Build();
        Host.Frame();
        Assert.True(menu.StartMission.activeSelf);
        Assert.False(menu.StartFreeRoam.activeSelf);
    }

    [Fact]
    public void EscapeSwitchesOffEveryBackButtonCutObject()
    {
        Menu menu = Build();
        Host.Run(1f);
        Assert.All(menu.BackButtonCutObjects, g => Assert.True(g.activeSelf));
        Input.SetKey(KeyCode.Escape, true);
        Host.Frame();
        Assert.All(menu.BackButtonCutObjects, g => Assert.False(g.activeSelf));
    }

    [Fact]
    public void LoadSceneShowsLoadingThenActivatesTheSceneAfterTheMinimumTimeAndFadesTheMusic()
    {
        Menu menu = Build();
        int built = 0;
        // The registered builder counts how often the Mission scene is built, so a double load
        // would show up as 2.
        Host.RegisterScene("Mission", () => built++);
        RunTo(15f);
        Assert.True(menu.IntroSound.isPlaying && menu.MenuSound.isPlaying);
        MenuMusic music = menu.LoadingSound;
        menu.LoadScene("Mission");
        Assert.False(menu.IntroSound.isPlaying || menu.MenuSound.isPlaying);
        Assert.True(music._musicSource.isPlaying);
        Host.Run(1f);
        Assert.False(Shown(menu));
        Assert.True(Shown(menu.LoadingObject.transform));
        Assert.Single(menu.loadingImages, l => Shown(l.ParentFade));
        // Until just before TotalTimeToLoad has passed since LoadScene at 15 s, the scene stays
        // inactive and the menu music stays off.
        RunTo(15f + menu.TotalTimeToLoad - 0.1f);
        Assert.Equal("", SceneManager.GetActiveScene().name);
        Assert.False(menu.MenuSound.isPlaying);
        while (SceneManager.GetActiveScene().name == "") Host.Frame();
        // Activation must land within 0.1 s after 36 s, that is 21 s after LoadScene.
        Assert.InRange(Time.time, 15f + 21f, 15f + 21.1f);
        Assert.Equal(1, built);
        // The Menu is destroyed with the old scene, while the loading MenuMusic survives the scene
        // change.
        Assert.True(menu == null && music != null);
        float volume = music._musicSource.volume;
        Host.Run(0.5f);
        // The surviving music loses 0.5 volume in 0.5 s, and within a further 0.6 s its object is
        // gone.
        Assert.Equal(volume - 0.5f, music._musicSource.volume, 0.01f);
        Host.Run(0.6f);
        Assert.True(music == null);
    }

    [Fact]
    public void LoadingSlidesTakeTurnsEveryScreenTimeAndResetTheirSizesWhileHidden()
    {
        Menu menu = Build();
        // The foreground size is taken after 4 s, before LoadScene, so it is the slides' resting
        // scale.
        Host.Run(4f);
        Vector3 size = menu.loadingImages[0].ForeGround.transform.localScale;
        menu.LoadScene("Mission");
        int last = -1;
        // Each pass spans 3 s (2 s plus 1 s), and exactly one slide is shown, advancing 0 to 1 to
        // 2 and back to 0. Only the shown slide grows, with its foreground above the resting size
        // and its background past 1.25. Hidden slides snap back to the resting foreground size and
        // a background scale of 1.25.
        for (int slot = 0; slot < 4; slot++)
        {
            Host.Run(2f);
            int[] shown = Enumerable.Range(0, 3).Where(i => Shown(menu.loadingImages[i].ParentFade)).ToArray();
            int now = Assert.Single(shown);
            if (last >= 0) Assert.Equal((last + 1) % 3, now);
            last = now;
            Assert.True(menu.loadingImages[now].ForeGround.transform.localScale.x > size.x);
            Assert.True(menu.loadingImages[now].BackGround.transform.localScale.x > 1.25f);
            foreach (Menu.LoadingImages l in menu.loadingImages.Where((l, i) => i != now))
            {
                Assert.Equal(size, l.ForeGround.transform.localScale);
                Assert.Equal(Vector3.one * 1.25f, l.BackGround.transform.localScale);
            }
            Host.Run(1f);
        }
    }

    [Fact]
    public void ASceneWithNoMinimumTimeActivatesOnlyOnceLoaded()
    {
        Menu menu = Build();
        // With no minimum time, activation waits for the load itself: not done after 0.2 s, done
        // by 0.4 s.
        menu.TotalTimeToLoad = 0;
        Host.Frame();
        menu.LoadScene("Mission");
        Host.Run(0.2f);
        Assert.Equal("", SceneManager.GetActiveScene().name);
        Host.Run(0.2f);
        Assert.Equal("Mission", SceneManager.GetActiveScene().name);
    }
}
