/*
 * Reset mirrors the scaler horizontally with even odds by setting its x scale to -1 or 1.
 */
using UnityEngine;

public class AmbientSmoke : MonoBehaviour {

	public Transform scaler;
	
	void Awake()
	{
	
	}
	
	public void Reset()
	{
		float factor = Random.value;
		if(factor < 0.5f)
		{
			scaler.localScale = new Vector3(-1,1,1);
		}
		else
		{
			scaler.localScale = new Vector3(1,1,1);
		}
	}
}
