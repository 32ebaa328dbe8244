/*
 * Radar booster: Init builds a radar HUD under the vehicle, and activation opens its RadarDisplay
 * while swapping the ship material and adding particles; ending closes the display and restores
 * them before deferring to the base booster.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RadarBooster : Booster
{
	public class Indicator
	{
		public Transform	target;
		public Transform	indicator;
		public float		deathTimer;
		public bool			dead;
	}

	private Camera				_interfaceCamera;
	private Camera				_gameCamera;

	public Transform			jumpIndicator;
	public Transform			pickupIndicator;
	public Transform			boosterIndicator;
	private List<Indicator> 	_indicators;
	private GameObject			_radarContainer;

	public Transform			radarHUD;
	private Transform			_hud;


	public RadarBooster()
	{
	}

	public override string nameLanguageId
	{
		get
		{
			return("boosterNameRadar");
		}
	}

	public override string descriptionLanguageId
	{
		get
		{
			return("boosterDescriptionRadar");
		}
	}


	protected override void Init()
	{
		_cooldown				= 6;
		_rechargeTime			= 10;

		_radarContainer			= new GameObject("RadarContainer");
		// Init requires a GameObject named "InterfaceCamera" with a Camera in the scene.
		_interfaceCamera 		= (Camera)GameObject.Find("InterfaceCamera").GetComponent("Camera");
		_gameCamera				= Camera.main;
		_indicators				= new List<Indicator>();

		ChunkWorldSpawner.onChunkSpawned += OnChunkSpawned;

		_hud					= (Transform)Object.Instantiate(radarHUD);
		_hud.parent				= _vehicle.transform;
		// The HUD sits 3 units above and 4 ahead of the vehicle, moving with it as a child.
		_hud.localPosition		= new Vector3(0, 3, 4);
	}

	private void OnDisable()
	{
		// The chunk event is static, so without this it would keep calling into a disabled
		// booster.
		ChunkWorldSpawner.onChunkSpawned -= OnChunkSpawned;
	}

	protected override IEnumerator OnStart(float pChargePercent)
	{
		_hud.gameObject.GetComponent<RadarDisplay>().Open();
		_isActive				= true;
		MaterialTransition(shipMaterial, 2);
		AddParticles();
		yield break;
	}

	protected override IEnumerator OnEnd()
	{
		_hud.gameObject.GetComponent<RadarDisplay>().Close();
		_isActive 				= false;
		MaterialTransition(_originalShipMaterials, 2);
		RemoveParticles();
		return base.OnEnd();
	}

	private void OnChunkSpawned(WorldChunk chunk)
	{
	}

	private void Update()
	{
	}

	private Vector2 GetScreenPoint(Vector3 pos)
	{
		Vector3 screenPos = _gameCamera.WorldToScreenPoint(pos);
		// Unity screen y runs up from the bottom; subtracting from Screen.height gives a top-down
		// y as GUI coordinates use.
		return(new Vector2(screenPos.x, Screen.height - screenPos.y));
	}

}
