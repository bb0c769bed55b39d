/*
 * Tests the settings menu. Build makes a MenuSettings with its labels, sliders and a
 * dynamic-shadow component. Tests press toggles, move sliders, and check quality, screen, audio
 * and saved preferences. One test destroys a menu and builds a second to show the saved values are
 * read back. SliderChanged copies a scene-wired change event by calling its handler from Start,
 * which lets a test show that slider saves are ignored during the first second.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Utility;
using Xunit;

// The slider change event as the scene wires it: it fires while the menu starts, before any Update.
public class SliderChanged : MonoBehaviour { public System.Action handler; void Start() => handler(); }

public class SettingsTests : World
{
    /// <summary>
    /// UI components need a RectTransform, so each gets its own GameObject created with one.
    /// </summary>
    static T Ui<T>(string name) where T : Component => new GameObject(name, typeof(RectTransform)).AddComponent<T>();

    static MenuSettings Build()
    {
        var s = new GameObject("Settings").AddComponent<MenuSettings>();
        s.DynamicShadows = new GameObject("Camera").AddComponent<DynamicShadowSettings>();
        (s.ShadowStats, s.TextureStats, s.ResolutionStatus, s.BloomStats, s.AudioModeStats) =
            (Ui<Text>("Shadows"), Ui<Text>("Textures"), Ui<Text>("Resolution"), Ui<Text>("Bloom"), Ui<Text>("AudioMode"));
        (s.ShadowDistanceSlider, s.ResolutionSlider, s.MouseSensitiveSlider, s.VolumeSlider) =
            (Ui<Slider>("Distance"), Ui<Slider>("Resolution"), Ui<Slider>("Mouse"), Ui<Slider>("Volume"));
        return s;
    }

    [Fact]
    public void SettingsApplyAndANewMenuReadsThemBack()
    {
        MenuSettings s = Build();
        // Waits past the first second, since slider values are saved only after it.
        Host.Run(1.5f);
        // Two presses from the starting Off step land on Medium (Off, Low, Medium).
        s.ShadowResolutionToggle(); s.ShadowResolutionToggle();
        s.ShadowDistanceSlider.value = 50; s.ShadowDistanceToggle();
        s.TextureResolutionToggle();
        // Slider step 2 gives 1024 x 576, a 0.8 share of the 1280 x 720 native size.
        s.ResolutionSlider.value = 2; s.ScreenResolutionToggle();
        s.BloomToggle();
        // With no saved mode, the first press gives Surround.
        s.AudioMode();
        s.VolumeSlider.value = 0.4f;
        s.MouseSensitiveSlider.value = 2.5f; s.MouseSensitiveToggle();
        Host.Frame();
        Assert.Equal(("Medium", ShadowQuality.All, ShadowResolution.Medium, 50f), (s.ShadowStats.text, QualitySettings.shadows, QualitySettings.shadowResolution, QualitySettings.shadowDistance));
        Assert.Equal(("Medium", 1), (s.TextureStats.text, QualitySettings.masterTextureLimit));
        Assert.Equal(("1058 x 600", 1024, 576), (s.ResolutionStatus.text, Screen.width, Screen.height));
        Assert.Equal(("On", "Surround", AudioSpeakerMode.Surround, 0.4f), (s.BloomStats.text, s.AudioModeStats.text, AudioSettings.speakerMode, AudioListener.volume));

        // The second menu must load every setting applied above into its labels and sliders.
        Object.Destroy(s.gameObject);
        MenuSettings t = Build();
        Host.Frame();
        // After this press the new menu's label is expected to read Surround.
        t.AudioMode();
        Assert.Equal(("Medium", 50f, "Medium", 2f, "On", 2.5f, "Surround"),
            (t.ShadowStats.text, t.ShadowDistanceSlider.value, t.TextureStats.text, t.ResolutionSlider.value, t.BloomStats.text, t.MouseSensitiveSlider.value, t.AudioModeStats.text));
    }

    [Theory]
    [InlineData(nameof(MenuSettings.ShadowResolutionToggle), "Off 0 Low 1 Medium 2 High 3 VeryHigh 4 Off 0")]
    [InlineData(nameof(MenuSettings.TextureResolutionToggle), "High 0 Medium 1 Low 2 High 0")]
    [InlineData(nameof(MenuSettings.BloomToggle), "Off 0 On 0 Off 0")]
    public void TogglesCycleTheirSteps(string toggle, string steps)
    {
        MenuSettings s = Build();
        // Picks the label by the first letter of the toggle name: S for shadows, T for textures,
        // otherwise bloom.
        Text label = toggle[0] == 'S' ? s.ShadowStats : toggle[0] == 'T' ? s.TextureStats : s.BloomStats;
        // Steps come in label and number pairs. For shadows, 0 means disabled and n means
        // ShadowResolution n-1. For textures, the number is masterTextureLimit. Bloom's number is
        // not checked.
        string[] step = steps.Split(' ');
        for (int i = 0; i < step.Length; i += 2)
        {
            // The first pair is the state before any press, and each later pair follows one press.
            if (i > 0) typeof(MenuSettings).GetMethod(toggle).Invoke(s, null);
            // Runs two 60 Hz frames of time so the menu can apply the change.
            Host.Run(2 / 60f);
            Assert.Equal(step[i], label.text);
            int n = int.Parse(step[i + 1]);
            if (toggle[0] == 'S')
            {
                Assert.Equal(n == 0 ? ShadowQuality.Disable : ShadowQuality.All, QualitySettings.shadows);
                if (n > 0) Assert.Equal((ShadowResolution)(n - 1), QualitySettings.shadowResolution);
            }
            if (toggle[0] == 'T') Assert.Equal(n, QualitySettings.masterTextureLimit);
        }
    }

    /// <summary>
    /// The slider clamps to 20..80. A set value above 75 turns DynamicShadows on and leaves the
    /// shadow distance at the previous 60.
    /// </summary>
    [Theory]
    [InlineData(10f, 20f, 20f, false)]
    [InlineData(75f, 75f, 75f, false)]
    [InlineData(90f, 80f, 60f, true)]
    public void ShadowDistanceStaysWithin20To80AndDynamicShadowsTakeOverAbove75(float set, float slider, float distance, bool dynamic)
    {
        MenuSettings s = Build();
        Host.Frame();
        // Sets a known 60 first, so the over-75 case shows which distance is kept.
        s.ShadowDistanceSlider.value = 60;
        Host.Frame();
        s.ShadowDistanceSlider.value = set;
        Host.Frame();
        Assert.Equal((slider, distance, dynamic), (s.ShadowDistanceSlider.value, QualitySettings.shadowDistance, s.DynamicShadows.enabled));
    }

    /// <summary>
    /// The native size is 1280 x 720. Slider values 0, 1 and 3 give shares of 0.5, 0.6 and 1.0, and
    /// the value is stored under "resolution".
    /// </summary>
    [Theory]
    [InlineData(0, "635 x 360", 640, 360)]
    [InlineData(1, "900 x 514", 768, 432)]
    [InlineData(3, "1270 x 720", 1280, 720)]
    public void ScreenResolutionIsAShareOfTheNativeSize(int value, string label, int width, int height)
    {
        MenuSettings s = Build();
        Host.Run(1.5f);
        s.ResolutionSlider.value = value;
        s.ScreenResolutionToggle();
        Assert.Equal((label, width, height, (float)value), (s.ResolutionStatus.text, Screen.width, Screen.height, PlayerPrefs.GetFloat("resolution")));
    }

    [Theory]
    [InlineData(nameof(MenuSettings.MouseSensitiveToggle), "mouse")]
    [InlineData(nameof(MenuSettings.ShadowDistanceToggle), "SD")]
    [InlineData(nameof(MenuSettings.ScreenResolutionToggle), "resolution")]
    public void SliderValuesAreSavedOnlyAfterTheFirstSecond(string handler, string key)
    {
        MenuSettings s = Build();
        // Calls the handler by name so one theory covers all three handlers.
        System.Action changed = () => typeof(MenuSettings).GetMethod(handler).Invoke(s, null);
        // SliderChanged fires the handler from Start, inside the first second, so nothing should
        // be saved then.
        s.gameObject.AddComponent<SliderChanged>().handler = changed;
        Host.Run(0.5f);
        Assert.Equal((1280, 720), (Screen.width, Screen.height));
        float before = PlayerPrefs.GetFloat(key);
        Slider slider = key == "mouse" ? s.MouseSensitiveSlider : key == "SD" ? s.ShadowDistanceSlider : s.ResolutionSlider;
        slider.value = 1;
        // Shadow distance uses 40 because 1 is below its 20 minimum.
        if (key == "SD") slider.value = 40;
        // This is still within the first half-second, so the saved value must not change, and for
        // resolution neither must the screen size.
        changed();
        Assert.Equal(before, PlayerPrefs.GetFloat(key));
        if (key == "resolution") Assert.Equal((1280, 720), (Screen.width, Screen.height));
        // After another second, the same call saves the slider value.
        Host.Run(1f);
        changed();
        Assert.Equal(slider.value, PlayerPrefs.GetFloat(key));
    }

    [Theory]
    [InlineData(-1, "Surround Prologic Raw Stereo Quad Surround", 4)]
    [InlineData(1, "Raw Stereo Quad", 3)]
    public void AudioModeCyclesAllFiveModesFromTheSavedMode(int saved, string modes, int last)
    {
        // -1 leaves AudioMode unsaved.
        if (saved >= 0) PlayerPrefs.SetInt("AudioMode", saved);
        MenuSettings s = Build();
        Host.Frame();
        foreach (string mode in modes.Split(' '))
        {
            s.AudioMode();
            Assert.Equal(mode, s.AudioModeStats.text);
            Assert.Equal(mode, AudioSettings.speakerMode.ToString());
        }
        Assert.Equal(last, PlayerPrefs.GetInt("AudioMode"));
    }
}
