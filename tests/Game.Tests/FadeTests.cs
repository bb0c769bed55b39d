/*
 * Tests the UI fade and scene-change helpers: OpenUrl, RFadeCanvas and FadeToScene. Fader makes a
 * canvas group at a given alpha with an RFadeCanvas on it, and Clicks reads back whether the group
 * takes input. Changer registers a scene whose load increments a counter, so the tests can check
 * when the scene loads and that it loads only once. Each test runs Host time and compares alpha,
 * the Fade flag, the input flags and the load count against timings worked out from the speeds
 * set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class FadeTests : World
{
    static RFadeCanvas Fader(float alpha)
    {
        var g = new GameObject("Panel", typeof(RectTransform));
        g.AddComponent<CanvasGroup>().alpha = alpha;
        return g.AddComponent<RFadeCanvas>();
    }

    /// <summary>
    /// Returns the group's interactable and blocksRaycasts flags as a pair, so one assert covers
    /// both.
    /// </summary>
    static (bool, bool) Clicks(RFadeCanvas f) => (f.GetComponent<CanvasGroup>().interactable, f.GetComponent<CanvasGroup>().blocksRaycasts);

    [Fact]
    public void OpenTheUrlHandsTheAddressOnAndQuitEndsTheHostLoop()
    {
        var links = new GameObject("Links").AddComponent<OpenUrl>();
        links.OpenTheUrl("https://example.org/more");
        // Host records every opened address, so the test checks the exact list instead of a real
        // browser opening.
        Assert.Equal(new[] { "https://example.org/more" }, Host.OpenedUrls);
        Host.Frame();
        links.Quit();
        Host.Run(1f);
        // After Quit, running a further second adds no frames, so the frame count stays at the one
        // frame run before.
        Assert.Equal(1, Time.frameCount);
    }

    [Fact]
    public void CanvasFadesAtTimerPerUnscaledSecondTowardFadeAmountOrZeroWhileTimeIsStopped()
    {
        RFadeCanvas f = Fader(0);
        (f.Fade, f.FadeAmount, f.Timer) = (false, 0.8f, 2f);
        // With Timer 2 per unscaled second, alpha climbs 0.4 in 0.2 s even though timeScale is 0,
        // then stops at the 0.8 target. After FadeBool flips Fade, alpha falls 0.4 again and ends
        // at 0, and the group stops taking input.
        Time.timeScale = 0;
        CanvasGroup c = f.GetComponent<CanvasGroup>();
        Host.Run(0.2f);
        Assert.Equal(0.4f, c.alpha, 0.02f);
        Assert.Equal((true, true), Clicks(f));
        Host.Run(0.5f);
        Assert.Equal(0.8f, c.alpha);
        f.FadeBool();
        Host.Run(0.2f);
        Assert.Equal(0.4f, c.alpha, 0.02f);
        Assert.Equal((false, false), Clicks(f));
        Host.Run(0.5f);
        Assert.Equal(0f, c.alpha);
    }

    [Fact]
    public void DeleyFadeAppliesAfterItsDelay()
    {
        RFadeCanvas f = Fader(1);
        Host.Frame();
        // Fade is expected to stay true at 0.45 s and to be false by 0.55 s, so the 0.5 s delay is
        // honoured in both directions.
        f.DeleyFade(0.5f, false);
        Host.Run(0.45f);
        Assert.True(f.Fade);
        Host.Run(0.1f);
        Assert.False(f.Fade);
        Assert.Equal((true, true), Clicks(f));
    }

    static FadeToScene Changer(out System.Func<int> loads)
    {
        int n = 0;
        // The closure counts loads of "Town", and loads hands the count to the test.
        Host.RegisterScene("Town", () => n++);
        loads = () => n;
        var g = new GameObject("Fader", typeof(RectTransform));
        // Keeping the fader across the load lets the test still read its alpha after the scene
        // changes.
        Object.DontDestroyOnLoad(g);
        var f = g.AddComponent<FadeToScene>();
        f.blackPanel = g.AddComponent<CanvasGroup>();
        f.blackPanel.alpha = 0;
        f.fadeSpeed = 2;
        return f;
    }

    [Fact]
    public void ChangeToSceneFadesToBlackThenLoadsTheSceneOnce()
    {
        FadeToScene f = Changer(out var loads);
        Host.Frame();
        f.ChangeToScene("Town");
        Host.Run(0.25f);
        // At fadeSpeed 2, alpha reaches 0.5 after 0.25 s and has not loaded the scene yet. It
        // reaches 1 by 0.55 s, when "Town" is active, and another second adds no second load.
        Assert.Equal(0.5f, f.blackPanel.alpha, 0.02f);
        Assert.Equal(0, loads());
        Host.Run(0.3f);
        Assert.Equal(1f, f.blackPanel.alpha);
        Assert.Equal("Town", SceneManager.GetActiveScene().name);
        Host.Run(1f);
        Assert.Equal(1, loads());
    }

    [Fact]
    public void DelayChangeSceneLoadsToSceneAfterTheDelayWithoutFading()
    {
        FadeToScene f = Changer(out var loads);
        f.toScene = "Town";
        Host.Frame();
        f.DelayChangeScene(1f);
        Host.Run(0.95f);
        Assert.Equal(0, loads());
        Host.Run(0.1f);
        // The delayed change uses toScene, set earlier, and leaves the black panel at alpha 0.
        Assert.Equal((1, 0f), (loads(), f.blackPanel.alpha));
    }
}
