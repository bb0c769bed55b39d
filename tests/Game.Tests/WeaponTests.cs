/*
 * Tests weapons on a player rig. Covered here are weapon slot cycling and its icons, the rules for
 * aiming, the RPG's reload, rocket flight and blast, blast damage and pushes, and the whizz sound
 * of passing bullets. All finds every live instance of a type, so Single and Empty count rockets
 * and blasts. Car builds a vehicle with CarComponents and CarImpact disabled and a hidden wreck
 * mesh, to check what a blast sets off.
 */
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
using Xunit;

public class WeaponTests : World
{
    static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();
    /// <summary>
    /// Returns -1 when no icon is active.
    /// </summary>
    static int Icon(PlayerRig r) => System.Array.FindIndex(r.icons, i => i.activeSelf);

    [Fact]
    public void WeaponButtonTakesTheRpgWhoseRocketFliesToTheAimAndBlasts()
    {
        PlayerRig r = Rig.Ready();
        Rig.Box("Target", new Vector3(0, 1.5f, 30), new Vector3(10, 10, 1));
        Rig.Press("Weapon");
        Host.Run(0.4f);
        // The slot changes within 0.4 s while the icon still shows slot 0. It shows 7 only after
        // another 0.2 s.
        Assert.Equal(7, r.player.CurrentWeapon);
        Assert.Equal(0, Icon(r));
        Host.Run(0.2f);
        Assert.Equal(7, Icon(r));
        Assert.True(r.rpg.gameObject.activeSelf);
        Host.Run(2f);
        // The rocket shows as loaded about 2.6 s after the switch.
        Assert.True(r.rpg.rpg.RocketInRPG.activeSelf);

        Rig.Press("Shoot");
        // No rocket exists 0.05 s after Shoot, and exactly one exists by 0.15 s.
        Host.Run(0.05f);
        Assert.Empty(All<RPGBullet>());
        Host.Run(0.1f);
        RPGBullet rocket = Assert.Single(All<RPGBullet>());
        Assert.True(rocket.transform.forward.z > 0.99f);
        Assert.True((rocket.transform.position - r.rpg.rpg.RPGPos.position).magnitude < 1f);
        Host.Run(3f);
        Assert.False(rocket);
        ExplotionPhysics blast = Assert.Single(All<ExplotionPhysics>());
        // The target's near face is at z 29.5, so the blast should sit just in front of it.
        Assert.InRange(blast.transform.position.z, 28f, 29.5f);
        Assert.NotNull(blast.GetComponentInChildren<Projector>());
        Host.Run(3f);
        // The blast object removes itself within three more seconds.
        Assert.False(blast);
    }

    /// <summary>
    /// The default filled slots are 0 and 7. Adding slot 3 makes the first press stop there and the
    /// second at 7. Without it, two presses wrap back to 0.
    /// </summary>
    [Theory]
    [InlineData(-1, 1, 7)]
    [InlineData(3, 1, 3)]
    [InlineData(3, 2, 7)]
    [InlineData(-1, 2, 0)]
    public void WeaponButtonSkipsEmptySlotsAndWrapsToZero(int extra, int presses, int slot)
    {
        PlayerRig r = Rig.Player();
        if (extra > 0) (r.player.weapons[extra] = Rig.Add<Weapon>("Pistol", r.holder)).rpg = new Weapon.RPG();
        Host.Run(0.5f);
        for (int i = 0; i < presses; i++) { Rig.Press("Weapon"); Host.Run(0.6f); }
        Assert.Equal(slot, r.player.CurrentWeapon);
        Assert.Equal(slot, Icon(r));
        Assert.True(r.player.weapons[slot].gameObject.activeSelf);
    }

    /// <summary>
    /// Aiming needs two seconds or more since a switch, a slot other than 0, and the player on the
    /// ground.
    /// </summary>
    [Theory]
    [InlineData(1, 2.5f, false, true)]
    [InlineData(1, 1f, false, false)]
    [InlineData(0, 2.5f, false, false)]
    [InlineData(1, 2.5f, true, false)]
    public void AimTogglesTwoSecondsAfterASwitchOnTheGroundOutsideSlotZero(int presses, float wait, bool airborne, bool aims)
    {
        PlayerRig r = Rig.Ready();
        for (int i = 0; i < presses; i++) Rig.Press("Weapon");
        Host.Run(wait);
        if (airborne) { r.root.transform.position += Vector3.up * 2; Host.Frame(); }
        Rig.Press("Aim");
        Assert.Equal(aims, r.player.isAiming);
    }

