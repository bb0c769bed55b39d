/*
 * Tests DayCycleUser, the sky and day-night driver, on a bare scene. Sky gives it two 8-key
 * gradients, empty materials, a sun, a moon light and one night lamp, starting at a given dayCycle
 * angle. The tests then run time and check the cycle's rate and wrap, the sun's rotation and
 * intensity, the alphas of stars, moon and flare, the night lamp, fog and which gradient keys
 * colour the sky.
 */
using UnityEngine;
using Xunit;

public class DayCycleTests : World
{
    static Gradient Grad(float g)
    {
        var k = new GradientColorKey[8];
        // Key i sits at time i/8 with red i/8; for example key 2 is at 0.25 with red 0.25. Green
        // is 0 for the bottom gradient and 1 for the top one, so any sampled colour shows which
        // key and which gradient it came from.
        for (int i = 0; i < 8; i++) k[i] = new GradientColorKey(new Color(i / 8f, g, 0, 1), i / 8f);
        return new Gradient { colorKeys = k };
    }

    static DayCycleUser Sky(float dayCycle)
    {
        var d = new GameObject("Sky").AddComponent<DayCycleUser>();
        d.bottomGrad = Grad(0); d.topGrad = Grad(1);
        d.skyMat = new Material(); d.cloudMat = new Material(); d.sunFlare = new Material(); d.theStars = new Material(); d.theMoon = new Material();
        d.theSun = new GameObject("Sun").AddComponent<Light>();
        d.theSun.intensity = 0.5f;
        d.moonLight = new GameObject("Moon").AddComponent<Light>();
        d.nightLights = new[] { new GameObject("Lamp").AddComponent<Light>() };
        d.nightLights[0].intensity = 0;
        d.dayCycle = dayCycle;
        return d;
    }

    static float A(Material m) => m.GetColor("_Color").a;

    [Fact]
    public void DayTurnsToNightAndTheSunFollowsTheCycle()
    {
        DayCycleUser d = Sky(150);
        Host.Run(1f);
        // From 150 to 160 in one second is 10 degrees a second. Eleven seconds in all reach 260,
        // and 12 more give 380, which wraps to about 20, hence the 10–21 range below.
        Assert.Equal(160f, d.dayCycle, 2);
        Assert.Equal(1.1f, d.theSun.intensity, 3);
        Assert.Equal(0.02f, d.cloudMat.mainTextureOffset.x, 3);
        Assert.True(RenderSettings.fog);
        Host.Run(10f);
        Assert.Equal(260f, d.dayCycle, 1);
        Assert.True(Quaternion.Angle(Quaternion.Euler(d.dayCycle, -45, 0), d.theSun.transform.rotation) < 0.1f);
        Assert.Equal(0f, d.theSun.intensity);
        Assert.Equal(1f, A(d.theStars));
        Assert.Equal(1f, d.moonLight.intensity);
        Assert.True(A(d.sunFlare) > 0.9f);
        Assert.Equal(3f, d.nightLights[0].intensity);
        Assert.Equal(d.skyMat.GetColor("_Color2").r, RenderSettings.ambientSkyColor.r, 2);
        // A green of 0 shows that the ambient colour was taken from the bottom gradient.
        Assert.Equal(0f, RenderSettings.ambientSkyColor.g, 2);
        Host.Run(12f);
        Assert.InRange(d.dayCycle, 10f, 21f);
        Assert.Equal(1.1f, d.theSun.intensity, 3);
        Assert.True(A(d.theStars) == 0 && A(d.theMoon) == 0 && d.moonLight.intensity == 0);
        Assert.True(d.nightLights[0].intensity < 3);
    }

    [Theory]
    [InlineData(40, 1.1f, 0f, 0f, 0f, 0f)]
    [InlineData(90, 1.0f, 0f, 0f, 0f, 0f)]
    [InlineData(182, 0f, 0.4f, 0.5f, 0f, 0f)]
    [InlineData(250, 0f, 0.4f, 0.5f, 0.1f, 1f)]
    [InlineData(335, 0f, 0.4f, 0f, 0f, 0f)]
    public void LightsAndAlphasFollowTheTimeOfDay(float start, float sun, float flare, float stars, float moon, float moonLight)
    {
        DayCycleUser d = Sky(start);
        Host.Run(0.5f);
        Assert.Equal(sun, d.theSun.intensity, 3);
        Assert.Equal(flare, A(d.sunFlare), 1);
        Assert.Equal(stars, A(d.theStars), 3);
        Assert.Equal(moon, A(d.theMoon), 3);
        Assert.Equal(moonLight, d.moonLight.intensity, 3);
    }

    [Fact]
    public void CycleAndCloudsWrapToZero()
    {
        // At 10 degrees a second, 0.1 s takes 359.9 to 360.9, yet exactly 0 is expected, so the
        // wrap resets to zero rather than keeping the remainder. The cloud offset likewise drifts
        // past 1 (0.02 a second, from the first test) and returns to zero.
        DayCycleUser d = Sky(359.9f);
        d.cloudMat.mainTextureOffset = new Vector2(0.9999f, 0);
        Host.Frame(0.1f);
        Assert.Equal(0f, d.dayCycle);
        Assert.Equal(Vector2.zero, d.cloudMat.mainTextureOffset);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void SkyColoursComeFromTheGradientKeys(bool instant)
    {
        DayCycleUser d = Sky(134);
        d.instant = instant;
        Host.Frame(0.0001f);
        Assert.Equal(d.bottomGrad.colorKeys[2].color, d.skyMat.GetColor("_Color2"));
        Host.Frame(0.2f);
        // After 0.2 s at the rate above, the angle is 136, and the range index is expected to be
        // 3. With instant on, the top colour jumps straight to key 3; otherwise it is expected 20%
        // of the way from key 2 to key 3.
        Assert.Equal(3, d.gradColorRange);
        Color k2 = d.topGrad.colorKeys[2].color, k3 = d.topGrad.colorKeys[3].color;
        Assert.Equal(instant ? k3 : Color.Lerp(k2, k3, 0.2f), d.skyMat.GetColor("_Color1"));
    }

    [Theory]
    [InlineData(-1, 40, true, 0.0018f)]
    [InlineData(1, 300, true, 0.002f)]
    [InlineData(0, 40, false, 0.01f)]
    public void FogFollowsThePreferenceAndTheTimeOfDay(int pref, float start, bool on, float density)
    {
        // A pref of -1 leaves the Fog preference unset, and that case expects fog on, so fog
        // defaults to on when no preference is stored.
        if (pref >= 0) PlayerPrefs.SetInt("Fog", pref);
        DayCycleUser d = Sky(start);
        d.fogIntencity = 1;
        Host.Run(4f);
        Assert.Equal(on, RenderSettings.fog);
        Assert.Equal(density, RenderSettings.fogDensity, 4);
    }
}
