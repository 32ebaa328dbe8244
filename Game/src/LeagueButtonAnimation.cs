/*
 * Sways the assigned transform sideways along x with a small sine wobble.
 */
using UnityEngine;

public class LeagueButtonAnimation : MonoBehaviour {
	
	public Transform gfx;
	
	void Update () {
		var factor = Mathf.Sin(Time.time * 5.5f) * 0.025f;
		
		gfx.transform.localPosition = new Vector3(factor, 0, 0);
		
	}
}
