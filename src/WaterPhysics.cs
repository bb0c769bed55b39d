/*
 * Applies an upward, mass-independent acceleration to rigidbodies tagged PlayerParts while they
 * stay inside this trigger.
 */
using UnityEngine;

public class WaterPhysics : MonoBehaviour {

    public float Pressure;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    void OnTriggerStay(Collider col)
    {
        if(col.CompareTag("Player"))
        {
            if(GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>().controlable == false)
            {
                if (col.CompareTag("PlayerParts"))
                {
                    if(col.GetComponent<Rigidbody>())
                    {
                        col.GetComponent<Rigidbody>().AddForce(Vector3.up * Pressure * Time.deltaTime, ForceMode.Acceleration);
                    }
                }
            }
        }

        if (col.CompareTag("PlayerParts"))
        {
            if (col.GetComponent<Rigidbody>())
            {
                // In physics callbacks Time.deltaTime equals the fixed step, so Pressure 500 with
                // a 0.02 s step applies an acceleration of 10 units/s² each step.
                col.GetComponent<Rigidbody>().AddForce(Vector3.up * Pressure * Time.deltaTime, ForceMode.Acceleration);
            }
        }
    }
}
