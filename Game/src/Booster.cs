using UnityEngine;
using System.Collections;

/// <summary>
/// A booster put on the player's vehicle for one game. A pickup runs it for cooldownTime
/// (OnStart, then OnEnd); after that it needs _rechargeTime before it can run again.
/// </summary>
public abstract class Booster : MonoBehaviour
{
	public Texture2D			uiTexture;
	public Material				shipMaterial;
	public Color				color			= Color.white;

	protected VehicleEntity		_vehicle;
	protected float				_cooldown;
	protected float				_rechargeTime;
	protected bool				_isActive;
	protected Material[]		_originalShipMaterials;

	private float				_readyTime;
	private float				_transitionTime;

	public abstract string nameLanguageId { get; }

	public abstract string descriptionLanguageId { get; }

	public string nameShortLanguageId
	{
		get
		{
			return(nameLanguageId + "Short");
		}
	}

	public bool isActive
	{
		get
		{
			return(_isActive);
		}
	}

	public float cooldownTime
	{
		get
		{
			return(_cooldown * _vehicle.boosterTimeMultiplier);
		}
	}

	/// <summary>
	/// Hangs the booster and its particles on the vehicle's model; Init runs with _vehicle set.
	/// </summary>
	public void Setup(VehicleEntity pVehicle)
	{
		_vehicle					= pVehicle;
		transform.parent			= pVehicle.model;
		transform.localPosition		= Vector3.zero;
		_originalShipMaterials		= pVehicle.model.renderer.sharedMaterials;
		RemoveParticles();
		Init();
	}

	protected virtual void Init()
	{
	}

	/// <summary>
	/// Starts the booster unless it runs or still recharges.
	/// </summary>
	public bool Activate()
	{
		if(_isActive || Time.time < _readyTime)
		{
			return(false);
		}
		StartCoroutine("Run");
		return(true);
	}

	private IEnumerator Run()
	{
		_isActive					= true;
		StartCoroutine(OnStart(1));
		yield return new WaitForSeconds(cooldownTime);
		End();
	}

	private void End()
	{
		StartCoroutine(OnEnd());
		_isActive					= false;
		_readyTime					= Time.time + _rechargeTime;
	}

	/// <summary>
	/// Ends a running booster at once (the vehicle crashed).
	/// </summary>
	public void Deactivate()
	{
		if(_isActive)
		{
			StopAllCoroutines();
			End();
		}
	}

	protected virtual IEnumerator OnStart(float pChargePercent)
	{
		yield break;
	}

	protected virtual IEnumerator OnEnd()
	{
		yield break;
	}

	protected void MaterialTransition(Material pMaterial, float pTime)
	{
		Material[] materials		= new Material[_originalShipMaterials.Length];
		for(int i = 0; i < materials.Length; i++)
		{
			materials[i]			= pMaterial;
		}
		MaterialTransition(materials, pTime);
	}

	/// <summary>
	/// Blends the model's materials into the given ones over pTime, then puts those on.
	/// </summary>
	protected void MaterialTransition(Material[] pMaterials, float pTime)
	{
		_transitionTime				= pTime;
		StopCoroutine("Transition");
		StartCoroutine("Transition", pMaterials);
	}

	private IEnumerator Transition(Material[] pMaterials)
	{
		Renderer ren				= _vehicle.model.renderer;
		Material[] from				= ren.sharedMaterials;
		Material[] blend			= new Material[from.Length];
		for(int i = 0; i < blend.Length; i++)
		{
			blend[i]				= new Material(from[i]);
		}
		ren.sharedMaterials			= blend;

		for(float t = 0; t < _transitionTime; t += Time.deltaTime)
		{
			for(int i = 0; i < blend.Length; i++)
			{
				blend[i].Lerp(from[i], pMaterials[i], t / _transitionTime);
			}
			yield return 0;
		}
		ren.sharedMaterials			= pMaterials;
	}

	protected void AddParticles()
	{
		SetParticles(true);
	}

	protected void RemoveParticles()
	{
		SetParticles(false);
	}

	private void SetParticles(bool pEmit)
	{
		foreach(ParticleEmitter emitter in GetComponentsInChildren<ParticleEmitter>())
		{
			emitter.emit			= pEmit;
		}
	}
}
