/*
 * Checks the player's fall-and-recover cycle and the physics helpers around it. These cover losing
 * control when high above ground, getting up, staying down when dead, impact damage and blood,
 * fading decals, kill triggers, water lift, and the active ragdoll's spring and voice. Height is
 * faked by moving the ground box under the hips, and hip velocity is set by hand. Collision and
 * trigger handlers are called through SendMessage with built Collision objects or colliders. Time
 * advances through Host, and results are read from the rig that Rig.Ready returns.
 */
using UnityEngine;
using Xunit;

public class RagdollTests : World
{
    /// <summary>
    /// The ground box is one unit tall, so putting its center below + 0.5 under the hips puts its
    /// top surface exactly "below" units beneath them.
    /// </summary>
    static void Drop(PlayerRig r, float below) => r.ground.transform.position = r.hips.position + Vector3.down * (below + 0.5f);

    /// <summary>
    /// Drops the ground 20 units so control is lost, moves the hips down at 10 units/s for 0.2 s,
    /// and then brings the ground back. It then rests the hips one unit above the root, which lets
    /// the body lie still on ground whose top is at y 0.
    /// </summary>
    static void FallAndLand(PlayerRig r)
    {
        Drop(r, 20);
        Host.Frame();
        r.hips.velocity = Vector3.down * 10;
        Host.Run(0.2f);
        r.hips.velocity = Vector3.zero;
        r.hips.transform.localPosition = Vector3.up;
        r.ground.transform.position = Vector3.down * 0.5f;
    }

    /// <summary>
    /// Reads only the base layer, where the get-up states live.
    /// </summary>
    static bool Stood(PlayerRig r, string state) => r.anim.GetCurrentAnimatorStateInfo(0).IsName(state);

    [Fact]
    public void FallRagdollsThenTheStillBodyStandsUpAndControlReturns()
    {
        PlayerRig r = Rig.Ready();
        r.player.weapons[0] = null;
        Drop(r, 20);
        Host.Frame();
        Assert.True(r.player.loseControl);
        Assert.True(r.helper.ragdolled);
        Assert.False(r.controller.enabled);
        FallAndLand(r);
        // The timing follows the rig's two-second LoseControl states: not standing 1.4 s after
        // landing, in StandFront by 2.6 s, and control back 2.5 s after that.
        Host.Run(1.4f);
        Assert.False(Stood(r, "StandFront"));
        Host.Run(1.2f);
        Assert.True(Stood(r, "StandFront"));
        Host.Run(2.5f);
        Assert.False(r.player.loseControl);
        Assert.True(r.player.controlable);
        Assert.False(r.helper.ragdolled);
        Assert.True(r.hips.isKinematic);
        Assert.True(r.controller.enabled);
    }

    [Theory]
    [InlineData(3f, 0f, false)]
    [InlineData(4.5f, 0f, true)]
    [InlineData(4.5f, 5f, false)]
    public void ControlIsLostOnlyHighAboveGroundBeyondTheSphereCheck(float below, float ragdollDistance, bool lost)
    {
        PlayerRig r = Rig.Ready();
        // Rows: a 3-unit drop keeps control and a 4.5-unit drop loses it with no extra distance. A
        // 4.5-unit drop with RagdollDistance 5 keeps control, so the drop must also exceed that
        // distance.
        r.player.RagdollDistance = ragdollDistance;
        Drop(r, below);
        Host.Frame();
        Assert.Equal(lost, r.player.loseControl);
    }

    [Theory]
    [InlineData(-90f, "StandBack")]
    [InlineData(90f, "StandFront")]
    public void GetUpAnimationFollowsTheHipsFacing(float pitch, string state)
    {
        PlayerRig r = Rig.Ready();
        FallAndLand(r);
        // Pitch -90 must pick StandBack and pitch 90 StandFront; 2.6 s is the same wait after
        // which the fall test sees StandFront.
        r.hips.transform.eulerAngles = new Vector3(pitch, 0, 0);
        Host.Run(2.6f);
        Assert.True(Stood(r, state));
    }

