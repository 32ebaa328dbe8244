/*
 * Shrink booster: OnStart scales the ship to half size, holds it, then plays a series of small
 * growth pulses as a warning before OnEnd restores full size.
 */
using UnityEngine;
using System.Collections;

public class TinyShipBooster : Booster
{
	/// <summary>
	/// Ship scale while shrunk.
	/// </summary>
	private const float			TINY_SCALE_FACTOR 			= 0.5f;
	private const float			SHRINK_TIME 				= 0.5f;
	private const float			UNSHRINK_TIME 				= 0.5f;
	private const float			DURATION 					= 4;
	

	public TinyShipBooster()
	{
	}

	public override string nameLanguageId
	{
		get
		{
			return("boosterNameShrink");
		}
	}

	public override string descriptionLanguageId
	{
		get
		{
			return("boosterDescriptionShrink");
		}
	}

	protected override void Init()
	{
		_cooldown					= DURATION;
		_rechargeTime				= 10;
	}

	protected override IEnumerator OnStart(float pChargePercent)
	{
		MaterialTransition(shipMaterial, SHRINK_TIME);
		iTween.ScaleTo(_vehicle.gameObject, iTween.Hash("scale", Vector3.one * TINY_SCALE_FACTOR, "time", SHRINK_TIME, "easetype", iTween.EaseType.easeOutBack));
		AddParticles();

		// The shrink lasts cooldownTime times the charge minus 2 seconds; with a cooldownTime of 4
		// and full charge that is 2 s, followed by the pulse sequence of about 1.8 s between
		// pulses.
		yield return new WaitForSeconds(cooldownTime * pChargePercent - 2);
		MaterialTransition(_originalShipMaterials, 2);
		UnshrinkPulse(0.5f, 0.1f);

		yield return new WaitForSeconds(0.5f);
		UnshrinkPulse(0.5f, 0.1f);

		yield return new WaitForSeconds(0.5f);
		UnshrinkPulse(0.5f, 0.1f);

		RemoveParticles();
		yield return new WaitForSeconds(0.5f);
		UnshrinkPulse(0.3f, 0.1f);

		yield return new WaitForSeconds(0.3f);
		UnshrinkPulse(0.2f, 0.1f);
	}

	/// <summary>
	/// Grows the ship to TINY_SCALE_FACTOR plus pScale over half of pTime, then back to tiny size
	/// over the other half; UnshrinkPulse(0.5, 0.1) goes to 0.6 in 0.25 s and back to 0.5 in 0.25
	/// s.
	/// </summary>
	private void UnshrinkPulse(float pTime, float pScale)
	{
		iTween.ScaleTo(_vehicle.gameObject, iTween.Hash("scale", Vector3.one * (TINY_SCALE_FACTOR + pScale), "time", pTime / 2, "easetype", iTween.EaseType.linear));
		iTween.ScaleTo(_vehicle.gameObject, iTween.Hash("scale", Vector3.one * TINY_SCALE_FACTOR, "time", pTime / 2, "delay", pTime / 2, "easetype", iTween.EaseType.linear));
	}

	protected override IEnumerator OnEnd()
	{
		// Full size is restored only while the vehicle and its GameObject exist.
		if(_vehicle != null && _vehicle.gameObject != null)
		{
			iTween.ScaleTo(_vehicle.gameObject, iTween.Hash("scale", Vector3.one * 1.0f, "time", UNSHRINK_TIME, "easetype", iTween.EaseType.easeOutBack));
		}
		yield break;
	}


}
