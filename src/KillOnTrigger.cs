/*
 * When a Player-tagged collider enters this trigger it sets loseControl, and an NPC-tagged one
 * sets RagdollLose; any other collider is ignored.
 */
using UnityEngine;

public class KillOnTrigger : MonoBehaviour
{
	void Start()
    {
		
	}
	
	void Update()
    {
		
	}

    private void OnTriggerEnter(Collider col)
    {
        if (col.CompareTag("Player"))
        {
            col.GetComponent<PlayerController>().loseControl = true;
        }

        if (col.CompareTag("NPC"))
        {
            col.GetComponent<NonPlayerControl>().RagdollLose = true;
        }
    }
}