    [Fact]
    public void DeadPlayerStaysDown()
    {
        PlayerRig r = Rig.Ready();
        // A health below zero must mark the player dead and out of control, and five seconds after
        // landing the body is still ragdolled.
        r.player.Health = -1;
        Host.Frame();
        Assert.True(r.player.died);
        Assert.True(r.player.loseControl);
        FallAndLand(r);
        Host.Run(5f);
        Assert.True(r.player.loseControl);
        Assert.True(r.helper.ragdolled);
    }

    /// <summary>
    /// The collision moves at speed along +Z. Its contacts are spaced one unit apart along X from
    /// the collider's position, each with a backward normal.
    /// </summary>
    static Collision Hit(Collider with, float speed, int contacts = 1)
    {
        var c = new Collision { collider = with, relativeVelocity = Vector3.forward * speed, contacts = new ContactPoint[contacts] };
        for (int i = 0; i < contacts; i++) c.contacts[i] = new ContactPoint(with.transform.position + Vector3.right * i, Vector3.back);
        return c;
    }

    [Theory]
    [InlineData(12f, true, false, 8f)]
    [InlineData(12f, true, true, 0f)]
    [InlineData(3f, true, false, 0f)]
    [InlineData(12f, false, false, 0f)]
    public void ContactAboveThreeWhileControlIsLostCostsRoundedSpeedOverOnePointFive(float speed, bool lost, bool invincible, float cost)
    {
        // The rig's player is expected to start at 50 health. The cost is speed / 1.5 rounded, so
        // 12 / 1.5 gives 8. Speed 3 (not above 3), kept control or invincibility cost nothing. The
        // voice still plays whenever control is lost and speed is above 3, invincible or not.
        PlayerRig r = Rig.Ready();
        r.player.loseControl = lost; r.player.Invincibility = invincible;
        Host.Frame();
        // Assert.Equal with precision 3 on the next line compares health to three decimal places.
        r.hips.SendMessage("OnCollisionEnter", Hit(Rig.Box("Rock", Vector3.forward, Vector3.one), speed));
        Assert.Equal(50f - cost, r.player.Health, 3);
        Assert.Equal(lost && speed > 3, r.ragdoll.voice.isPlaying);
    }

    [Theory]
    [InlineData("Untagged", 2, 2)]
    [InlineData("LoseControl", 0, 2)]
    [InlineData("NPC", 0, 0)]
    public void HardContactLeavesBloodDecalsParticlesAndSoundsPerContact(string tag, int decals, int splashes)
    {
        PlayerRig r = Rig.Ready();
        GameObject plane = Rig.Obj("BloodPlane", null, default, false), splash = Rig.Obj("Splash", null, default, false), sound = Rig.Obj("Thud", null, default, false);
        sound.AddComponent<AudioSource>();
        var impact = r.hips.GetComponent<PlayerImpactCheck>();
        (impact.BloodSplatter, impact.bloodPlanes, impact.bloodParticle, impact.AudioPrefab, impact.bodySounds) = (true, new[] { plane }, splash, sound, new[] { Rig.Clip("Thud", 1) });
        BoxCollider wall = Rig.Box("Wall", Vector3.forward, Vector3.one);
        wall.tag = tag;
        r.player.loseControl = true;
        Host.Frame();
        // With two contacts: an untagged wall gets one decal child per contact plus a splash and a
        // playing sound for each. A LoseControl-tagged surface gets the splashes and sounds but no
        // decals, and an NPC-tagged one gets nothing.
        r.hips.SendMessage("OnCollisionEnter", Hit(wall, 10, 2));
        Assert.Equal(decals, wall.transform.childCount);
        Assert.Equal(splashes, System.Array.FindAll(Object.FindObjectsOfType<Transform>(), t => t.name == "Splash(Clone)").Length);
        Assert.Equal(splashes, System.Array.FindAll(Object.FindObjectsOfType<AudioSource>(), s => s.name == "Thud(Clone)" && s.isPlaying).Length);
    }

