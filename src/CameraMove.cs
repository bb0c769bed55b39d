using UnityEngine;


public class CameraMove : MonoBehaviour {
	
	// Update is called once per frame
	void Update () {
        // Spins 30 degrees per second about up, while pitch swings up to 80 degrees either way
        // with a period of about 17 s (2π/0.37).
        transform.localRotation = Quaternion.AngleAxis(Time.time * 30, Vector3.up) * Quaternion.AngleAxis(Mathf.Sin(Time.time * 0.37f) * 80, Vector3.right);
    }
}
