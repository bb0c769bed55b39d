/*
 * Tests melee combat between the player rig and NPCs made by NpcRig. Fight spawns the player and
 * one NPC straight ahead at distance z, can narrow the player's attacks to a single one, and waits
 * a second so targeting settles. The tests press Punch and then check NPC health ranges, reaction
 * states, ragdoll and money drop, the reach and cooldown limits, target choice and the shove when
 * walking into an NPC. Until waits frame by frame for a hit, because the moment damage lands
 * depends on the animation. Is accepts a state that is either current or next, so a transition
 * already under way counts.
 */
using System;
using UnityEngine;
using Xunit;

public class CombatTests : World
{
    PlayerRig r;
    NonPlayerControl Fight(float z, params string[] attacks)
    {
        r = Rig.Player();
        // Narrowing the attacks to one name makes the damage range and reaction in each theory
        // case come from a single known attack.
        if (attacks.Length > 0) r.player.CombatAnims = attacks;
        NonPlayerControl n = NpcRig.Npc(new Vector3(0, 0, z));
        // Turning off wandering keeps the NPC at distance z for the whole test.
        n.RandomPlaces = false;
        Host.Run(1f);
        return n;
    }
    static void Until(Func<bool> done, float seconds = 2f)
    {
        // With the default 2 s this runs at most about 120 frames at 60 per second; it stops early
        // as soon as done returns true.
        for (float t = 0; t < seconds && !done(); t += 1f / 60f) Host.Frame();
    }
    static bool Is(Animator a, string state, int layer = 0) =>
        a.GetCurrentAnimatorStateInfo(layer).IsName(state) || a.GetNextAnimatorStateInfo(layer).IsName(state);

