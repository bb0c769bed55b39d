/*
 * Covers NonPlayerControl behaviour with an NpcRig NPC beside a rig player, each setup settled by
 * a second of frames. Angry makes the NPC hostile by landing a player punch, and Attacking sets
 * its target directly. The tests check wandering, chasing and the punch sequence, punches missing
 * or stopping, getting up from a ragdoll, death drops and limpness, and the RagdollGuide and
 * RagdollStability joint forces.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class NpcTests : World
{
    PlayerRig r;
    /// <summary>
    /// Builds the player first, then the NPC, then runs a second so both have started before the
    /// test acts.
    /// </summary>
    NonPlayerControl Npc(Vector3 at, bool stability = false)
    {
        r = Rig.Player();
        NonPlayerControl n = NpcRig.Npc(at, stability);
        Host.Run(1f);
        return n;
    }
    /// <summary>
    /// Places the NPC 0.8 in front of the player and punches until its health drops below 100,
    /// giving up after 120 frames. The player is then moved to z -away, so the chase starts from a
    /// known distance.
    /// </summary>
    NonPlayerControl Angry(float away)
    {
        NonPlayerControl n = Npc(new Vector3(0, 0, .8f));
        n.RandomPlaces = false;
        Rig.Press("Punch");
        for (int i = 0; i < 120 && n.health == 100; i++) Host.Frame();
        r.root.transform.position = new Vector3(0, 0, -away);
        return n;
    }
    /// <summary>
    /// Sets the target and calls AttackPlayer directly, skipping the provocation step.
    /// </summary>
    NonPlayerControl Attacking()
    {
        NonPlayerControl n = Npc(new Vector3(3, 0, 0));
        n.targetToFight = r.player;
        n.AttackPlayer();
        return n;
    }
    static Rigidbody Body(NonPlayerControl n) => n.hips.GetComponent<Rigidbody>();

    [Fact]
    public void AnIdleNpcWalksToARandomPlaceEveryFiveSeconds()
    {
        NonPlayerControl n = Npc(new Vector3(5, 0, 5));
        Host.Run(4.5f);
        Vector3 first = n.navAgent.destination;
        Assert.True(n.navAgent.hasPath);
        Assert.Equal(0f, first.y, 2);
        // The new destination lies on the ground, between 1 and 25 from the NPC's head, and is
        // replaced within another 5 s.
        Assert.InRange((first - n._anim.GetBoneTransform(HumanBodyBones.Head).position).magnitude, 1f, 25f);
        Assert.NotEqual(new Vector3(5, 0, 5), n.transform.position);
        Assert.True(n._anim.GetFloat("moveY") > .9f);
        Assert.InRange(n._anim.GetFloat("moveX"), -.1f, .1f);
        Host.Run(5f);
        Assert.NotEqual(first, n.navAgent.destination);
    }

    [Fact]
    public void AHitNpcChasesThePlayerAndPunchesInTurn()
    {
        NonPlayerControl n = Angry(5);
        Host.Run(1.5f);
        // When chasing, the NPC switches to speed 2.5 and the Running state, heading toward the
        // player along -z.
        Assert.Equal(2.5f, n.navAgent.speed);
        Assert.True(n._anim.GetCurrentAnimatorStateInfo(0).IsName("Running"));
        Assert.True(n.navAgent.velocity.z < -2);
        var punches = new List<string>();
        var damage = new List<float>();
        float health = r.player.Health;
        // After a hit, shook is cleared, so the next frame must show the camera animator's layer 2
        // weight above 0.9.
        bool shook = true;
        for (int i = 0; i < 1500 && damage.Count < 3; i++)
        {
            Host.Frame();
            Assert.True(shook || r.camAnim.GetLayerWeight(2) > .9f);
            shook = true;
            foreach (string p in new[] { "Combat", "PunchHeadRight", "PunchHead", "UpperCut" })
                if (n._anim.GetCurrentAnimatorStateInfo(0).IsName(p) && (punches.Count == 0 || punches[^1] != p)) punches.Add(p);
            if (r.player.Health < health)
            {
                damage.Add(health - r.player.Health); health = r.player.Health; shook = false;
                Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.clip == r.ragdoll.pain[0]);
            }
        }
        // The sequence alternates Combat with PunchHeadRight, PunchHead and UpperCut. The first
        // two punches deal 7 to 15 and the third 10 to 15.
        Assert.Equal(new[] { "Combat", "PunchHeadRight", "Combat", "PunchHead", "Combat", "UpperCut" }, punches);
        Assert.Equal(.95f, n.navAgent.stoppingDistance);
        Assert.Equal(3, damage.Count);
        Assert.InRange(damage[0], 7, 15);
        Assert.InRange(damage[1], 7, 15);
        Assert.InRange(damage[2], 10, 15);
        n.CancelInvoke("Attack1");
        // Even with the player in CrossPunch on layer 1, AttackPlayer schedules Attack1 again
        // within 0.3 s.
        r.anim.Play("CrossPunch", 1);
        n.AttackPlayer();
        Host.Run(.3f);
        Assert.True(n.IsInvoking("Attack1"));
    }

    [Fact]
    public void APunchMissesAPlayerWhoLeftReach()
    {
        NonPlayerControl n = Angry(0);
        for (int i = 0; i < 600 && !n._anim.GetCurrentAnimatorStateInfo(0).IsTag("Fight"); i++) Host.Frame();
        // The player steps 3 away once a Fight-tagged state starts, and health stays at 50, so
        // that punch misses.
        r.root.transform.position = new Vector3(0, 0, -3);
        Host.Run(.6f);
        Assert.Equal(50, r.player.Health);
    }

    [Fact]
    public void TheNpcStopsFightingOnceThePlayerIsDead()
    {
        NonPlayerControl n = Angry(0);
        // At health 1 the next hit kills the player, and one frame after death the NPC has dropped
        // its target and left combat.
        r.player.Health = 1;
        for (int i = 0; i < 900 && !r.player.died; i++) Host.Frame();
        Host.Frame();
        Assert.True(r.player.died);
        Assert.False(n.HitByPlayer || n.combatMode);
        Assert.Null(n.targetToFight);
    }

    [Theory]
    [InlineData(60, false, "GetUpBack")]
    [InlineData(-60, false, "GetUpBelly")]
    [InlineData(0, true, null)]
    public void ARagdolledNpcGetsUpAfterTwoSecondsWithItsHipsAtRest(float pitch, bool moving, string getUp)
    {
        NonPlayerControl n = Attacking();
        n.hips.localRotation = Quaternion.Euler(pitch, 0, 0);
        n.RagdollLose = true;
        if (moving) Body(n).velocity = new Vector3(0, 0, .5f);
        Host.Frame();
        Assert.True(n.ragdoll.ragdolled && n.loseControl);
        Assert.False(n.boxCollider.enabled || n._anim.enabled || n.IsInvoking("Attack2"));
        n.targetToFight = null;
        Host.Run(1.9f);
        Assert.True(n.ragdoll.ragdolled);
        Host.Run(.2f);
        Assert.Equal(moving, n.ragdoll.ragdolled);
        Assert.Equal(moving, !n.boxCollider.enabled);
        if (getUp != null) Assert.True(n._anim.GetCurrentAnimatorStateInfo(0).IsName(getUp) && n._anim.enabled);
    }

    [Fact]
    public void TemproveryRagdollBringsTheNpcBackAfterItsTime()
    {
        NonPlayerControl n = Attacking();
        // A 1.5 s temporary ragdoll is still on at 1.4 s and has ended by 1.5 s, restoring
        // control, collider and animator.
        n.TemproveryRagdoll(1.5f);
        Host.Frame();
        Assert.True(n.ragdoll.ragdolled && n.loseControl);
        Assert.False(n.boxCollider.enabled || n._anim.enabled || n.IsInvoking("Attack2"));
        Host.Run(1.4f);
        Assert.True(n.ragdoll.ragdolled);
        Host.Run(.1f);
        Assert.False(n.ragdoll.ragdolled || n.loseControl);
        Assert.True(n.boxCollider.enabled && n._anim.enabled);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ADeadNpcDropsMoneyOnceAndAEuphoriaOneGoesLimp(bool euphoria)
    {
        NonPlayerControl n = Npc(new Vector3(2, 0, 2));
        n.useEuphoria = euphoria;
        n.health = 0;
        Host.Run(1f);
        Assert.True(n.died);
        Assert.False(n.navAgent.enabled || n.boxCollider.enabled);
        // FindObjectsOfType returns only active objects, so the inactive money template is not
        // counted and the single match is the drop.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Pickups>());
        Assert.Equal(euphoria, !n._anim.enabled);
        // With euphoria the animator is off and every hips body is dynamic. Without it the
        // animator stays on and the bodies stay kinematic.
        Assert.All(n.hips.GetComponentsInChildren<Rigidbody>(), b => Assert.Equal(euphoria, !b.isKinematic));
    }

    [Fact]
    public void RagdollGuideDrivesTheJointsTowardTheTargetRig()
    {
        NonPlayerControl n = Npc(new Vector3(2, 0, 2));
        var guide = n._animEuphoria.GetComponent<RagdollGuide>();
        Assert.False(guide.enabled);
        // The euphoria chest is turned 30 degrees before Death, and the guide must copy that into
        // the chest joint's target rotation.
        n._animEuphoria.transform.Find("euphoria:Hips/euphoria:Chest").localRotation = Quaternion.Euler(30, 0, 0);
        n.Death();
        Host.Frame();
        Assert.True(guide.enabled);
        var chest = n.hips.Find("mixamorig:Chest").GetComponent<ConfigurableJoint>();
        Assert.True(Quaternion.Angle(Quaternion.Euler(30, 0, 0), chest.targetRotation) < .1f);
        // Both angular drives get the guide's spring multiplied by the frame's deltaTime.
        Assert.Equal(guide.spring * Time.deltaTime, chest.angularXDrive.positionSpring, 3);
        Assert.Equal(guide.spring * Time.deltaTime, chest.angularYZDrive.positionSpring, 3);
        Assert.Equal(ConfigurableJointMotion.Free, chest.angularYMotion);
    }

    [Fact]
    public void RagdollStabilityPullsEachPartTowardItsTarget()
    {
        NonPlayerControl n = Npc(new Vector3(2, 0, 2), true);
        n.RandomPlaces = false;
        Transform chest = n.hips.Find("mixamorig:Chest");
        // With stability the chest body is already dynamic, unlike the kinematic body Bone gave
        // it.
        Assert.False(chest.GetComponent<Rigidbody>().isKinematic);
        n._animEuphoria.transform.Find("euphoria:Hips/euphoria:Chest").localPosition += new Vector3(.1f, 0, 0);
        float x = chest.position.x;
        // A 0.1 offset over a 0.02 s frame gives a chest velocity of 2, which moves it 2 × 0.02 =
        // 0.04.
        Host.Frame(.02f);
        Assert.Equal(2f, chest.GetComponent<Rigidbody>().velocity.x, 2);
        Assert.Equal(x + .04f, chest.position.x, 3);
    }

    [Theory]
    [InlineData(false, 0, 958.3f)]
    [InlineData(false, 3, 1116.7f)]
    [InlineData(true, 0, 9604.2f)]
    public void TheEuphoriaSpringFollowsTheGuideStateAndHipsSpeed(bool stumble, float speed, float spring)
    {
        NonPlayerControl n = Npc(new Vector3(2, 0, 2));
        var guide = n._animEuphoria.GetComponent<RagdollGuide>();
        guide.spring = 1000;
        Body(n).velocity = new Vector3(speed, 0, 0);
        if (stumble) n._animEuphoria.Play("Stumble", 1);
        Host.Frame();
        Assert.Equal(spring, guide.spring, 0);
    }
}
