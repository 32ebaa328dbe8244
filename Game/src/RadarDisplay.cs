/*
 * Draws a holographic radar: Awake builds the background, glow overlay and ship marker meshes,
 * each spawned world chunk of height 4 or 5 gets a blip under the background, and Update places
 * each blip by its offset from the player vehicle. Open and Close animate the background with
 * iTween scale and overlay fades; Close hides it and clears _isOpen only when its last scale tween
 * completes. Blips show only while open and are destroyed once they pass below the radar's lower
 * edge.
 */
using UnityEngine;
using System.Collections.Generic;

public class RadarDisplay : MonoBehaviour
{
	/// <summary>
	/// Open background scale on x and y.
	/// </summary>
	private const float			FULL_SCALE					= 3;

	/// <summary>
	/// World distances mapped to the plane's edge (local ±1): 50 units sideways, 100 units along z.
	/// </summary>
	private const float			RADAR_RANGE_HORIZONTAL		= 50;
	private const float			RADAR_RANGE_VERTICAL		= 100;
	private const float			SHIP_POSITION_VERTICAL		= 0.1f;

	/// <summary>
	/// Blips within 0.07 of the plane's edge are hidden rather than drawn on the border.
	/// </summary>
	private const float			FORBIDDEN_BORDER_WIDTH		= 0.07f;

	public Material				backgroundMaterial;
	public Material				backgroundGlowOverlayMaterial;
	public Material				blipJumpMaterial;
	public Material				blipTriangleMaterial;
	public Material				blipShipMaterial;

	private VehicleEntity		_vehicle;

	class RadarBlip
	{
		public Transform		trackedObject;
		public GameObject		blip;
		/// <summary>
		/// Marks a blip for removal after the foreach in Update, since the list cannot change while
		/// being iterated.
		/// </summary>
		public bool				dead;
	}

	private List<RadarBlip>		_radarBlips					= new List<RadarBlip>();
	
	private bool				_isOpen;

	private GameObject			_background;
	private GameObject			_backgroundOverlay;

	private MeshRenderer		_bgMeshRenderer;
	private float				_flickerTimer;


	private void Awake()
	{
		// background
		_background						= new GameObject("Background");
		_bgMeshRenderer					= _background.AddComponent<MeshRenderer>();
		_bgMeshRenderer.material		= backgroundMaterial;
		// A half-size of 1 makes the plane span -1 to 1, the same range blip positions are tested
		// against.
		_background.AddComponent<MeshFilter>().mesh = CreateRadarPlane(1);
		_background.transform.parent	= transform;
		_background.transform.localPosition = Vector3.zero;

		_backgroundOverlay				= new GameObject("Overlay");
		MeshRenderer renderer			= _backgroundOverlay.AddComponent<MeshRenderer>();
		renderer.material				= backgroundGlowOverlayMaterial;
		_backgroundOverlay.AddComponent<MeshFilter>().mesh = CreateRadarPlane(1);
		// As a child of the background, the overlay scales with it during Open and Close.
		_backgroundOverlay.transform.parent = _background.transform;
		_backgroundOverlay.transform.localPosition = Vector3.zero;

		GameObject shipMarker			= new GameObject("Ship");
		MeshRenderer shipRen			= shipMarker.AddComponent<MeshRenderer>();
		shipRen.sharedMaterial			= blipShipMaterial;
		// SHIP_POSITION_VERTICAL is passed here as the marker's half-size.
		shipMarker.AddComponent<MeshFilter>().mesh = CreateRadarPlane(SHIP_POSITION_VERTICAL);
		shipMarker.transform.parent		= _background.transform;
		shipMarker.transform.localScale	= Vector3.one;
		// y of -0.8 is where Update maps a zero forward offset (0/100 - 1 + 0.2), so the marker
		// sits where the vehicle itself would; z of -0.01 draws it in front of the background.
		shipMarker.transform.localPosition = new Vector3(0, -0.8f, -0.01f);

		HologramEffect holo				= _background.AddComponent<HologramEffect>();
		holo.material					= _background.GetComponent<MeshRenderer>().material;
		holo.frequency					= 4;

		// Awake needs an object tagged "Player" with a VehicleEntity.
		_vehicle						= GameObject.FindGameObjectWithTag("Player").GetComponent<VehicleEntity>();

		ChunkWorldSpawner.onChunkSpawned += OnChunkSpawned;
		// Stays hidden until Open.
		_background.SetActiveRecursively(false);
	}

