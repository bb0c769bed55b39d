/*
 * Tests HUDManager against a player rig: money pickups and the six-digit money counter, the health
 * ring, which control canvas shows, the punch and gun buttons, the NPC health bar, the death sound
 * and the pause screen. Build creates the rig and caches the HUD and player controller. Money
 * places a money pickup 5 units ahead with a value range, and Npc places a minimal NPC 5 in the
 * combat layer. The tests fire pickups by sending OnTriggerEnter with a collider, set player
 * fields directly and run time so the HUD can ease or fade to what they assert.
 */
using UnityEngine;
using Xunit;

public class HudTests : World
{
    PlayerRig r; HUDManager u; PlayerController p;

    void Build() { r = Rig.Player(); u = r.hud; p = r.player; }
    Pickups Money(float min, float max)
    {
        var k = Rig.Add<Pickups>("MoneyPickup", null, new Vector3(0, 0, 5));
        k.ActivateMoneyPickup = true; k.RandomMoneyValue = new Vector2(min, max);
        k.MoneyPickupClip = Rig.Clip("Cash", 1); k.GlowPlane = Rig.Obj("Glow", k.transform).transform; return k;
    }
    // Only the fields HUDManager and the player's target search read; its Update stays off (it needs the full NPC rig).
    NonPlayerControl Npc(float z, bool hit)
    {
        // Health 60 gives a known ratio of 0.6 for the health bar checks.
        var g = Rig.Obj("Npc", null, new Vector3(0, 0, z)); g.tag = "NPC"; g.layer = Rig.Layer("NPC");
        g.AddComponent<BoxCollider>().size = new Vector3(.5f, 2, .5f);
        var n = g.AddComponent<NonPlayerControl>(); n.enabled = false;
        n._anim = g.AddComponent<Animator>(); n.health = 60; n.HitByPlayer = hit; return n;
    }

