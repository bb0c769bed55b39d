/*
 * Checks that the license gate starts locked, with time frozen and its panel held up, whether no M
 * is stored or M is 1. It also checks that typing and then entering an empty or wrong key never
 * unlocks it. Gate builds the LicenseKey, the first frame locks it, and the Enter call is followed
 * by a second of frames.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LicenseKeyTests : World
{
    /// <summary>
    /// Wires a LicenseKey to a panel that has a CanvasGroup and an RFadeCanvas, plus a Text input,
    /// the only parts the gate touches here.
    /// </summary>
    static LicenseKey Gate()
    {
        var panel = new GameObject("LicensePanel", typeof(RectTransform));
        panel.AddComponent<CanvasGroup>();
        var key = new GameObject("License").AddComponent<LicenseKey>();
        key.LicensePanel = panel.AddComponent<RFadeCanvas>();
        key.inputField = new GameObject("Input", typeof(RectTransform)).AddComponent<Text>();
        return key;
    }

    [Theory]
    [InlineData(-1, "wrong")]
    [InlineData(1, "")]
    public void WithoutAStoredKeyTheGameIsLockedAndAWrongKeyIsRefused(int stored, string typed)
    {
        // A stored value of -1 leaves M unset, so that case starts with no key at all.
        if (stored >= 0) PlayerPrefs.SetInt("M", stored);
        LicenseKey key = Gate();
        Host.Frame();
        Assert.True(key.NotLicenced);
        Assert.Equal(0f, Time.timeScale);
        Assert.False(key.LicensePanel.Fade);

        // Time.time is captured because timeScale 0 should stop game time, so it must equal this
        // value after all 30 frames.
        float time = Time.time;
        key.inputField.text = typed;
        for (int i = 0; i < 30; i++)
        {
            Host.Frame();
            Assert.Equal((0f, time, false, Color.red), (Time.timeScale, Time.time, key.LicensePanel.Fade, key.inputField.color));
        }
        key.Enter();
        Host.Run(1f);
        Assert.True(key.NotLicenced);
        Assert.Equal(0f, Time.timeScale);
        Assert.False(key.LicensePanel.Fade);
        Assert.Equal(1f, key.LicensePanel.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(Color.red, key.inputField.color);
        // Even after Enter the stored M must not rise above 1, so the refused key leaves no unlock
        // behind.
        Assert.False(PlayerPrefs.GetInt("M") > 1);
    }
}
