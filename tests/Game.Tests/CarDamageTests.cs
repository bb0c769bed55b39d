/*
 * Checks how a car takes crash damage by sending it OnCollisionEnter and OnTriggerEnter directly,
 * then reading its health, the damage parts shown, the crash sounds, the explosion and who the
 * explosion hurts. Park builds the player and a car, Hit sends one collision, and each is followed
 * by a frame.
 */
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
using Xunit;

public class CarDamageTests : World
{
    PlayerRig r;
    CarComponents car;
    CarImpact impact;

    void Park(float distance)
    {
        r = Rig.Player();
        car = CarRig.Car(new Vector3(distance, 0, 0));
        impact = car.GetComponent<CarImpact>();
        Host.Frame();
    }

    /// <summary>
    /// Each call makes a new unit box with the given tag and reports it as hit with a
    /// relativeVelocity of speed pointing backwards.
    /// </summary>
    void Hit(float speed, string tag = "Untagged")
    {
        var wall = Rig.Box("Wall", new Vector3(0, 0, 50), Vector3.one);
        wall.tag = tag;
        car.gameObject.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = Vector3.back * speed, collider = wall });
        Host.Frame();
    }

    [Fact]
    public void CrashesWreckTheCarUntilItBurnsAndExplodes()
    {
        Park(4);
        NonPlayerControl near = NpcRig.Npc(new Vector3(4, 0, 5)), far = NpcRig.Npc(new Vector3(4, 0, 14));
        near.RandomPlaces = far.RandomPlaces = false;
        // Six hits at 15 should take 100 down to 40, 10 apiece; the seventh, to 30, should shatter
        // the glass, start the smoke and knock the bonnet loose as a free physics body.
        for (int i = 0; i < 6; i++) Hit(15);
        Assert.Equal(40f, car.carHealth, 3);
        Assert.False(impact.Bonet.activeSelf);
        Assert.True(impact.DamagedBonet.activeSelf);
        Assert.True(impact.FrontGlass.activeSelf && !impact.SmokeParticles.activeSelf);
        GameObject bonnet = impact.DamagedBonet;
        Hit(15);
        Assert.False(impact.FrontGlass.activeSelf);
        Assert.True(impact.GlassBreakeParticles.activeSelf && impact.SmokeParticles.activeSelf);
        Assert.Null(impact.DamagedBonet);
        Assert.Null(bonnet.transform.parent);
        Assert.NotNull(bonnet.GetComponent<Rigidbody>());
        Assert.True(bonnet.GetComponent<BoxCollider>().enabled);
        // Four more 10-point hits from 30 would give -10, so health should floor at 0, with the
        // tyres burning.
        for (int i = 0; i < 4; i++) Hit(15);
        Assert.Equal(0f, car.carHealth);
        Assert.True(impact.TyreFire.activeSelf);

        // The explosion is expected just after 15 seconds of burning and the car scripts 0.3 s
        // later; the NPC 5 units from the car dies and the one 14 units away lives.
        Host.Run(14.9f);
        Assert.False(impact.Explode);
        Host.Run(0.2f);
        Assert.True(impact.Explode);
        Assert.Equal("Untagged", car.gameObject.tag);
        Assert.Equal(0, car.gameObject.layer);
        Assert.False(impact.NormalMesh.activeSelf || impact.TyreFire.activeSelf);
        Assert.True(impact.ExplodeMesh.activeSelf);
        Host.Run(0.3f);
        GameObject wreck = impact.gameObject;
        Assert.Null(wreck.GetComponent<CarComponents>());
        Assert.Null(wreck.GetComponent<CarController>());
        Assert.Null(wreck.GetComponent<CarAudio>());
        Assert.Null(wreck.GetComponent<CarImpact>());
        Assert.True(near.died && near.ragdoll.ragdolled);
        Assert.False(far.died);
        Assert.Equal(34f, r.player.Health);
        Assert.True(r.player.loseControl);
    }

    /// <summary>
    /// One hit at 7.5 costs 5, so each case crosses one step: ending at 45 keeps the bonnet, 44
    /// swaps in the damaged one, 39 breaks the glass and starts smoke, and 34 drops the bonnet.
    /// </summary>
    [Theory]
    [InlineData(50, true, true, false, false)]
    [InlineData(49, false, true, false, false)]
    [InlineData(44, false, false, true, false)]
    [InlineData(39, false, false, true, true)]
    public void EachHitStepsTheDamageByHealth(float before, bool bonnetOn, bool glassOn, bool smoke, bool bonnetOff)
    {
        Park(10);
        car.carHealth = before;
        Hit(7.5f);
        Assert.Equal(before - 5, car.carHealth, 3);
        Assert.Equal(bonnetOn, impact.Bonet.activeSelf);
        Assert.Equal(glassOn, impact.FrontGlass.activeSelf);
        Assert.Equal(smoke, impact.SmokeParticles.activeSelf);
        Assert.Equal(bonnetOff, impact.DamagedBonet == null);
    }

    /// <summary>
    /// Hits on people, judged by tag, cost nothing even at 20, and an untagged hit at 5 is too slow
    /// to cost anything.
    /// </summary>
    [Theory]
    [InlineData(20, "Player")]
    [InlineData(20, "PlayerParts")]
    [InlineData(20, "NPC")]
    [InlineData(20, "NpcParts")]
    [InlineData(5, "Untagged")]
    public void PeopleAndSlowHitsCostNoHealth(float speed, string tag)
    {
        Park(10);
        Hit(speed, tag);
        Assert.Equal(100f, car.carHealth);
    }

    /// <summary>
    /// Speed 1 is silent and 3 plays crash, but an NPC needs more, with 10 giving bigcrash; the
    /// sound object should be gone 3.1 s later.
    /// </summary>
    [Theory]
    [InlineData(1, "Untagged", null)]
    [InlineData(3, "Untagged", "crash")]
    [InlineData(3, "NPC", null)]
    [InlineData(10, "NPC", "bigcrash")]
    public void CrashSoundsFollowSpeed(float speed, string tag, string clip)
    {
        Park(10);
        Hit(speed, tag);
        Assert.Equal(clip != null, CarTests.Playing(clip ?? "crash") || CarTests.Playing("bigcrash"));
        Host.Run(3.1f);
        Assert.Null(GameObject.Find("CrashSound(Clone)"));
    }

    /// <summary>
    /// Health 1 lets one hit at 15 end it, and 15.3 s covers the burn and cleanup; player damage
    /// falls with distance, from 75 at 2 units to none at 9.
    /// </summary>
    [Theory]
    [InlineData(2, 75)]
    [InlineData(4, 16)]
    [InlineData(7, 15)]
    [InlineData(9, 0)]
    public void TheBlastHurtsThePlayerByDistance(float distance, float damage)
    {
        Park(distance);
        r.player.Health = 100;
        car.carHealth = 1;
        Hit(15);
        Host.Run(15.3f);
        Assert.True(impact == null);
        Assert.Equal(100 - damage, r.player.Health);
        Assert.Equal(damage > 0, r.player.loseControl);
    }

    [Theory]
    [InlineData(2f, true)]
    [InlineData(1f, false)]
    public void OnlyAFastCarKnocksOverWhomItsTriggerMeets(float speed, bool knocks)
    {
        // The car's trigger meets an NPC and the player's controller; a speed of 2 units a second
        // should ragdoll both, and 1 neither.
        Park(10);
        NonPlayerControl npc = NpcRig.Npc(new Vector3(10, 0, 3));
        npc.RandomPlaces = false;
        car.car.enabled = true;
        car.GetComponent<Rigidbody>().velocity = Vector3.forward * speed;
        Host.Frame();
        car.gameObject.SendMessage("OnTriggerEnter", npc.GetComponent<BoxCollider>());
        car.gameObject.SendMessage("OnTriggerEnter", r.controller);
        Host.Run(0.1f);
        Assert.Equal(knocks, npc.RagdollLose && npc.ragdoll.ragdolled);
        Assert.Equal(knocks, r.player.loseControl && r.helper.ragdolled);
    }
}
