/*
 * Tests entering, driving and leaving a car with a player rig next to a CarRig car. Each test
 * presses keys, advances time through Host and asserts on the PlayerVehicle status, player
 * parenting, controller state, door, wheels and sounds. Park sets up both objects and lets them
 * settle for 0.2 s, and Seat goes on from Park to reach a driving state. Playing searches every
 * AudioSource for a playing clip with the given name, which is how the tests check that a sound
 * started.
 */
using System;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
using Xunit;
using Status = PlayerVehicle.GetIntoStatus;

public class CarTests : World
{
    PlayerRig r;
    CarComponents car;
    PlayerVehicle v => r.vehicle;

    void Park(Vector3 player = default)
    {
        r = Rig.Player();
        // The car sits at x 1.4 and its CarNear anchor at local x -1.4, so the entry point is at
        // the world origin, where a default-placed player stands.
        car = CarRig.Car(new Vector3(1.4f, 0, 0));
        r.root.transform.position = player;
        Host.Run(0.2f);
    }

    /// <summary>
    /// Five seconds covers the stages the first test times: 0.2 s to Sit, 3 more to Drive, and 2
    /// more until the CarController is enabled.
    /// </summary>
    void Seat() { Park(); Rig.Press("F"); Host.Run(5); }

    /// <summary>
    /// A source only counts if it is playing and its clip is non-null with a matching name, so
    /// stopped or empty sources are ignored.
    /// </summary>
    internal static bool Playing(string clip) =>
        Array.Exists(UnityEngine.Object.FindObjectsOfType<AudioSource>(), a => a.isPlaying && a.clip != null && a.clip.name == clip);

    [Fact]
    public void NearACarFGetsInDrivesAndGetsOut()
    {
        Park();
        Assert.False(v.CarEnterButton.Fade);
        Rig.Press("F");
        Host.Run(0.2f);
        // Expected timeline after pressing F at CarNear: within 0.2 s the status is Sit, the door
        // is open, the character controller is off and the open sound is playing.
        Assert.Equal(Status.Sit, v.status);
        Assert.True(car.door.Door);
        Assert.False(r.controller.enabled);
        Assert.True(r.player.isUsingVehicle);
        Assert.True(Playing("open"));
        Host.Run(3);
        Assert.Equal(Status.Drive, v.status);
        Assert.Equal(car.SitPos, r.root.transform.parent);
        Assert.Equal(car.SitPos.position, r.root.transform.position);
        Assert.False(car.car.enabled);
        Host.Run(2);
        Assert.True(car.car.enabled && car.GetComponent<CarAudio>().enabled);
        Assert.All(car.wheels, w => Assert.Equal(0f, w.brakeTorque));
        Assert.True(Playing("start"));

        // SetButton holds a button until it is released, so every press here is paired with a
        // later SetButton false.
        Input.SetButton("W", true);
        Host.Run(1);
        Input.SetButton("W", false);
        float fast = car.car.CurrentSpeed;
        Assert.True(fast > 10, "speed " + fast);
        Assert.True(car.transform.position.z > 3);
        Input.SetButton("S", true);
        Host.Run(0.6f);
        Input.SetButton("S", false);
        Assert.True(car.currentSpeed < fast);

        Rig.Press("F");
        Host.Run(0.2f);
        Assert.Equal(Status.Null, v.status);
        Assert.True(r.anim.GetCurrentAnimatorStateInfo(0).IsName("CarExit"));
        Assert.True(r.controller.enabled);
        Assert.Null(r.root.transform.parent);
        Assert.False(r.player.isUsingVehicle);
        Assert.False(car.car.enabled || car.GetComponent<CarAudio>().enabled);
        Assert.True(Playing("stop"));
        Host.Run(2.5f);
        Assert.True(r.anim.GetCurrentAnimatorStateInfo(0).IsName("Walk"));
        Assert.False(car.door.Door);
        Assert.Equal(0f, car.door.transform.localEulerAngles.z);
        Assert.True((r.root.transform.position - car.CarExitPos.position).magnitude < 0.05f);
    }

    /// <summary>
    /// At x -1 the player is away from CarNear. At x 0 it is at CarNear but in the Swim state. The
    /// button fade is expected only when x is below 0, yet neither case may start an entry.
    /// </summary>
    [Theory]
    [InlineData(-1f, "Walk")]
    [InlineData(0f, "Swim")]
    public void FStartsNothingAwayFromCarNearOrOutsideAWalkState(float x, string state)
    {
        Park(new Vector3(x, 0, 0));
        r.anim.Play(state);
        Host.Frame();
        Assert.Equal(x < 0, v.CarEnterButton.Fade);
        Rig.Press("F");
        Host.Run(0.5f);
        Assert.False(v.isDriving);
        Assert.Equal(Status.Null, v.status);
        Assert.True(r.controller.enabled);
    }