	private void OnDestroy()
	{
		ChunkWorldSpawner.onChunkSpawned -= OnChunkSpawned;
	}

	/// <summary>
	/// Loops while open: each flicker tweens _Blend from 1 to 0.6 over 0.16 s after a random delay
	/// of 0.08 to 0.28 s, and its oncomplete calls this method again; the loop stops once _isOpen
	/// is false or the objects are destroyed.
	/// </summary>
	private void FlickerHologram()
	{
		if(gameObject && _background && _isOpen)
		{
			float t						= 0.08f + Random.value * 0.2f;
			iTween.ValueTo(_background, iTween.Hash("from", 1f, "to", 0.6f, "time", 0.16f, "delay", t,
			                                		"onupdate", "FlickerUpdate", "onupdatetarget", gameObject,
			                                		"oncomplete", "FlickerHologram", "oncompletetarget", gameObject));
		}
	}

	private void FlickerUpdate(float v)
	{
		_bgMeshRenderer.material.SetFloat("_Blend", v);
	}

	private void Update()
	{
		Vector3 d;
		foreach(RadarBlip blip in _radarBlips)
		{
			d							= (blip.trackedObject.position - _vehicle.transform.position);
			// Example: an object 25 units to the right and 60 ahead gives p = (0.5, -0.2), inside
			// the 0.93 limit, so it shows; one 30 units behind gives y = -1.1 and is destroyed,
			// while one more than 173 ahead is hidden but kept until it comes in range.
			Vector3 p					= new Vector3(d.x / RADAR_RANGE_HORIZONTAL, d.z / RADAR_RANGE_VERTICAL - 1 + 0.2f, -0.01f);

			if (Mathf.Abs(p.x) < (1 - FORBIDDEN_BORDER_WIDTH) &&
				Mathf.Abs(p.y) < (1 - FORBIDDEN_BORDER_WIDTH))
			{
				blip.blip.transform.localPosition = p;
				// Blips follow the open state, so they stay inactive while the radar is closed.
				blip.blip.SetActiveRecursively(_isOpen);
			}
			else
			{
				blip.blip.SetActiveRecursively(false);
				// Only blips behind the lower edge are destroyed; out of range sideways or ahead
				// they are just hidden.
				if(p.y < -1)
				{
					// The blip's mesh was made for it alone.
					Destroy(blip.blip.GetComponent<MeshFilter>().sharedMesh);
					Destroy(blip.blip);
					blip.dead			= true;
				}
			}
		}

		_radarBlips.RemoveAll(blip => blip.dead);
	}

	public void Open()
	{
		// Set before FlickerHologram, which checks it to start its loop.
		_isOpen							= true;
		FlickerHologram();
		_background.SetActiveRecursively(true);
		_background.transform.localScale = new Vector3(0.05f, 0.05f, 1);
		_backgroundOverlay.renderer.material.color = new Color(1, 1, 1, 1);

		// Unfolds from a small square: height grows to full in 0.2 s, then after 0.25 s the width
		// follows, while the glow overlay, reset to opaque above, fades out from 0.28 s.
		iTween.ScaleTo(_background, iTween.Hash("scale", new Vector3(0.05f, FULL_SCALE, 1), "time", 0.2f, "easetype", iTween.EaseType.easeInOutBounce, "islocal", true));
		iTween.ScaleTo(_background, iTween.Hash("scale", new Vector3(FULL_SCALE, FULL_SCALE, 1), "delay", 0.25f, "time", 0.2f, "easetype", iTween.EaseType.easeInOutBounce, "islocal", true));
		iTween.FadeTo(_backgroundOverlay, iTween.Hash("alpha", 0f, "delay", 0.28f, "time", 0.2f));
	}

