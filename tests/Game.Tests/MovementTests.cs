/*
 * Checks player locomotion on a ready rig: stick walking with InputY easing up to 1, running on
 * held LeftShift, jumping by double-tapping LeftShift or pressing Jump, turning with a side stick,
 * and swimming after entering the sea trigger. Each test holds an input, advances time, then reads
 * the controller, animator and player flags.
 */
using UnityEngine;
using Xunit;

public class MovementTests : World
{
    static float Yaw(PlayerRig r) => r.root.transform.eulerAngles.y;
    /// <summary>
    /// InputY is read back from the animator, so it shows what the movement code fed the walk
    /// blend.
    /// </summary>
    static float InputY(PlayerRig r) => r.anim.GetFloat("InputY");

    [Fact]
    public void StickWalksShiftRunsAndDoubleShiftOrJumpButtonJumpsAndLands()
    {
        PlayerRig r = Rig.Ready();
        r.joystick.Hold(new Vector2(0, 1));
        Host.Run(0.25f);
        // InputY eases in: about 0.2 to 0.4 after 0.25 s, and 1 after a further second.
        Assert.InRange(InputY(r), 0.2f, 0.4f);
        Host.Run(1f);
        Assert.Equal(1f, InputY(r), 2);
        Input.SetButton("LeftShift", true);
        Host.Run(0.5f);
        Assert.True(r.player.isRunning);
        Assert.True(r.anim.GetBool("Run"));
        Input.SetButton("LeftShift", false);
        Host.Run(1f);
        Assert.False(r.player.isRunning);

        // Two LeftShift presses one frame apart count as a double tap.
        Rig.Press("LeftShift"); Host.Frame(); Rig.Press("LeftShift");
        Host.Frame();
        Assert.True(r.player.isJumping);
        // Take-off speed is twice JumpHeight. One frame later it has dropped by 20/60, and after
        // about 1.8 s the player is back at y 0 and grounded.
        Assert.Equal(2 * r.player.JumpHeight, r.controller.velocity.y, 1);
        float v = r.controller.velocity.y;
        Host.Frame();
        Assert.Equal(v - 20f / 60f, r.controller.velocity.y, 2);
        Host.Run(0.3f);
        Assert.True(r.root.transform.position.y > 2f);
        Host.Run(1.5f);
        Assert.True(r.controller.isGrounded);
        Assert.Equal(0f, r.root.transform.position.y, 2);
        Assert.False(r.player.isJumping);

        // The Jump button: the take-off frame, still grounded, keeps the jump and its sideways carry.
        r.joystick.Hold(new Vector2(1, 0));
        Host.Run(1f);
        float x = r.root.transform.position.x;
        Rig.Press("Jump");
        Host.Run(0.3f);
        Assert.True(r.player.isJumping);
        Host.Run(1.5f);
        Assert.Equal((true, false), (r.controller.isGrounded, r.player.isJumping));
        Assert.True(r.root.transform.position.x - x > 0.5f);
    }

    [Theory]
    [InlineData(1f, 20f, 90f)]
    [InlineData(-1f, 270f, 340f)]
    public void SideStickTurnsThePlayerTowardTheCameraSide(float x, float min, float max)
    {
        PlayerRig r = Rig.Ready();
        r.joystick.Hold(new Vector2(x, 0));
        Host.Run(1f);
        Assert.InRange(Yaw(r), min, max);
    }

    [Theory]
    [InlineData(1f, true)]
    [InlineData(0f, false)]
    public void ShiftRunsOnlyWhileMovingForward(float stick, bool runs)
    {
        PlayerRig r = Rig.Ready();
        r.joystick.Hold(new Vector2(0, stick));
        Input.SetButton("LeftShift", true);
        Host.Run(1f);
        Assert.Equal(runs, r.player.isRunning);
        Assert.Equal(runs, r.anim.GetBool("Run"));
    }

    [Theory]
    [InlineData(0.1f, false, true)]
    [InlineData(0.4f, false, false)]
    [InlineData(0.1f, true, false)]
    public void TwoShiftTapsWithinAThirdOfASecondJumpUnlessAiming(float gap, bool aiming, bool jumps)
    {
        PlayerRig r = Rig.Ready();
        r.player.isAiming = aiming;
        Rig.Press("LeftShift"); Host.Run(gap); Rig.Press("LeftShift");
        Host.Run(0.2f);
        Assert.Equal(jumps, r.root.transform.position.y > 0.5f);
    }

    [Fact]
    public void SeaTriggerSwimsAfterTheGuardAndAgainOnlyAfterItOnReentry()
    {
        PlayerRig r = Rig.Ready();
        var sea = Rig.Add<Trigger>("Sea");
        var scene = Rig.Add<SceneManagers>("SceneManagers");
        (scene.SeaTrigger, scene.WaterWaveTrigger, scene.player, scene.WaterRing) = (sea, Rig.Add<Trigger>("Waves"), r.player, Rig.Obj("Ring"));
        sea.SendMessage("OnTriggerEnter", r.controller);
        // Swimming starts in the window after 1.4 s and by 1.7 s after entry. On re-entry it
        // starts in the window after 1.2 s and by 1.7 s.
        Host.Run(1.4f);
        Assert.False(r.player.isSwimming);
        Host.Run(0.3f);
        Assert.True(r.player.isSwimming);
        Assert.True(r.anim.GetBool("Swim"));
        Assert.True(r.anim.GetCurrentAnimatorStateInfo(0).IsName("Swim"));

        sea.SendMessage("OnTriggerExit", r.controller);
        Host.Frame();
        Assert.False(r.player.isSwimming);
        sea.SendMessage("OnTriggerEnter", r.controller);
        Host.Run(1.2f);
        Assert.False(r.anim.GetBool("Swim"));
        Host.Run(0.5f);
        Assert.True(r.anim.GetBool("Swim"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void NoMovementInAVehicleOrWithoutControl(bool vehicle)
    {
        PlayerRig r = Rig.Ready();
        // The vehicle flag and loss of control each block all input, so InputY and yaw stay 0.
        if (vehicle) r.player.isUsingVehicle = true; else r.player.loseControl = true;
        r.joystick.Hold(Vector2.one);
        Host.Run(1f);
        Assert.Equal(0f, InputY(r));
        Assert.Equal(0f, Yaw(r));
        Assert.False(r.player.isWalking);
    }
}