    [Fact]
    public void FGetsOutOnlyAfter1point5SecondsInDrive()
    {
        Park();
        Rig.Press("F");
        while (v.status != Status.Drive) Host.Frame();
        // The loop above steps one frame at a time, so this 1.4 s counts from the first frame in
        // Drive. F is expected to do nothing at 1.4 s and to work at 1.6 s, which puts the limit
        // between the two.
        Host.Run(1.4f);
        Rig.Press("F");
        Assert.Equal(Status.Drive, v.status);
        Host.Run(0.2f);
        Rig.Press("F");
        Assert.Equal(Status.Null, v.status);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void GettingOutFastOrOffTheGroundDivesThenRagdollsAndStopsTheCarLater(bool airborne)
    {
        Seat();
        // On the ground, holding W for 2 s is expected to push the speed past 15. In the airborne
        // case the ground is turned off and W stays up, so the car is simply falling.
        Input.SetButton("W", !airborne);
        r.ground.SetActive(!airborne);
        Host.Run(2);
        Input.SetButton("W", false);
        Assert.True(airborne ? !v.carSetup.isGrounded : car.currentSpeed > 15);
        Rig.Press("F");
        Assert.True(r.anim.GetNextAnimatorStateInfo(0).IsName("CarDive"));
        Assert.True(r.ragdollAnim.GetCurrentAnimatorStateInfo(0).IsName("CarDive"));
        Assert.True(car.door.Door);
        // Expected order after the press: at 0.7 s the player is still using the vehicle; by 0.8 s
        // it is unparented, has lost control and the car still runs; about 1.25 s later the car is
        // off and stopped.
        Host.Run(0.7f);
        Assert.True(r.player.isUsingVehicle);
        Host.Run(0.1f);
        Assert.Null(r.root.transform.parent);
        Assert.True(r.player.loseControl);
        Assert.False(r.player.isUsingVehicle);
        Assert.True(car.car.enabled);
        Host.Run(1.25f);
        Assert.False(car.car.enabled);
        Assert.Equal(0f, car.car.CurrentSpeed);
    }

    [Fact]
    public void MovingMinimumDistanceAwayCancelsTheEntry()
    {
        Park();
        Rig.Press("F");
        Host.Frame();
        Assert.Equal(Status.GoNear, v.status);
        // This spot is 2.5 units from CarNear at the origin, and moving there during GoNear is
        // expected to cancel the entry. A player who is not in the car is then expected to survive
        // the car's explosion.
        r.root.transform.position = new Vector3(-2.5f, 0, 0);
        Host.Run(0.5f);
        Assert.False(v.isDriving);
        Assert.Equal(Status.Null, v.status);
        Assert.True(r.controller.enabled);
        car.GetComponent<CarImpact>().RPGExplode();
        Host.Frame();
        Assert.False(r.player.died);
    }

    [Fact]
    public void AnOpenDoorSwingsShutOnAMovingCarAndGivesTheDirectEntry()
    {
        Park();
        car.door.Door = true;
        Host.Frame();
        Assert.True(Playing("open"));
        Host.Run(1);
        // 70 matches the upper MinMaxValue set in CarRig, checked to one decimal place.
        Assert.Equal(70f, car.door.transform.localEulerAngles.z, 1);
        car.GetComponent<Rigidbody>().velocity = Vector3.forward * 5;
        Host.Run(1);
        Assert.False(car.door.Door);
        Assert.Equal(0f, car.door.transform.localEulerAngles.z);
        Assert.True(Playing("close"));

        // Sleeping the body and moving it back leaves the car still at its parking spot, so the
        // entry with the door already open starts from the same place as the other tests.
        car.GetComponent<Rigidbody>().Sleep();
        car.transform.position = new Vector3(1.4f, 0, 0);
        car.door.Door = true;
        Rig.Press("F");
        Host.Run(0.4f);
        Assert.True(r.anim.GetCurrentAnimatorStateInfo(0).IsName("CarEnterDirect"));
    }

    [Theory]
    [InlineData(0f, false, true)]
    [InlineData(1f, false, false)]
    [InlineData(0f, true, false)]
    public void AParkedCarBrakesOnlyWhenOffAndAtRest(float sideways, bool on, bool brakes)
    {
        Park();
        car.car.enabled = on;
        // Zeroing the torque first means any 10000 seen after the frame must have been set during
        // that frame.
        foreach (WheelCollider w in car.wheels) w.brakeTorque = 0;
        car.GetComponent<Rigidbody>().velocity = Vector3.right * sideways;
        Host.Frame();
        Assert.All(car.wheels, w => Assert.Equal(brakes ? 10000f : 0f, w.brakeTorque));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TheHornNeedsADrivenCarWhileLightsAndBrakeLightsWorkEither(bool driven)
    {
        if (driven) Seat(); else Park();
        Rig.Press("H");
        Assert.Equal(driven, car.Horn.isPlaying);
        Rig.Press("Light");
        Assert.True(car.Lights.activeSelf);
        Rig.Press("Light");
        Assert.False(car.Lights.activeSelf);
        Input.SetButton("Jump", true);
        Host.Frame();
        Assert.True(car.brakeLights.GetComponent<Renderer>().enabled);
        Input.SetButton("Jump", false);
        Host.Frame();
        Assert.False(car.brakeLights.GetComponent<Renderer>().enabled);
    }

    [Theory]
    [InlineData("D", 1)]
    [InlineData("A", -1)]
    public void DAndASteerTheDrivenCar(string key, int sign)
    {
        Seat();
        Input.SetButton("W", true);
        Input.SetButton(key, true);
        Host.Run(1);
        // DeltaAngle(0, y) maps eulerAngles.y from 0..360 into -180..180, so a turn to the left
        // gives a negative sign, for example y 355 becomes -5.
        Assert.Equal(sign, Math.Sign(car.wheels[0].steerAngle));
        Assert.Equal(sign, Math.Sign(Mathf.DeltaAngle(0, car.transform.eulerAngles.y)));
    }

    [Fact]
    public void AnExplodingCarKillsThePlayerInIt()
    {
        Seat();
        car.GetComponent<CarImpact>().RPGExplode();
        Host.Frame();
        Assert.Equal(0f, r.player.Health);
        Assert.True(r.player.died);
    }
}
