/*
 * On trigger entry, computes a sideways push for the entering object, sends it through SetBumpDir
 * and reports the bump.
 */
using UnityEngine;

public class BumperEntity : MonoBehaviour 
{
	void OnTriggerEnter(Collider other) 
	{
		Vector3 dir = Vector3.Cross(other.transform.forward, other.transform.up);
		Vector3 toVehicle = (other.transform.position - transform.position).normalized;

		float dot = Vector3.Dot(dir,toVehicle);
		
		float push = 0;
		// The push is strongest for head-on approaches. A dot of 0.5 gives -65, a dot of 0 gives
		// +130, and a dot of ±1 gives 0.
		if(dot > 0)
		{
			push = -130 * (1 - Mathf.Abs(dot));
		}
		else
		{
			push = 130 * (1 - Mathf.Abs(dot));
		}
		
		other.SendMessage("SetBumpDir",push, SendMessageOptions.DontRequireReceiver);

		GameEventManager.Bump(this);
	}
}
