/*
 * Keeps this object's position locked to followObject's position, updated every frame.
 */
using UnityEngine;

public class BackgroundContainer : MonoBehaviour
{
	public Transform						followObject;
		
	private void Start()
	{
	}

	private void Update()
	{
		transform.position					= followObject.position;
	}

}
