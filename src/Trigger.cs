using UnityEngine;

/*
 
	How to use:

	If you put in the object that you see in the picture and cllide with whatever u want to use , it gives you a bool, this bool determines how much you make this object colide different things.

    */
	public class Trigger : MonoBehaviour{
	
		/// <summary>
		/// Trigger type reacts only to trigger enter/exit. Collision type reacts only to physical
		/// collisions.
		/// </summary>
		public enum TriggerType  {Trigger,Collision};
		public TriggerType triggerType;
		/// <summary>
		/// Cleared on the first exit of any collider with the tag, even if another one with that
		/// tag is still inside.
		/// </summary>
		public bool Triggered = false;
		public string tags = "Player";

	void OnTriggerEnter(Collider col)
	{
		if (col.CompareTag(tags))
		{
			//Check If Triggerd Type is Triggered
			if(triggerType == TriggerType.Trigger)
			{
				Triggered = true;
			}
		}
	}

	void OnTriggerExit(Collider col)
	{
		if (col.CompareTag(tags))
		{
			//Check If Triggerd Type is Triggered
			if(triggerType == TriggerType.Trigger)
			{
				Triggered = false;
			}
		}
	}


	void OnCollisionEnter(Collision col)
	{
		if (col.collider.CompareTag(tags))
		{
			if(triggerType == TriggerType.Collision)
			{
				Triggered = true;
			}
		}
	}

    void OnCollisionExit(Collision col)
    {
        if (col.collider.CompareTag(tags))
        {
            if (triggerType == TriggerType.Collision)
            {
                Triggered = false;
            }
        }
    }
}
