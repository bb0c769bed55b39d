/*
 * Runs the player's camera rig, its wall check, the bike camera and the spinning camera through
 * simulated seconds with fake mouse and key input. It then checks positions, angles, field of view
 * and time scale. Objects come from the Rig helpers, and time advances with Host.Run or
 * Host.Frame.
 */
using UnityEngine;
using Xunit;

public class CameraTests : World
{
    /// <summary>
    /// Passes when the two vectors lie closer than the tolerance, which is 0.05 units by default.
    /// </summary>
    static void Near(Vector3 want, Vector3 got, float tolerance = 0.05f) => Assert.True((want - got).magnitude < tolerance, $"{want} != {got}");

    /// <summary>
    /// Gives where the rig should sit: DefaultOffset.z back along the rig's forward, plus x and y
    /// along its right and up, so (0.5, 0, 2) gives 2 units back and 0.5 to the right.
    /// </summary>
    static Vector3 Spot(PlayerRig r, Transform target)
    {
        Transform t = r.camRig.transform; Vector3 o = r.cam.DefaultOffset;
        return target.position - t.forward * o.z + t.right * o.x + t.up * o.y;
    }

    [Fact]
    public void RigFollowsTargetCamTurnsWithTheMouseAndVCyclesItsViews()
    {
        PlayerRig r = Rig.Player();
        r.cam.pitchMinMax1 = new Vector2(-20, 40);
        Host.Run(1f);
        Near(Spot(r, r.targetCam), r.camRig.transform.position);
        // A second of Mouse Y at -1 should pitch the rig to the upper limit of 40, where it stays
        // once the axis returns to 0.
        Input.SetAxis("Mouse Y", -1);
        Host.Run(1f);
        Input.SetAxis("Mouse Y", 0);
        Host.Run(1f);
        Assert.Equal(40f, r.camRig.transform.eulerAngles.x, 1);

        // Starting from Offset1, each V press should advance one view and the fourth press wraps
        // back to Offset1; in a vehicle, V cycles the two car views instead.
        Vector3[] views = { r.cam.Offset2, r.cam.Offset3, r.cam.Offset4, r.cam.Offset1 };
        foreach (Vector3 view in views)
        {
            Rig.Press("V");
            Host.Run(4f);
            Near(view, r.cam.DefaultOffset);
        }
        r.player.isUsingVehicle = true;
        foreach (Vector3 view in new[] { r.cam.CarOffset2, r.cam.CarOffset1 })
        {
            Rig.Press("V");
            Host.Run(4f);
            Near(view, r.cam.DefaultOffset);
        }
    }

    [Theory]
    [InlineData(2.2f, false, 0, true)]
    [InlineData(0.5f, false, 0, false)]
    [InlineData(2.2f, true, 0, false)]
    [InlineData(2.2f, false, 3, false)]
    public void WallCheckRunsBeyondOffsetZ085OutsideTheFourthViewAndAiming(float z, bool aiming, int presses, bool on)
    {
        PlayerRig r = Rig.Player();
        // Offset4 gets the same z, so in the last case only the view index, reached by three
        // presses from Offset1, turns the check off; 0.5 sits below the 0.85 limit.
        r.cam.Offset1 = r.cam.Offset4 = new Vector3(0, 0, z);
        Host.Run(1f);
        for (int i = 0; i < presses; i++) Rig.Press("V");
        r.player.isAiming = aiming;
        Host.Run(3f);
        Assert.Equal(on, r.wall.enabled);
        if (aiming)
        {
            Near(r.cam.AimOffset, r.cam.DefaultOffset);
            Assert.Equal(r.cam.AimPitch, r.cam.pitchMinMax);
        }
    }

    [Fact]
    public void WallCheckKeepsTheCameraInFrontOfABoxBehindTheRig()
    {
        PlayerRig r = Rig.Player();
        Host.Run(1f);
        // A box 0.2 thick centred 1 unit behind the rig has its near face 0.9 back, so the camera
        // should stop WallOffset short of it and return to -1.5 once the box is gone.
        BoxCollider box = Rig.Box("Wall", r.camRig.transform.position + Vector3.back, new Vector3(4, 4, 0.2f));
        Host.Frame();
        Assert.Equal(-(0.9f - r.wall.WallOffset), r.camPosReset.localPosition.z, 2);
        Object.Destroy(box.gameObject);
        Host.Run(3f);
        Assert.Equal(-1.5f, r.camPosReset.localPosition.z, 1);
    }

    [Fact]
    public void LosingControlFollowsTheHipsAndDeathWidensGraysAndSlowsTime()
    {
        PlayerRig r = Rig.Player();
        Host.Run(1f);
        r.player.loseControl = true;
        r.hips.transform.position += new Vector3(3, 0, 0);
        Host.Run(0.5f);
        Near(Spot(r, r.hips.transform), r.camRig.transform.position);

        r.player.Health = -1;
        Host.Run(3f);
        Assert.True(r.player.died);
        Assert.InRange(r.camera.fieldOfView, 90f, 95f);
        Assert.True(r.camera.GetComponent<CameraFilterPack_Color_GrayScale>().enabled);
        Assert.InRange(Time.timeScale, 0.4f, 0.41f);
    }

    [Theory]
    [InlineData(10f, false, 90f)]
    [InlineData(-10f, true, 0f)]
    public void BikeCameraFollowsTheBikeYawAndWidensWithSpeed(float speed, bool rotate, float yaw)
    {
        Rigidbody bike = Rig.Add<Rigidbody>("Bike");
        var cam = Rig.Add<Camera>("BikeCam");
        var follow = cam.gameObject.AddComponent<BikeCamera>();
        (follow.bike, follow.camerai, follow.rotate) = (bike.transform, cam.gameObject, rotate);
        Host.Run(0.5f);
        bike.transform.eulerAngles = new Vector3(0, 90, 0);
        bike.velocity = bike.transform.forward * speed;
        Host.Run(3f);
        Assert.Equal(follow.DefaultFOV + Mathf.Abs(speed) * follow.zoom, cam.fieldOfView, 2);
        Assert.Equal(yaw, cam.transform.eulerAngles.y, 0);
    }

    [Fact]
    public void CameraMoveSpinsThirtyDegreesASecond()
    {
        var spin = Rig.Add<CameraMove>("Spin");
        Host.Run(2f);
        Vector3 f = spin.transform.forward;
        // Atan2 of x over z gives the heading from +z, so 2 seconds at 30 degrees a second gives
        // 60.
        Assert.Equal(60f, System.MathF.Atan2(f.x, f.z) * Mathf.Rad2Deg, 0);
    }
}