    [Fact]
    public void MoneyPickupPlaysClipAndCounterEasesToRoundedTotalInSixDigits()
    {
        // Ten seconds first lets the HUD settle, with the weapons panel faded out and the counter
        // at all zeros.
        Build(); Pickups k = Money(240.3f, 259.6f); Host.Run(10f);
        Assert.True(u.WeaponsParent.alpha < .05f); Assert.Equal("000000", u.MoneyText.text);
        // OnTriggerEnter gets the player's controller as the colliding object; the pickup is
        // expected to destroy itself, which k == null checks.
        k.SendMessage("OnTriggerEnter", r.controller); Host.Frame();
        Assert.True(k == null);
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.clip?.name == "Cash" && s.isPlaying);
        Host.Run(7f);
        // About 7 s after the pickup the panel alpha sits just under 0.8, and 3 s later it has
        // faded out again.
        Assert.InRange(u.WeaponsParent.alpha, .79f, .8f);
        Host.Run(3f);
        Assert.True(u.WeaponsParent.alpha < .05f);
        int total = int.Parse(u.MoneyText.text);
        // A value drawn between 240.3 and 259.6, once rounded, falls within 240–260.
        Assert.InRange(total, 240, 260);
        Host.Run(5f);
        // Five more seconds change neither the text nor CurrentMoney, which shows the counter has
        // stopped easing.
        Assert.Equal(total.ToString("000000"), u.MoneyText.text); Assert.Equal(total, u.CurrentMoney, 2);
    }

    [Theory]
    [InlineData(7f, "000007")]
    [InlineData(250f, "000250")]
    [InlineData(54321f, "054321")]
    [InlineData(123456f, "123456")]
    public void MoneyTextPadsTotalToSixDigits(float amount, string text)
    {
        // Equal min and max make the value exact, and 20 s gives the counter time to finish. The
        // "000000" format pads to six digits, for example 54321 becomes 054321.
        Build(); Money(amount, amount).SendMessage("OnTriggerEnter", r.controller); Host.Run(20f);
        Assert.Equal(text, u.MoneyText.text);
    }

    [Theory]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void PickupCollectsOnlyActiveMoneyForPlayer(bool byPlayer, bool active)
    {
        Build(); Pickups k = Money(100, 100); k.ActivateMoneyPickup = active;
        // A crate's collider is not the player, so in both cases nothing is collected and the
        // pickup stays.
        k.SendMessage("OnTriggerEnter", byPlayer ? r.controller : Rig.Box("Crate", new Vector3(0, 0, 5), Vector3.one)); Host.Run(10f);
        Assert.True(k != null); Assert.Equal("000000", u.MoneyText.text);
    }

    [Theory]
    [InlineData(25f, .25f)]
    [InlineData(80f, .8f)]
    [InlineData(150f, 1f)]
    public void HealthRingFillsHealthOverHundred(float health, float fill)
    {
        // The fill is expected to be health over 100, capped at 1: 25 gives 0.25 and 150 gives 1.
        Build(); p.Health = health; Host.Run(.1f);
        Assert.Equal(fill, u.HealthRadius.fillAmount, 3);
    }

    [Theory]
    [InlineData(false, false, "Movement")]
    [InlineData(true, false, "Swimming")]
    [InlineData(false, true, "Car")]
    public void EachStateShowsOnlyItsControlCanvas(bool swimming, bool vehicle, string shown)
    {
        Build(); Host.Run(.5f); p.isSwimming = swimming; p.isUsingVehicle = vehicle; Host.Run(.5f);
        // Fade true means hidden, so only the canvas for the current state has Fade false.
        Assert.Equal(shown != "Movement", u.MovementCanvas.Fade);
        Assert.Equal(shown != "Swimming", u.SwimmingCanvas.Fade);
        Assert.Equal(shown != "Car", u.CarCanvas.Fade);
    }

    [Fact]
    public void GunSlotShowsGunButtonsAndSlotZeroThePunchButton()
    {
        Build(); Host.Run(.5f);
        Assert.False(u.PunchButton.Fade); Assert.True(u.GunButtons.Fade);
        Rig.Press("Weapon"); Host.Run(.5f);
        // The first Weapon press picks slot 7 and shows the gun buttons; the second goes back to
        // slot 0 and the punch button.
        Assert.Equal(7, p.CurrentWeapon); Assert.True(u.PunchButton.Fade); Assert.False(u.GunButtons.Fade);
        Rig.Press("Weapon"); Host.Run(.5f);
        Assert.False(u.PunchButton.Fade); Assert.True(u.GunButtons.Fade);
    }

    [Fact]
    public void NpcHealthBarShowsOverHitTargetNearbyWhileAngry()
    {
        Build(); Host.Run(.5f);
        Assert.True(u.NPCHPFade.Fade); Assert.Equal(0f, u.TargetNPCHP);
        // The NPC is 2 units away and already marked as hit, and the punch makes the player angry,
        // so all three conditions for the bar hold.
        NonPlayerControl n = Npc(2, true); Host.Run(.5f); Rig.Press("Punch"); Host.Run(.2f);
        Assert.Same(n, p.targetToFight); Assert.True(p.isAngry);
        Assert.False(u.NPCHPFade.Fade); Assert.Equal(.6f, u.TargetNPCHP, 3); Assert.Equal(.6f, u.HpNPCIndicator.fillAmount, 3);
        // The bar's screen position is expected within one pixel of the point UpFix units above
        // the NPC.
        Vector3 head = r.camera.WorldToScreenPoint(n.transform.position + n.transform.up * u.UpFix);
        Assert.InRange(u.NPCHpIndicatorParent.position.x, head.x - 1, head.x + 1); Assert.InRange(u.NPCHpIndicatorParent.position.y, head.y - 1, head.y + 1);
        // After 6 s the player is no longer angry and the bar hides again.
        Host.Run(6f);
        Assert.False(p.isAngry); Assert.True(u.NPCHPFade.Fade);
    }

    [Theory]
    [InlineData(false, 2f, true)]
    [InlineData(true, 3.5f, true)]
    [InlineData(true, 2f, false)]
    public void NpcHealthBarHiddenUnlessHitWithinThreeUnitsAndAngry(bool hit, float distance, bool angry)
    {
        // Each case leaves out one condition: not hit, 3.5 units (beyond three), or no punch so no
        // anger. Every case still hides the bar and reports 0.
        Build(); Host.Run(.5f); NonPlayerControl n = Npc(distance, hit); Host.Run(.5f);
        if (angry) Rig.Press("Punch");
        Host.Run(.2f);
        Assert.Same(n, p.targetToFight); Assert.Equal(angry, p.isAngry);
        Assert.True(u.NPCHPFade.Fade); Assert.Equal(0f, u.TargetNPCHP);
    }

    [Fact]
    public void DeathPlaysOneWastedClipOnceWithRisingVolume()
    {
        // Health below zero is expected to mark the player dead on the next frame.
        Build(); Host.Run(.5f); p.Health = -1; Host.Frame();
        Assert.True(p.died); Assert.True(u.Wasted.isPlaying); Assert.Contains(u.Wasted.clip, u.WastedClips);
        Assert.True(r.hudRoot.GetComponent<RFadeCanvas>().Fade);
        float v = u.Wasted.volume; Host.Run(2f);
        // Over 2 s the death clip's volume rises by at least 0.05 but no higher than 0.4.
        Assert.InRange(u.Wasted.volume, v + .05f, .4f);
        Host.Run(3f);
        Assert.False(u.Wasted.isPlaying); Assert.False(u.MovementCanvas.Fade);
    }

    [Fact]
    public void EscapeTogglesPauseScreenControlsAudioTimeAndSmallMap()
    {
        // The calling tune is started first, so the test can see the pause stop it and the resume
        // start it again.
        Build(); Host.Run(.5f); u.CallingTune.Play();
        u.MapContentBig.SetActive(true); u.MapContentSmall.SetActive(false);
        Rig.Press(KeyCode.Escape);
        Assert.True(u.PauseScreen.activeSelf); Assert.False(u.ControlsThatDisturbs.activeSelf);
        Assert.True(AudioListener.pause); Assert.False(u.CallingTune.isPlaying); Assert.Equal(0f, Time.timeScale);
        Assert.False(u.MapContentBig.activeSelf); Assert.True(u.MapContentSmall.activeSelf);
        // Setting the map back to big before the second press makes that press also switch it to
        // small.
        Host.Run(1f); u.MapContentBig.SetActive(true); u.MapContentSmall.SetActive(false);
        Rig.Press(KeyCode.Escape);
        Assert.False(u.PauseScreen.activeSelf); Assert.True(u.ControlsThatDisturbs.activeSelf);
        Assert.False(AudioListener.pause); Assert.True(u.CallingTune.isPlaying); Assert.Equal(1f, Time.timeScale);
        Assert.False(u.MapContentBig.activeSelf); Assert.True(u.MapContentSmall.activeSelf);
    }

    [Fact]
    public void PauseDoesNothingWhilePlayerDead()
    {
        Build(); Host.Run(.5f); p.Health = -1; Host.Frame();
        Rig.Press(KeyCode.Escape);
        Assert.False(u.PauseScreen.activeSelf); Assert.True(u.ControlsThatDisturbs.activeSelf);
        // A timeScale above zero shows that the pause did not apply while the player was dead.
        Assert.False(AudioListener.pause); Assert.InRange(Time.timeScale, .4f, 1f);
    }
}
