/*
 * Drives the player's phone through the HUD manager in simulated frames and checks what dialing,
 * calling, hanging up, resizing and the phone button do to the player and the HUD. Each test
 * builds a fresh player rig, advances time with Host.Run or Host.Frame, and presses buttons
 * through Rig.Press. The helpers Open, Dial, Near and Spawned all read the shared fields r, u and
 * p, so Open or a test's own setup must run before them. The tests expect a call to show a calling
 * screen for about five seconds and a busy screen for about two more, then the dialed code's
 * effect and the phone put away.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PhoneTests : World
{
    /// <summary>
    /// These are set by Open or by a test's own setup lines, and xUnit makes a new class instance
    /// per test, so nothing carries over between tests.
    /// </summary>
    PlayerRig r; HUDManager u; PlayerController p;

    // Unity's serializer gives the public dialString "", not null.
    void Open()
    {
        // One second lets the rig settle and half a second after the Phone press brings the phone
        // out. The dial page is then shown directly, and one more frame lets the HUD reach the
        // Cheats state that the health test checks.
        r = Rig.Player(); u = r.hud; p = r.player; u.dialString = "";
        Host.Run(1f); Rig.Press("Phone"); Host.Run(.5f);
        u.DialPage.SetActive(true); Host.Frame();
    }
    /// <summary>
    /// Each digit goes to DialPad in order as a one-character string, the same way the dial buttons
    /// would send it.
    /// </summary>
    void Dial(string number) { foreach (char c in number) u.DialPad(c.ToString()); }
    /// <summary>
    /// Allows half a unit either way on each axis of the frame's anchored position.
    /// </summary>
    void Near(float x, float y) { Assert.InRange(u.PhoneFrame.anchoredPosition.x, x - .5f, x + .5f); Assert.InRange(u.PhoneFrame.anchoredPosition.y, y - .5f, y + .5f); }
    /// <summary>
    /// Matches on the "(Clone)" suffix that Instantiate adds, so the inactive prefab named NPC is
    /// never counted.
    /// </summary>
    Transform[] Spawned() => Object.FindObjectsOfType<Transform>().Where(t => t.name == "NPC(Clone)").ToArray();

    [Fact]
    public void HealthCodeCallRunsItsScreensThenRestoresHealthAndPutsPhoneAway()
    {
        r = Rig.Player(); u = r.hud; p = r.player; u.dialString = "";
        // Slot 7 is taken out first so the test can check that bringing out the phone switches the
        // player to slot 0.
        Host.Run(1f); Rig.Press("Weapon"); Host.Run(.5f);
        Assert.Equal(7, p.CurrentWeapon);
        Rig.Press("Phone"); Host.Run(1f);
        Assert.True(p.isUsingPhone); Assert.Equal(HUDManager.PhoneState.On, u.phoneState);
        Assert.Equal(0, p.CurrentWeapon); Assert.True(p.PhoneObj.activeSelf);
        Near(-206, 74);
        u.DialPage.SetActive(true); Host.Frame();
        Assert.Equal(HUDManager.PhoneState.Cheats, u.phoneState);
        Dial("3625550100");
        Assert.All(u.NumText, t => Assert.Equal("3625550100", t.text));
        Assert.Equal("3625550100", u.headerDial.text); Assert.Equal("3625550100", u.dialString);
        // Health is lowered first so that the restore to 100 can be seen.
        p.Health = 20; u.Call(); Host.Frame();
        Assert.True(u.CallScreen1.activeSelf); Assert.True(u.CallingTune.isPlaying); Assert.True(u.DialPadBlock.activeSelf);
        // 5.1 seconds passes the five-second calling tune; health must still be unchanged while
        // the busy screen shows.
        Host.Run(5.1f);
        Assert.False(u.CallScreen1.activeSelf); Assert.True(u.CallScreen2.activeSelf); Assert.True(u.BusyTune.isPlaying);
        Assert.Equal(20f, p.Health);
        // Two more seconds reach the effect: health is 100, the banner is shown with Fade false,
        // and the phone state is Off.
        Host.Run(2f);
        Assert.Equal(100f, p.Health); Assert.Equal("100% Health", u.CheatActivatedTxt.text);
        Assert.False(u.CheatsActivated.Fade); Assert.False(u.CallScreen2.activeSelf);
        Assert.False(p.isUsingPhone); Assert.False(u.isCalling); Assert.Equal(HUDManager.PhoneState.Off, u.phoneState);
        // After another 5.1 seconds the banner is fading again and the phone object is hidden.
        Host.Run(5.1f);
        Assert.True(u.CheatsActivated.Fade); Assert.False(p.PhoneObj.activeSelf);
    }

    [Theory]
    [InlineData("6255550", 1)]
    [InlineData("62555500", 2)]
    [InlineData("625555000", 3)]
    [InlineData("6255550000", 4)]
    [InlineData("62555500000", 5)]
    public void NpcCodeSpawnsCopiesTwoUnitsAheadThreeQuartersOfASecondApart(string code, int count)
    {
        // A 90 degree turn about Y points forward along +X, so the spawn point has to follow the
        // rig's rotation.
        Open(); r.root.transform.rotation = Quaternion.Euler(0, 90, 0);
        Dial(code); u.Call(); Host.Run(7.1f);
        Assert.Equal(count + " NPC Spawned", u.CheatActivatedTxt.text); Assert.False(p.isUsingPhone);
        // Copies appear one at a time. With count 3, the checks before each 0.75 s wait see 0, 1
        // and 2 copies, and the copy count is 3 after the final extra second.
        for (int k = 1; k <= count; k++) { Assert.Equal(k - 1, Spawned().Length); Host.Run(.75f); }
        Host.Run(1f);
        // Each InlineData row adds one digit and one expected copy, and every copy must lie within
        // 0.05 of the point two units in front of the root.
        Vector3 at = r.root.transform.position + r.root.transform.forward * 2f;
        Assert.Equal(count, Spawned().Length);
        Assert.All(Spawned(), t => { Assert.True(Vector3.Distance(at, t.position) < .05f); Assert.True(t.gameObject.activeSelf); });
    }

    [Fact]
    public void UnknownNumberEndsCallAndPutsPhoneAwayWithoutEffect()
    {
        // Ten seconds is past the whole call sequence, so any effect would already have happened.
        Open(); p.Health = 20; Dial("5551234"); u.Call(); Host.Run(10f);
        Assert.Equal(20f, p.Health); Assert.Equal("", u.CheatActivatedTxt.text); Assert.Empty(Spawned());
        Assert.False(p.isUsingPhone); Assert.False(u.isCalling); Assert.True(u.LockScreen.activeSelf);
    }

    [Fact]
    public void CallWithEmptyNumberDoesNothing()
    {
        // dialString is still empty here, so Call must start nothing; IsInvoking false means no
        // Invoke is pending on the HUD.
        Open(); u.Call(); Host.Frame();
        Assert.False(u.isCalling); Assert.False(u.CallScreen1.activeSelf); Assert.False(u.IsInvoking());
        Assert.True(u.DialPage.activeSelf);
    }

    [Theory]
    [InlineData(2f)]
    [InlineData(6f)]
    public void HangUpDuringCallCancelsItSoNoCodeRuns(float after)
    {
        // 2 s falls within the calling screen and 6 s within the busy screen. In both cases HangUp
        // must cancel the pending effect, leaving health at 20 after eight more seconds, with the
        // phone still out on the dial page.
        Open(); p.Health = 20; Dial("3625550100"); u.Call(); Host.Run(after);
        u.HangUp(); Host.Run(8f);
        Assert.Equal(20f, p.Health); Assert.False(u.isCalling); Assert.False(u.CallScreen1.activeSelf); Assert.False(u.CallScreen2.activeSelf);
        Assert.True(u.DialPage.activeSelf); Assert.True(p.isUsingPhone); Assert.Equal(HUDManager.PhoneState.Cheats, u.phoneState);
    }

    [Fact]
    public void BackSpaceRemovesLastDigitAndCallChecksCorrectedNumber()
    {
        // A trailing 9 is dialed and removed. The stored string and both displayed copies must
        // lose only that last character.
        Open(); p.Health = 20; Dial("36255501009"); u.BackSpace();
        Assert.Equal("3625550100", u.dialString); Assert.Equal("3625550100", u.headerDial.text);
        Assert.All(u.NumText, t => Assert.Equal("3625550100", t.text));
        u.Call(); Host.Run(7.1f);
        Assert.Equal(100f, p.Health);
    }

    [Theory]
    [InlineData(true, false, false)]
    [InlineData(false, true, false)]
    [InlineData(false, false, true)]
    public void PhoneButtonIgnoredWhileSwimmingAngryOrAiming(bool swimming, bool angry, bool aiming)
    {
        r = Rig.Player(); p = r.player; Host.Run(1f);
        // Each row sets exactly one blocking flag, and the Phone press must then leave the phone
        // off and hidden.
        p.isSwimming = swimming; p.isAngry = angry; p.isAiming = aiming;
        Rig.Press("Phone"); Host.Run(.5f);
        Assert.False(p.isUsingPhone); Assert.Equal(HUDManager.PhoneState.Off, r.hud.phoneState); Assert.False(p.PhoneObj.activeSelf);
    }

    [Fact]
    public void FrameFollowsShownPositionOfItsSizeAndSecondPressPutsPhoneAway()
    {
        r = Rig.Player(); u = r.hud; p = r.player;
        // Worked from these values, the checks below expect: size 1 shown at (-206, 74), using
        // PhoneXPos.y and LargePhoneYPos.y. Size 2 is shown at (-150, 40) with scale 0.8, using
        // PhoneXPos.x and SmallPhoneYPos.y. Put away at size 1, the frame is at (-206, -200),
        // using LargePhoneYPos.x.
        u.PhoneXPos = new Vector2(-150, -206); u.LargePhoneYPos = new Vector3(-200, 74, 165); u.SmallPhoneYPos = new Vector3(-180, 40, 120);
        Host.Run(1f); Rig.Press("Phone"); Host.Run(2f);
        Near(-206, 74);
        u.PhoneSizeChange(); Host.Frame();
        Assert.Equal(2, u.currentPhoneSize); Assert.Equal(.8f, u.PhoneFrame.localScale.x, 3);
        Near(-150, 40);
        u.PhoneSizeChange(); Host.Frame();
        Assert.Equal(1, u.currentPhoneSize); Assert.Equal(1f, u.PhoneFrame.localScale.x, 3);
        Rig.Press("Phone"); Host.Run(2f);
        Assert.False(p.isUsingPhone); Assert.Equal(HUDManager.PhoneState.Off, u.phoneState); Assert.False(p.PhoneObj.activeSelf);
        Near(-206, -200);
    }
}
