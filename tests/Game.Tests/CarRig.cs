using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

public static class CarRig
{
    /// <summary>
    /// SetParent with worldPositionStays false keeps the child in the parent's space, so local is
    /// an offset from the car root. Passing active false makes a part start hidden, as the lights,
    /// damaged bonnet, crash effects and explosion mesh do.
    /// </summary>
    static GameObject Part(string name, Transform parent, Vector3 local, bool active = true)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent, false);
        g.transform.localPosition = local;
        g.SetActive(active);
        return g;
    }

    public static CarComponents Car(Vector3 position)
    {
        var root = new GameObject("Car") { tag = "Vehicle", layer = LayerMask.NameToLayer("Vehicle") };
        Transform t = root.transform;
        t.position = position;
        root.AddComponent<Rigidbody>().mass = 1000;
        var body = root.AddComponent<BoxCollider>();
        body.center = new Vector3(0, 0.9f, 0);
        body.size = new Vector3(1.8f, 1.2f, 4);
        // The controller and car audio start switched off; the car tests expect both to be enabled
        // only once the player has been seated long enough to drive.
        root.AddComponent<CarController>().enabled = false;
        root.AddComponent<CarAudio>().enabled = false;
        root.AddComponent<AudioSource>();
        var car = root.AddComponent<CarComponents>();
        car.car = root.GetComponent<CarController>();
        car.door = Part("Door", t, new Vector3(-0.9f, 0.8f, 0.4f)).AddComponent<CarJointControl>();
        car.door.Car = t;
        // The upper end, 70, is the angle the door test expects on the door's local z axis once
        // the door is fully open.
        car.door.MinMaxValue = new Vector2(0, 70);
        car.door.OpenDoorSound = new AudioClip("open", 0.5f);
        car.door.CloseDoorSound = new AudioClip("close", 0.5f);
        car.CarNear = Part("CarNear", t, new Vector3(-1.4f, 0, 0.3f)).transform;
        car.CarExitPos = Part("CarExitPos", t, new Vector3(-1.6f, 0, 0.6f)).transform;
        car.DivePos = Part("DivePos", t, new Vector3(-1.2f, 0.4f, 0.2f)).transform;
        car.SitPos = Part("SitPos", t, new Vector3(-0.4f, 0.4f, 0.2f)).transform;
        car.LeftHand = Part("LeftHand", t, new Vector3(-0.6f, 1.1f, 0.7f)).transform;
        car.Lights = Part("Lights", t, new Vector3(0, 0.7f, 2), false);
        car.Horn = Part("Horn", t, new Vector3(0, 0.7f, 1.8f)).AddComponent<AudioSource>();
        car.Horn.clip = new AudioClip("horn", 1);
        car.CarStartSound = new AudioClip("start", 1);
        car.CarStopSound = new AudioClip("stop", 1);
        car.wheels = new WheelCollider[4];
        // Even i goes on the left (x -0.8) and odd i on the right; i below 2 goes at the front (z
        // 1.3). For example i = 3 lands at (0.8, 0.35, -1.3), the rear right, and wheels[0] is the
        // front-left wheel that the steering test reads.
        for (int i = 0; i < 4; i++)
            (car.wheels[i] = Part("Wheel" + i, t, new Vector3(i % 2 == 0 ? -0.8f : 0.8f, 0.35f, i < 2 ? 1.3f : -1.3f)).AddComponent<WheelCollider>()).radius = 0.35f;
        GameObject brake = Part("BrakeLight", t, new Vector3(0, 0.8f, -2));
        brake.AddComponent<MeshRenderer>();
        car.brakeLights = brake.AddComponent<BrakeLight>();

        var impact = root.AddComponent<CarImpact>();
        impact.car = car;
        impact.Bonet = Part("Bonet", t, new Vector3(0, 1, 1.5f));
        Transform hinge = Part("BonetHinge", t, new Vector3(0, 1, 1.2f)).transform;
        // DamagedBonet is parented to the hinge, so its place in car space is (0, 1, 1.2) + (0, 0,
        // 0.3) = (0, 1, 1.5), the same spot as Bonet.
        impact.DamagedBonet = Part("DamagedBonet", hinge, new Vector3(0, 0, 0.3f), false);
        impact.DamagedBonet.AddComponent<BoxCollider>().enabled = false;
        impact.FrontGlass = Part("FrontGlass", t, new Vector3(0, 1.3f, 0.8f));
        impact.SmokeParticles = Part("Smoke", t, new Vector3(0, 1, 1.6f));
        impact.GlassBreakeParticles = Part("GlassBreak", t, new Vector3(0, 1.3f, 0.8f), false);
        impact.TyreFire = Part("TyreFire", t, Vector3.zero, false);
        impact.NormalMesh = Part("NormalMesh", t, Vector3.zero);
        impact.NormalMesh.AddComponent<MeshRenderer>();
        impact.ExplodeMesh = Part("ExplodeMesh", t, Vector3.zero, false);
        impact.ExplodeMesh.AddComponent<MeshRenderer>();
        impact.Audio3D = Part("CrashSound", t, Vector3.zero, false);
        impact.Audio3D.AddComponent<AudioSource>();
        impact.Crash = new[] { new AudioClip("crash", 1) };
        impact.BigCrash = new[] { new AudioClip("bigcrash", 1.5f) };
        impact.ExplodeRadius = 10;
        impact.ExplotionForce = 300;
        // A layer mask needs one bit per layer, so the layer index from NameToLayer is shifted
        // into a single bit.
        impact.NPCLayer = 1 << LayerMask.NameToLayer("NPC");
        return car;
    }
}
