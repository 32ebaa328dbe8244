/*
 * A vehicle that shows a pulsing, jittering perk effect on pickup. OnPickup activates the effect
 * and restarts Effect, which stops old tweens, waits a frame and enables the pulse. Effect then
 * scales the effect up and drives _perkLerp to 1, and after 0.3 s tweens _perkLerp to 0 and the
 * scale down. When that fade ends, OnPerkComplete hides the effect. Because _perkLerp scales both
 * blend and jitter, the effect weakens as it fades.
 */
using UnityEngine;
using System.Collections;

public class Gambit : VehicleEntity 
{
	public Transform perkEffect;
	public Transform perkShakeContainer;
	
	private bool _isPerkEffectOn = false;
	private float _perkLerp = 0;
	private float _perkFade = 1;
	
	private float _shakeTimer = 0;
	private float _shakeDelay = 0;
	private Vector3 _shakeAmount = Vector3.one;
	private Vector3 _orgScale;
	private Vector3 _orgPos;
	
	/// <summary>
	/// Hides the effect and records its scale and position baselines, with a jitter range of ±0.05
	/// on each axis.
	/// </summary>
	protected override void Init()
	{
		perkEffect.gameObject.SetActiveRecursively(false);
		
		_orgScale = perkEffect.localScale;
		_shakeAmount = Vector3.one * 0.05f;
		_orgPos = perkEffect.localPosition;
	}
	
	public override void UpdateLoop()
	{
		if(_isPerkEffectOn)
		{
			// _perkFade swings between 0 and 1, so blend runs from 0.8 to 1.8 before it is scaled
			// by _perkLerp.
			_perkFade = 0.5f + (Mathf.Sin(Time.time*15)/2);
			float blend = 0.8f + _perkFade;
			perkEffect.renderer.material.SetFloat("_Blend", blend * _perkLerp);
			
			_shakeTimer = _shakeTimer + Time.deltaTime;
			if(_shakeTimer > _shakeDelay)
			{
				Vector3 shakeOffset = new Vector3(Random.Range(-_shakeAmount.x,_shakeAmount.x), Random.Range(-_shakeAmount.y,_shakeAmount.y), Random.Range(-_shakeAmount.z,_shakeAmount.z));			
				perkEffect.localPosition = _orgPos + (shakeOffset * _perkLerp);
				_shakeTimer = 0;
				// At _perkLerp 1 the effect jitters every 0.01 s. At 0 the gap grows to 0.02 to
				// 0.06 s.
				_shakeDelay = 0.01f + (Random.Range(0.01f,0.05f) * (1-_perkLerp));
			}
		}
		
		
		
		base.UpdateLoop();
	}
	
	void SetPerkLerp(float val)
	{
		_perkLerp = val ;
	}
	
	public override void OnPickup()
	{
		base.OnPickup();
		
		perkEffect.gameObject.SetActiveRecursively(true);
		
		StopCoroutine("Effect");
		StartCoroutine("Effect");
	}
	
	IEnumerator Effect()
	{
		iTween.Stop(perkEffect.gameObject);
		iTween.Stop(perkShakeContainer.gameObject);
		// Waits one frame after stopping tweens before starting new ones on the same objects.
		yield return 0;
		
		_isPerkEffectOn = true;
		
		// Effect prefab tweens in
		perkEffect.localScale = _orgScale * 0.6f;
		iTween.ScaleTo(perkEffect.gameObject, iTween.Hash("scale", (_orgScale * 1.1f) + (new Vector3(0.25f,0,0)), "time", 0.15f));
		// The tween runs on the effect object but calls SetPerkLerp on this object through
		// onupdatetarget.
		iTween.ValueTo(perkEffect.gameObject, iTween.Hash("from", _perkLerp, "to", 1f, "time", 0.02f, "onupdate", "SetPerkLerp", "onupdatetarget", gameObject));
	
	
		yield return new WaitForSeconds(0.30f);
		
		// oncompletetarget sends OnPerkComplete to this object once the fade-out finishes.
		iTween.ValueTo(perkEffect.gameObject, iTween.Hash("from", _perkLerp, "to", 0f, 
			                                              "time", 0.6f, 
			                                              "oncomplete", "OnPerkComplete", 
			                                              "onupdate", "SetPerkLerp", 
			                                              "onupdatetarget", gameObject, 
			                                              "oncompletetarget", gameObject,
															
			                                              "easetype", "easeInSine"));
		
		iTween.ScaleTo(perkEffect.gameObject, iTween.Hash("scale", _orgScale * 0.8f,
			                                                  "time", 0.6f,
			                                                  "easetype", "easeInSine"));
	}
	
	void OnPerkComplete()
	{
		_isPerkEffectOn = false;
		perkEffect.gameObject.SetActiveRecursively(false);
	}
	
	public override void HidePerk()
	{
		// Hides the effect only by scaling it to zero, leaving its active state and the pulse flag
		// unchanged.
		perkEffect.localScale = Vector3.zero;
	}
}