    [Fact]
    public void APunchNearAnNpcHurtsItAndItTurnsToFightBack()
    {
        NonPlayerControl n = Fight(.8f);
        Assert.Same(n, r.player.targetToFight);
        Rig.Press("Punch");
        Assert.True(r.player.isAngry);
        Assert.Contains(Rig.CombatAnims, a => Is(r.anim, a, 1));
        Until(() => n.health < 100);
        // The 8 to 29 point loss spans every attack's range from the theory below (8–19 and
        // 15–29), because the attack is not fixed here.
        Assert.InRange(n.health, 100 - 29, 100 - 8);
        Assert.True(n.HitByPlayer && n.combatMode);
        Assert.Same(r.player, n.targetToFight);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.name == "One shot audio" && s.clip.name.StartsWith("Hit"));
        Assert.True(n.vocal.isPlaying);
        Assert.Contains(n.vocal.clip, n.punchPainSound);
        Host.Run(.3f);
        Assert.True(r.camAnim.GetLayerWeight(2) > .3f);
        Assert.True(n._anim.GetCurrentAnimatorStateInfo(0).IsTag("Hit"));
        // The NPC stands at z 0.8 and the player at the origin, so a forward z below -0.5 means it
        // has turned mostly toward the player.
        Assert.True(n.transform.forward.z < -.5f);
    }

    [Theory]
    [InlineData("CrossPunch", 8, 19, "HeadHitRight")]
    [InlineData("PunchHead", 8, 19, "HeadHitLeft")]
    [InlineData("KickingLow", 15, 29, "KickingHit")]
    public void EachAttackDealsItsDamageAndReaction(string attack, int min, int max, string reaction)
    {
        NonPlayerControl n = Fight(.8f, attack);
        Rig.Press("Punch");
        Until(() => n.health < 100);
        Assert.InRange(100 - n.health, min, max);
        Host.Frame();
        Assert.True(Is(n._anim, reaction));
    }

    [Theory]
    [InlineData("PunchHead", "KnockedOut")]
    [InlineData("CrossPunch", "DeathLeft")]
    [InlineData("Kicking", "KickedGroin")]
    public void AKnockOutRagdollsTheNpcDropsMoneyAndReleasesItsLimbsLater(string attack, string knockOut)
    {
        NonPlayerControl n = Fight(.8f, attack);
        // With one health point left, any hit takes the NPC below zero and into the knock-out
        // path.
        n.health = 1;
        Rig.Press("Punch");
        Until(() => n.health < 1);
        Host.Run(.1f);
        Assert.True(n.health < 0 && n.died && n.RagdollLose && n.ragdoll.ragdolled);
        Assert.False(n._anim.enabled || n.boxCollider.enabled);
        Assert.True(Is(n._anim, knockOut) && Is(n._animEuphoria, knockOut));
        Assert.Equal("Untagged", n.tag);
        Assert.Null(r.player.targetToFight);
        Pickups money = Assert.Single(UnityEngine.Object.FindObjectsOfType<Pickups>());
        Vector3 back = money.transform.position - n.transform.position;
        Assert.Equal(.5f, back.magnitude, 2);
        // The money is 0.5 units from the NPC, and a dot product below -0.49 against its forward
        // puts almost all of that offset directly behind it.
        Assert.True(Vector3.Dot(back, n.transform.forward) < -.49f);
        Host.Run(2.5f);
        Assert.Equal(0, n.health);
        Assert.All(n.hips.GetComponentsInChildren<Rigidbody>(), b => Assert.False(b.isKinematic));
        Host.Run(100f, .5f);
        // A destroyed Unity object compares equal to null, so this checks that the NPC is gone
        // while the money pickup remains.
        Assert.True(n == null);
        Assert.True(money != null);
    }

    [Fact]
    public void ATargetFartherThanOneUnitTakesNothing()
    {
        // At 1.2 units the NPC is still chosen as the target but is expected to be out of punching
        // reach, so no damage or combat mode follows.
        NonPlayerControl n = Fight(1.2f);
        Assert.Same(n, r.player.targetToFight);
        Rig.Press("Punch");
        Host.Run(1f);
        Assert.Equal(100, n.health);
        Assert.False(n.HitByPlayer || n.combatMode);
    }

    [Fact]
    public void PunchesLessThanNineTenthsOfASecondApartAreIgnored()
    {
        Fight(3f);
        Rig.Press("Punch");
        Host.Run(.5f);
        // The second press comes 0.5 s after the first and is expected to start no layer-1
        // transition; the third, 1.0 s after the first, does. So the gap between punches must lie
        // somewhere between the two.
        Rig.Press("Punch");
        Assert.False(r.anim.IsInTransition(1));
        Host.Run(.5f);
        Rig.Press("Punch");
        Assert.True(r.anim.IsInTransition(1));
    }

    [Fact]
    public void TheNearestNpcOnTheCombatMaskWithinReachBecomesTheTarget()
    {
        r = Rig.Player();
        NonPlayerControl far = NpcRig.Npc(new Vector3(3, 0, 0));
        NonPlayerControl near = NpcRig.Npc(new Vector3(0, 0, -2));
        NpcRig.Npc(new Vector3(0, 0, 1)).gameObject.layer = Rig.Layer("Default");
        // Distances from the origin: far 3, near 2, the Default-layer NPC 1 (off the combat mask),
        // and this one about 4.61 (the square root of 1 + 20.25). Near wins first; once near is
        // moved to 4.5, far at 3 becomes the closest one within reach.
        NpcRig.Npc(new Vector3(-1, 0, 4.5f));
        Host.Frame();
        Assert.Same(near, r.player.targetToFight);
        near.transform.position = new Vector3(0, 0, -4.5f);
        Host.Frame();
        Assert.Same(far, r.player.targetToFight);
    }

    [Theory]
    [InlineData(false, true)]
    [InlineData(true, false)]
    public void WalkingIntoAnUnhitNpcShovesIt(bool hit, bool shove)
    {
        NonPlayerControl n = Fight(.8f);
        // Marking the NPC as already hit and fighting the player is the case where no shove is
        // expected.
        if (hit) { n.HitByPlayer = true; n.targetToFight = r.player; }
        Host.Run(2f);
        // Holding the joystick forward walks the player into the NPC 0.8 units ahead.
        r.joystick.Hold(new Vector2(0, 1));
        Host.Run(.5f);
        Assert.Equal(shove, Is(r.anim, "Thalli", 2));
        Assert.Equal(shove, n.vocal.isPlaying && Array.IndexOf(n.angrySpeech, n.vocal.clip) >= 0);
        Host.Run(.2f);
        Assert.Equal(shove, Is(n._anim, "ThalliHit"));
    }
}