	public void Close()
	{
		// Folds in the reverse order of Open: width first, then height after 0.25 s, with the
		// overlay fading back to opaque.
		iTween.ScaleTo(_background, iTween.Hash("scale", new Vector3(0.05f, FULL_SCALE, 1), "time", 0.2f, "easetype", iTween.EaseType.easeOutBounce, "islocal", true));
		iTween.ScaleTo(_background, iTween.Hash("scale", new Vector3(0.05f, 0.05f, 1), "delay", 0.25f, "time", 0.2f, "easetype", iTween.EaseType.easeOutBounce, "islocal", true, "oncomplete", "OnCloseFinished", "oncompletetarget", gameObject));
		iTween.FadeTo(_backgroundOverlay, iTween.Hash("alpha", 1f, "time", 0.2f));
	}

	/// <summary>
	/// Called when Close's last scale tween ends, so blips and flicker keep running throughout the
	/// closing animation.
	/// </summary>
	private void OnCloseFinished()
	{
		Debug.Log("close finished");

		_background.SetActiveRecursively(false);
		_isOpen							= false;
	}

	private void OnChunkSpawned(WorldChunk chunk)
	{
		// Height 5 chunks get a square jump blip, height 4 a triangle blip; other chunks are not
		// tracked.
		if(chunk.height == 5 || chunk.height == 4)
		{
			RadarBlip blip				= new RadarBlip();
			blip.trackedObject			= chunk.worldObject;

			if (chunk.height == 5) // jump
			{
				blip.blip				= new GameObject("Radar Jump-Blip");
				MeshRenderer ren		= blip.blip.AddComponent<MeshRenderer>();
				ren.sharedMaterial		= blipJumpMaterial;
				blip.blip.AddComponent<MeshFilter>().mesh = CreateRadarPlane(0.05f);
			}
			else if (chunk.height == 4) // triangles
			{
				blip.blip				= new GameObject("Radar Triangle-Blip");
				MeshRenderer ren		= blip.blip.AddComponent<MeshRenderer>();
				ren.sharedMaterial		= blipTriangleMaterial;
				blip.blip.AddComponent<MeshFilter>().mesh = CreateRadarTriangle(0.035f);

			}

			
			// Parented to the background so blips scale with the radar; their position is set
			// first by Update.
			blip.blip.transform.parent	= _background.transform;
			blip.blip.transform.localScale = Vector3.one;
			_radarBlips.Add(blip);
		}
	}

	/// <summary>
	/// Builds a quad centred on the origin spanning ±pSize in x and y with UVs 0 to 1; both
	/// triangles wind clockwise seen from -Z, the side Unity renders as front.
	/// </summary>
	private Mesh CreateRadarPlane(float pSize)
	{
		
		return new Mesh
		{
			vertices					= new Vector3[]
											  { new Vector3(-pSize, -pSize),
												new Vector3( pSize, -pSize),
												new Vector3( pSize,  pSize),
												new Vector3(-pSize,  pSize)},
			triangles					= new int[] {0, 3, 2, 0, 2, 1},
			uv							= new Vector2[]
											  { new Vector2(0, 0), new Vector2(1, 0),
												new Vector2(1, 1), new Vector2(0, 1)},
		};
	}

	/// <summary>
	/// Builds an upward-pointing triangle of half-size pSize, wound clockwise seen from -Z like the
	/// plane, with UVs running to the top centre.
	/// </summary>
	private Mesh CreateRadarTriangle(float pSize)
	{
		return new Mesh
		{
			vertices					= new Vector3[]
											  { new Vector3(-pSize, -pSize),
												new Vector3( 0,		pSize),
												new Vector3( pSize,  -pSize) },
			triangles					= new int[] {0, 1, 2 },
			uv							= new Vector2[]
											  { new Vector2(0,		0),
												new Vector2(0.5f,	1),
												new Vector2(1,		0) },
		};
	}

}
