// Prefabs shared by the menu and the game scenes: the ships Startup hands to ShipList and the levels place, and
// the boosters BoosterManager loads as resources.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// The order here is each ship's rank. Index 0, eagle, is owned from the start, and every stat
	/// Ship sets grows with the index.
	/// </summary>
	public static readonly string[] ShipIds = { "eagle", "vector", "gambit", "hammer" };
	// The floor the ships ride on: the ground and the jump ramps, never the walls ("Obstacle").
	public const string GroundLayer = "Floor";
	/// <summary>
	/// One pair of shaders, made once, is shared by every ship.
	/// </summary>
	public static readonly Shader HighQualityShader = new Shader("Ship"), LowQualityShader = new Shader("ShipMobile");

	public static Transform[] Ships()
	{
		Transform[] ships = new Transform[ShipIds.Length];
		for (int i = 0; i < ShipIds.Length; i++) ships[i] = Ship(ShipIds[i]).transform;
		return ships;
	}

	static VehicleEntity Ship(string id)
	{
		// For hammer, rank 3: maxSpeed 100 + 30 = 130, startSpeed 30 + 6 = 36, and handling and
		// scoreMultiplier 1.3.
		int rank = System.Array.IndexOf(ShipIds, id);
		GameObject root = Host.Prefab(id);
		root.tag = "Player";
		// Any id other than eagle, vector or gambit falls through to Hammer.
		VehicleEntity v = id == "eagle" ? root.AddComponent<Eagle>() : id == "vector" ? root.AddComponent<Vector>() : id == "gambit" ? (VehicleEntity)root.AddComponent<Gambit>() : root.AddComponent<Hammer>();
		v.id = id;
		v.preOwn = rank == 0;
		v.classNum = rank;
		v.maxSpeed = 100 + 10 * rank;
		v.startSpeed = 30 + 2 * rank;
		v.handling = 1f + 0.1f * rank;
		v.scoreMultiplier = 1f + 0.1f * rank;
		v.shipSprite = BlankTexture();
		v.lightMaterial = BlankMaterial();
		v.groundLayerMask = Mask(GroundLayer);
		v.highQualityShader = HighQualityShader;
		v.lowQualityShader = LowQualityShader;
		v.smallCrashSounds = Clips("smallCrash");
		v.turnSound = Clip("turn");
		CharacterController cc = root.AddComponent<CharacterController>();
		cc.height = 1.2f;
		// A height of 1.2 around a centre at 0.65 puts the capsule's bottom 0.05 above the root
		// and its top at 1.25.
		cc.center = new Vector3(0, 0.65f, 0);
		root.AddComponent<DashMeter>().material = BlankMaterial();
		v.groundRotator = Obj("GroundRotator", root.transform).transform;
		v.rotatorY = Obj("RotatorY", v.groundRotator).transform;
		v.model = Drawn("Model", v.rotatorY, new Vector3(0, 0.5f, 0)).transform;
		AfterburnerController ab = root.AddComponent<AfterburnerController>();
		// The two afterburner mounts sit 0.3 either side of the model's centre and 1 behind it.
		ab.afterburners = new[] { Obj("AfterburnerLeft", v.model, new Vector3(-0.3f, 0, -1)).transform, Obj("AfterburnerRight", v.model, new Vector3(0.3f, 0, -1)).transform };
		ab.afterburnerInstance = Afterburner();
		Sparks sparks = Host.Prefab("Sparks").AddComponent<Sparks>();
		sparks.sound = Clip("sparks");
		sparks.emitter1 = Obj<ParticleEmitter>("Sparks1", sparks.transform);
		sparks.emitter2 = Obj<ParticleEmitter>("Sparks2", sparks.transform);
		v.sparksInstance = sparks.transform;
		v.sparksBurstInstance = Fx("SparksBurst");
		v.shadowPrefab = Host.Prefab("Shadow").transform;
		Drawn("Plane", v.shadowPrefab);
		v.destroyedInstance = Wreck();
		// Only Eagle gets a null perk, and no branch below handles Eagle.
		Transform perk = v is Eagle ? null : Drawn("PerkEffect", v.model).transform;
		if (v is Gambit g)
		{
			g.perkShakeContainer = Obj("PerkShake", v.model).transform;
			// The effect is reparented under the shake container, so moving that container moves
			// the effect with it.
			perk.parent = g.perkShakeContainer;
			g.perkEffect = perk;
		}
		else if (v is Hammer h)
		{
			h.perkEffect = perk;
			h.uvAnim = perk.gameObject.AddComponent<UvAnim>();
			h.uvAnim.material = perk.renderer.sharedMaterial;
			// The effect's shared material is animated as a 4-by-4 grid of tiles at speed 30.
			h.uvAnim.numTiles = new Vector2(4, 4);
			h.uvAnim.speed = 30;
		}
		else if (v is Vector vec)
		{
			vec.perkEffect = perk;
			vec.gravityInhibitor = 1.6f;
		}
		return v;
	}

	static Transform Afterburner()
	{
		Afterburner a = Host.Prefab("Afterburner").AddComponent<Afterburner>();
		a.material = BlankMaterial();
		a.startEmitter = Obj<ParticleEmitter>("Start", a.transform);
		// The start emitter's particles move at 4 along local -z, behind the ship.
		a.startEmitter.localVelocity = new Vector3(0, 0, -4);
		a.endEmitter = Obj<ParticleEmitter>("End", a.transform);
		a.boostSound = Clip("boost");
		return a.transform;
	}

	// The wreck: parts thrown by the crash that each blow up after a while.
	static Transform Wreck()
	{
		Transform wreck = Host.Prefab("Wreck").transform, explosion = Fx("PartExplosion");
		for (int i = 0; i < 4; i++)
		{
			// Integer division makes i / 2 read 0, 0, 1, 1, so together with i % 2 the four parts
			// land at the corners (±0.5, 0.5, ±0.5).
			GameObject part = Drawn("Part" + i, wreck, new Vector3(i % 2 - 0.5f, 0.5f, i / 2 - 0.5f));
			part.AddComponent<SphereCollider>().radius = 0.3f;
			part.AddComponent<Rigidbody>();
			part.AddComponent<ExplodeAndDestroy>().explosionPrefab = explosion;
		}
		return wreck;
	}

	// A particle effect asset.
	static Transform Fx(string name)
	{
		return Host.Prefab(name).AddComponent<ParticleEmitter>().transform;
	}

	static AudioClip[] Clips(string name)
	{
		return new[] { Clip(name + "1"), Clip(name + "2") };
	}

	// The booster prefabs, as the resources "Boosters/" + id.
	static void RegisterBoosters()
	{
		RadarBooster radar = Booster<RadarBooster>(BoosterManager.BoosterID.Radar, new Color(0.2f, 1, 0.4f));
		RadarDisplay hud = Host.Prefab("RadarDisplay").AddComponent<RadarDisplay>();
		hud.backgroundMaterial = BlankMaterial();
		hud.backgroundGlowOverlayMaterial = BlankMaterial();
		hud.blipJumpMaterial = BlankMaterial();
		hud.blipTriangleMaterial = BlankMaterial();
		hud.blipShipMaterial = BlankMaterial();
		// Only the radar booster gets a HUD prefab.
		radar.radarHUD = hud.transform;
		Booster<SlowdownBooster>(BoosterManager.BoosterID.Slowdown, new Color(0.3f, 0.5f, 1));
		Booster<TinyShipBooster>(BoosterManager.BoosterID.TinyShip, new Color(1, 0.4f, 0.8f));
	}

	static T Booster<T>(BoosterManager.BoosterID id, Color color) where T : Booster
	{
		// The prefab takes the enum value's name, for example Radar, and is registered as
		// Boosters/Radar.
		T b = Host.Prefab(id.ToString()).AddComponent<T>();
		b.uiTexture = BlankTexture();
		b.shipMaterial = BlankMaterial();
		b.color = color;
		Obj<ParticleEmitter>("Particles", b.transform);
		Host.RegisterResource("Boosters/" + id, b.gameObject);
		return b;
	}
}
