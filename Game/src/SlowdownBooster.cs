/*
 * Slow-motion booster: activation halves the target time scale and ending restores the one
 * captured in Init, while Update eases Time.timeScale toward that target, falling faster than
 * rising. Vehicle handling is scaled by the inverse time scale every frame.
 */
using UnityEngine;
using System.Collections;

public class SlowdownBooster : Booster
{
	private float _vehicleOrgHandling;
	private float _orgTimeScale			= 1;
	private float _wantedTimeScale		= 1;

	public SlowdownBooster()
	{
	}

	public override string nameLanguageId
	{
		get
		{
			return("boosterNameSlow");
		}
	}

	public override string descriptionLanguageId
	{
		get
		{
			return("boosterDescriptionSlow");
		}
	}

	protected override void Init()
	{
		_cooldown				= 2;
		// Init captures the time scale and handling that slow motion is measured against and
		// restored to.
		_orgTimeScale			= Time.timeScale;
		_wantedTimeScale		= _orgTimeScale;
		_vehicleOrgHandling		= _vehicle.handling;
		_rechargeTime			= 10;
	}

	protected override IEnumerator OnStart(float pChargePercent)
	{
		MaterialTransition(shipMaterial, 2);
		AddParticles();
		_wantedTimeScale		= _orgTimeScale * 0.5f;
		
		return base.OnStart(pChargePercent);
	}

	protected override IEnumerator OnEnd()
	{
		MaterialTransition(_originalShipMaterials, 2);
		RemoveParticles();
		_wantedTimeScale		= _orgTimeScale;
		return base.OnEnd();
	}

	private void Update()
	{
		if(_wantedTimeScale < Time.timeScale)
		{
			// Lerping by deltaTime times 7 eases in quickly; once within 0.02 of the target it
			// snaps there, so the lerp does not creep forever.
			Time.timeScale			= Mathf.Lerp(Time.timeScale, _wantedTimeScale, Time.deltaTime * 7f);
			if(Time.timeScale < _wantedTimeScale + 0.02f)
			{
				Time.timeScale = _wantedTimeScale;
			}
		}
		else
		{
			// Rising back uses half the rate of slowing down.
			Time.timeScale			= Mathf.Lerp(Time.timeScale, _wantedTimeScale, Time.deltaTime  * 3.5f);
			if (Time.timeScale > _wantedTimeScale - 0.02f)
			{
				Time.timeScale = _wantedTimeScale;
			}
		}

		if(_vehicle != null)
		{
			// Example: handling 2 at time scale 0.5 becomes 4, multiplying handling by the
			// slowdown factor.
			_vehicle.handling		= _vehicleOrgHandling * (1.0f / Time.timeScale);
		}
	}

}