    [Fact]
    public void ShootBeforeTheReloadTimeFiresNothing()
    {
        PlayerRig r = Rig.Ready();
        Rig.Press("Weapon");
        Host.Run(1f);
        // One second after switching, the rocket is not loaded yet.
        Assert.False(r.rpg.rpg.RocketInRPG.activeSelf);
        Rig.Press("Shoot");
        Host.Run(0.5f);
        Assert.Empty(All<RPGBullet>());
    }

    [Fact]
    public void RocketWithNothingAheadBlastsAfterFourSeconds()
    {
        PlayerRig r = Rig.Ready();
        // Spawned facing +z with nothing ahead, the rocket should blast after about four seconds,
        // roughly 40 units on.
        RPGBullet rocket = Object.Instantiate(r.rocket, new Vector3(0, 50, 0), Quaternion.identity).GetComponent<RPGBullet>();
        Host.Run(3.9f);
        Assert.Empty(All<ExplotionPhysics>());
        Host.Run(0.2f);
        Assert.False(rocket);
        Assert.InRange(Assert.Single(All<ExplotionPhysics>()).transform.position.z, 39f, 42f);
    }

    /// <summary>
    /// Health starts at 50. At 2 units it drops to 0 and the player dies. At 5 and 7.9 it drops to
    /// 35, and at 9 it is untouched. Below 50 the player loses control, and within 6.7 units a bone
    /// is thrown upward.
    /// </summary>
    [Theory]
    [InlineData(2f, 0f)]
    [InlineData(5f, 35f)]
    [InlineData(7.9f, 35f)]
    [InlineData(9f, 50f)]
    public void BlastHurtsThePlayerByDistance(float distance, float health)
    {
        PlayerRig r = Rig.Ready();
        Object.Instantiate(r.explosion, new Vector3(0, 0, distance), Quaternion.identity);
        Host.Run(0.5f);
        Assert.Equal(health, r.player.Health, 2);
        Assert.Equal(health < 50, r.player.loseControl);
        Assert.Equal(health == 0, r.player.died);
        Assert.Equal(distance < 6.7f, r.bones[1].velocity.y > 10);
    }

    static CarImpact Car(PlayerRig r, float z)
    {
        BoxCollider body = Rig.Box("Car", new Vector3(3, 1, z), new Vector3(2, 1.5f, 4), "Vehicle");
        GameObject g = body.gameObject;
        g.AddComponent<Rigidbody>(); g.AddComponent<CarController>(); g.AddComponent<CarAudio>();
        g.AddComponent<CarComponents>().enabled = false;
        var car = g.AddComponent<CarImpact>();
        (car.enabled, car.player, car.TyreFire, car.NormalMesh) = (false, r.root, Rig.Obj("Fire", g.transform), Rig.Obj("Mesh", g.transform));
        car.ExplodeMesh = Rig.Obj("Wreck", g.transform, default, false);
        return car;
    }

    [Fact]
    public void BlastRagdollsNpcsPushesPartsAndSetsOffNearCarsOnly()
    {
        PlayerRig r = Rig.Ready();
        var npc = Rig.Box("Npc", new Vector3(0, 1, 28), Vector3.one, "NPC").gameObject.AddComponent<NonPlayerControl>();
        npc.enabled = false;
        Rigidbody part = Rig.Box("NpcArm", new Vector3(0, 1, 32), Vector3.one * 0.3f, "NpcParts").gameObject.AddComponent<Rigidbody>();
        // The cars are about 3.2 and 6.7 units from the blast, and only the near one explodes.
        CarImpact near = Car(r, 30), far = Car(r, 36);
        Object.Instantiate(r.explosion, new Vector3(0, 1, 30), Quaternion.identity);
        Host.Run(0.5f);
        Assert.True(npc.RagdollLose);
        Assert.True(part.velocity.z > 0 && part.velocity.y > 0);
        Assert.True(near.Explode && near.ExplodeMesh.activeSelf);
        Assert.False(far.Explode);
        // The player, about 30 units away, keeps the full 50 health.
        Assert.Equal(50f, r.player.Health);
    }

    [Theory]
    [InlineData(3f, true)]
    [InlineData(30f, false)]
    public void WhizzPlaysOnceNearThePlayer(float distance, bool plays)
    {
        PlayerRig r = Rig.Ready();
        var wizz = Object.Instantiate(r.wizz, new Vector3(distance, 1, 0), Quaternion.LookRotation(Vector3.up)).GetComponent<BulletWizzTransform>();
        Host.Frame();
        Assert.Equal(plays, wizz.audioSound.isPlaying);
        wizz.transform.position = new Vector3(distance, 1, 0);
        Host.Run(1.5f);
        wizz.transform.position = new Vector3(distance, 1, 0);
        Host.Run(0.1f);
        Assert.False(wizz.audioSound.isPlaying);
    }
}
