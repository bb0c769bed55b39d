using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LicenseKeyTests : World
{
    static LicenseKey Gate()
    {
        var panel = new GameObject("LicensePanel", typeof(RectTransform));
        panel.AddComponent<CanvasGroup>();
        var key = new GameObject("License").AddComponent<LicenseKey>();
        key.LicensePanel = panel.AddComponent<RFadeCanvas>();
        key.inputField = new GameObject("Input", typeof(RectTransform)).AddComponent<Text>();
        return key;
    }

    [Fact]
    public void WithoutAStoredKeyTheGameIsLockedAndAWrongKeyIsRefused()
    {
        LicenseKey key = Gate();
        Host.Frame();
        Assert.True(key.NotLicenced);
        Assert.Equal(0f, Time.timeScale);
        Assert.False(key.LicensePanel.Fade);

        key.inputField.text = "wrong";
        key.Enter();
        Host.Run(1f);
        Assert.True(key.NotLicenced);
        Assert.Equal(0f, Time.timeScale);
        Assert.False(key.LicensePanel.Fade);
        Assert.Equal(1f, key.LicensePanel.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(Color.red, key.inputField.color);
        Assert.False(PlayerPrefs.GetInt("M") > 1);
    }
}
