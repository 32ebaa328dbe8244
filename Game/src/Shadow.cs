/*
 * Each frame casts a ray down from 5 units above the target and moves this object to the hit
 * point. If nothing on layerMask is hit within 1000 units, it stays where it is.
 */
using UnityEngine;

public class Shadow : MonoBehaviour {

	public RaycastHit hit;
	public LayerMask layerMask;
	public Transform target;
	
	void Update () 
	{
		if(Physics.Raycast(target.position + (Vector3.up * 5), -Vector3.up, out hit, 1000f, layerMask))
		{
			transform.position = hit.point;
		}
	}
}
