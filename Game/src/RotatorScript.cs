/*
 * Rotates the object each frame by speed, in degrees per second on each axis.
 */
using UnityEngine;

public class RotatorScript : MonoBehaviour 
{
	public Vector3 speed;
	
	void Update () 
	{
		transform.Rotate(speed * Time.deltaTime);
	}
}
