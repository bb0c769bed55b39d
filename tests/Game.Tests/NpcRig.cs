/*
 * Builds a complete NonPlayerControl on a fresh object. The object gets an animator with combat,
 * hit, death and get-up states, a NavMeshAgent, a box collider and a RagdollHelper. It also gets a
 * hips and chest bone chain, a Euphoria animator with matching jointed bones and a RagdollGuide,
 * and audio sources, clips and an inactive money pickup. Each part is then assigned to the
 * NonPlayerControl so it can be read back through the returned object.
 */
using UnityEngine;
using UnityEngine.AI;

// One street NPC as the game scene joins it: animated root with its ragdoll bones, euphoria guide rig, voices, money to drop.
public static class NpcRig
{
    static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);

    /// <summary>
    /// stability adds a RagdollStability linking the euphoria hips to the animated hips; otherwise
    /// none is added.
    /// </summary>
    public static NonPlayerControl Npc(Vector3 position, bool stability = false)
    {
        var go = Rig.Obj("NPC", null, position);
        go.tag = "NPC"; go.layer = Rig.Layer("NPC"); Transform t = go.transform;
        var a = go.AddComponent<Animator>();
        // Layer 0 takes the walk, fight, hit, death and get-up states, and layer 1 a Null state
        // with HitAddictive beside it.
        Rig.States(a, 0, "Walk", 0, null, "Locomotion", "Running", "Combat");
        Rig.States(a, 0, "Fight", 1, "Combat", "PunchHeadRight", "PunchHead", "UpperCut");
        Rig.States(a, 0, "Hit", .8f, "Locomotion", "HeadHitLeft", "HeadHitRight", "KickingHit", "ThalliHit");
        Rig.States(a, 0, "Death", 2, null, "KnockedOut", "DeathLeft", "KickedGroin");
        Rig.States(a, 0, "", 2, "Locomotion", "GetUpBack", "GetUpBelly");
        Rig.States(a, 1, "", 0, null, "Null"); Rig.States(a, 1, "", .5f, "Null", "HitAddictive");
        // 1.2 is the idle walking speed; NpcTests expects 2.5 once the NPC chases the player.
        var nav = go.AddComponent<NavMeshAgent>(); nav.speed = 1.2f; nav.stoppingDistance = .5f;
        var box = go.AddComponent<BoxCollider>(); box.center = V(0, .9f, 0); box.size = V(.5f, 1.8f, .5f);
        var helper = go.AddComponent<RagdollHelper>();
        var n = go.AddComponent<NonPlayerControl>();

        // Hips and chest get kinematic bodies through Bone, with the chest jointed to the hips;
        // the head is a plain object.
        var hips = Bone("mixamorig:Hips", t, V(0, 1, 0), null);
        var chest = Bone("mixamorig:Chest", hips, V(0, .3f, 0), hips);
        Rig.Obj("mixamorig:Head", chest, V(0, .35f, 0));

        var eg = Rig.Obj("Euphoria", t);
        var e = eg.AddComponent<Animator>();
        // The Euphoria animator mirrors the death states and adds Stumble on layer 1, which
        // NpcTests plays to raise the guide spring.
        Rig.States(e, 0, "", 0, null, "Idle"); Rig.States(e, 0, "", 2, null, "KnockedOut", "DeathLeft", "KickedGroin");
        Rig.States(e, 1, "", 0, null, "Null"); Rig.States(e, 1, "", 1, "Null", "Stumble");
        // The euphoria hips and chest sit at the same offsets as the animated ones, so their poses
        // line up.
        var eh = Rig.Obj("euphoria:Hips", eg.transform, V(0, 1, 0)); eh.AddComponent<ConfigurableJoint>();
        Rig.Obj("euphoria:Chest", eh.transform, V(0, .3f, 0)).AddComponent<ConfigurableJoint>();
        var guide = eg.AddComponent<RagdollGuide>(); guide.PlayerHips = hips; guide.RagdollHips = eh.transform;
        if (stability)
        {
            var s = eg.AddComponent<RagdollStability>(); s.hips1 = eh.transform; s.hips2 = hips;
        }

        var vocal = Rig.Add<AudioSource>("Vocal", chest);
        var step = Rig.Add<AudioSource>("Footstep", t);
        // The money starts inactive with a trigger collider, so only a dropped copy is active in
        // the scene.
        var money = Rig.Obj("Money", null, default, false);
        money.AddComponent<BoxCollider>().isTrigger = true;
        var p = money.AddComponent<Pickups>(); p.ActivateMoneyPickup = true; p.RandomMoneyValue = new Vector2(10, 50);
        p.MoneyPickupClip = Rig.Clip("Coins", .5f); p.GlowPlane = Rig.Obj("Glow", money.transform).transform;

        n._anim = a; n.navAgent = nav; n.ragdoll = helper; n.boxCollider = box; n.hips = hips; n.chest = chest;
        n._animEuphoria = e; n.vocal = vocal; n.footstep = step; n.Money = money; n.combatMask = Rig.Mask("Player");
        n.footstepClip = new[] { Rig.Clip("Step", .3f) };
        n.vocalPain = new[] { Rig.Clip("Ouch", .6f) };
        n.vocalNegative = new[] { Rig.Clip("Hey", .8f) };
        n.angrySpeech = new[] { Rig.Clip("Angry1", 1.2f), Rig.Clip("Angry2", 1.5f) };
        n.punchPainSound = new[] { Rig.Clip("Pain1", .5f), Rig.Clip("Pain2", .7f) };
        return n;
    }

    /// <summary>
    /// Adds a kinematic body and a joint to the new bone. The joint connects to the parent bone's
    /// body, or to none when up is null, as for the hips.
    /// </summary>
    static Transform Bone(string name, Transform parent, Vector3 pos, Transform up)
    {
        var g = Rig.Obj(name, parent, pos);
        var b = g.AddComponent<Rigidbody>(); b.isKinematic = true;
        g.AddComponent<ConfigurableJoint>().connectedBody = up ? up.GetComponent<Rigidbody>() : null;
        return g.transform;
    }
}
