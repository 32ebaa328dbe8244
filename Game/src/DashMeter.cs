/*
 * Shows a fill level by scrolling the material's texture offset vertically. Tween stops any
 * running tween on this object and animates from the current fill.
 */
using UnityEngine;

public class DashMeter : MonoBehaviour 
{
	public Material material;

	private float _dashFill;
	private float _dashUVsize = 0.05f;

	public void Tween(float fill, float time, float delay)
	{
		iTween.Stop(gameObject);	
		iTween.ValueTo(gameObject, iTween.Hash("from", _dashFill, "to", fill, 
		                                                  "delay", delay,
		                                                  "onupdate", "SetDashFill", 
		                                                  "time", time));	
	}

	void SetDashFill(float fill)
	{
		_dashFill = fill;
		// A fill of 1 gives an offset of 0, and a fill of 0 gives 0.95.
		material.mainTextureOffset = new Vector2(0, (1 - _dashUVsize) * (1 - _dashFill));
	}

	void OnDisable()
	{
		Reset();
	}
	
	void OnDestroy()
	{
		Reset();
	}
	
	void OnApplicationQuit()
	{
		Reset();
	}
	
	/// <summary>
	/// Sets the offset back to zero, so the material is not left scrolled on disable, destroy or
	/// quit.
	/// </summary>
	void Reset()
	{
		material.mainTextureOffset = new Vector2(0,0);
	}
}