    [Fact]
    public void BloodFadesAfterItsDelayAndRemovesItsParent()
    {
        GameObject decal = Rig.Obj("Decal");
        var blood = Rig.Add<BloodFade>("Blood", decal.transform);
        blood.gameObject.AddComponent<MeshRenderer>().material = new Material { color = Color.red };
        (blood.FadeTime, blood.FadeSmooth) = (new Vector2(1, 2), 0.2f);
        Host.Run(0.9f);
        Assert.Equal(1f, blood.GetComponent<Renderer>().material.color.a);
        Host.Run(2f);
        // A destroyed UnityEngine.Object converts to false, so this checks that the blood removed
        // its parent Decal object as well.
        Assert.False(decal);
    }

    [Fact]
    public void KillTriggerKnocksOverThePlayerAndRagdollsAnNpc()
    {
        PlayerRig r = Rig.Ready();
        var kill = Rig.Add<KillOnTrigger>("Kill");
        BoxCollider npcBody = Rig.Box("Npc", Vector3.right * 5, Vector3.one);
        npcBody.tag = "NPC";
        var npc = npcBody.gameObject.AddComponent<NonPlayerControl>();
        // Disabling the NPC controller stops its own Update calls, so only the trigger can change
        // RagdollLose.
        npc.enabled = false;
        kill.SendMessage("OnTriggerEnter", r.controller);
        kill.SendMessage("OnTriggerEnter", npcBody);
        Host.Frame();
        Assert.True(r.player.loseControl && r.helper.ragdolled);
        Assert.True(npc.RagdollLose);
    }

    [Fact]
    public void WaterLiftsOnlyPlayerParts()
    {
        PlayerRig r = Rig.Ready();
        var water = Rig.Add<WaterPhysics>("Sea");
        // A high pressure makes the lift visible after a single OnTriggerStay call.
        water.Pressure = 500;
        Rigidbody crate = Rig.Box("Crate", Vector3.right * 5, Vector3.one).gameObject.AddComponent<Rigidbody>();
        r.player.loseControl = true;
        Host.Frame();
        water.SendMessage("OnTriggerStay", r.hips.GetComponent<Collider>());
        water.SendMessage("OnTriggerStay", crate.GetComponent<Collider>());
        Assert.True(r.hips.velocity.y > 0);
        // The crate's Rigidbody is not part of the player, so the water must leave its velocity
        // unchanged.
        Assert.Equal(0f, crate.velocity.y);
    }

    [Theory]
    [InlineData(1f, 3f, 0f, 200f, false)]
    [InlineData(1f, 1f, 0f, 15f, false)]
    [InlineData(1f, 0.1f, 0f, 10f, false)]
    [InlineData(20f, 3f, 0f, 2000f, true)]
    [InlineData(20f, 0.1f, 0f, 300f, true)]
    [InlineData(1f, 3f, 5f, 0f, false)]
    public void ActiveRagdollSpringFollowsSpeedHeightAndConsciousness(float below, float speed, float consciousness, float spring, bool screams)
    {
        PlayerRig r = Rig.Ready();
        r.player.loseControl = true;
        Host.Frame();
        Drop(r, below);
        r.ragdoll.consciousness = consciousness;
        // Twelve 0.25 s steps pin the hips one unit up at a fixed sideways speed for 3 s, long
        // enough for the spring to settle.
        for (int i = 0; i < 12; i++)
        {
            r.hips.velocity = Vector3.right * speed;
            r.hips.position = Vector3.up;
            Host.Run(0.25f);
        }
        // Precision 0 compares rounded whole numbers. Rows: one unit down gives 200 at speed 3, 15
        // at 1 and 10 at 0.1. Twenty units down gives 2000 and 300 with a scream. Any
        // consciousness above 0 gives 0, with the joints' X rotation limited rather than free.
        Assert.Equal(spring, r.ragdoll.spring, 0);
        Assert.Equal(screams, r.ragdoll.voice.clip?.name == "Scream");
        Assert.Equal(consciousness > 0 ? ConfigurableJointMotion.Limited : ConfigurableJointMotion.Free, r.joints[0].angularXMotion);
    }
}
