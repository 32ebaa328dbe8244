// The play scenes: "Game" (the states, their HUD and the game camera: the states bind it), "Level_" + ship id (the
// ship, the ground and the track), "Tutorial", and the message prefab TextMessage loads. The interface camera shows
// 6.7 x 10 units round the origin, where the message manager puts its messages.
using UnityEngine;

public static partial class Scenes
{
	public const string InterfaceLayer = "Interface";
	public static readonly Shader LowQualityBackdropShader = new Shader("BackdropMobile");

	// The assets are made once; each load of a scene places its objects.
	static partial void RegisterGameScenes()
	{
		// These prefabs are built once, at registration, and captured by the Game lambda, so every
		// load of Game wires its states to the same explosion, drop, stats row and button assets.
		Transform explosion = Fx("Explosion"), drop = Fx("TriangleDrop"), row = StatsPost(), button = Host.Prefab("Button").AddComponent<UIButton>().transform;
		Host.RegisterScene("Game", () => BuildGame(explosion, drop, row, button));
		// Ships and Track run once here, so all Level_ scenes share one set of ship prefabs and
		// one track asset.
		Transform[] ships = Ships();
		ChunkWorldSpawner track = Track();
		// The foreach variable is fresh on each pass, so each Level_ lambda keeps its own ship and
		// registers one scene per ship, named after that ship's object.
		foreach (Transform ship in ships) Host.RegisterScene("Level_" + ship.name, () => BuildLevel(ship, track));
		Host.RegisterScene("Tutorial", BuildTutorial);
		GameObject message = Host.Prefab("TextMessage");
		// The message text sits at x -3, near the left edge of the 6.7-unit-wide view, and one
		// unit forward at z -1.
		Text("Message", message.transform, new Vector3(-3, 2.5f, -1));
		Drawn("LeftLines", message.transform);
		Drawn("RightLines", message.transform);
		Host.RegisterResource("Messages/TextMessage", message);
	}

	/// <summary>
	/// Every state gets an id equal to its object name, and other code finds states by that id. For
	/// example, the tutorial's states array names Steering, Triangle, Jump and Booster, so renaming
	/// a Step means renaming the matching string.
	/// </summary>
	static T Step<T>(string id, Transform manager) where T : InternalState
	{
		T state = Obj<T>(id, manager);
		state.id = id;
		return state;
	}

	static void BuildGame(Transform explosion, Transform drop, Transform row, Transform button)
	{
		// The interface camera is made before the states so Game and Pause can both hold it, and
		// game over's dragger casts its rays from it.
		Camera ui = Cam("InterfaceCamera", new Vector3(0, 0, -10), true, 5, 1);
		// The main camera hangs under the follow container, which sits 5 up and 9 back. The
		// 18-degree turn about x pitches it down toward the track ahead.
		FollowCam2D follow = Obj<FollowCam2D>("CameraContainer", null, new Vector3(0, 5, -9));
		Camera main = Obj<Camera>("MainCamera", follow.transform);
		main.gameObject.tag = "MainCamera";
		main.transform.localRotation = Quaternion.Euler(18, 0, 0);
		main.gameObject.AddComponent<AudioListener>();
		main.gameObject.AddComponent<JavaCamera>();
		// The Vignetting added to the same object is handed to GameCamera as its only post effect.
		GameCamera gameCamera = main.gameObject.AddComponent<GameCamera>();
		gameCamera.postEffects = new Component[] { main.gameObject.AddComponent<Vignetting>() };

		GameObject noise = Drawn("FullScreenNoise", null, new Vector3(0, 0, -9));
		// Scaling y by 10 stretches the noise plane to the 10-unit height of the view. At z -9 it
		// lies one unit in front of the interface camera.
		noise.transform.localScale = new Vector3(1, 10, 1);
		noise.AddComponent<FullScreenNoise>();
		// The noise is left out below quality Good.
		DisableInLowQuality lowNoise = noise.AddComponent<DisableInLowQuality>();
		// gfx points at the noise object itself, so the quality check applies to the whole plane,
		// FullScreenNoise included.
		lowNoise.gfx = noise;
		lowNoise.disableInOrLowerThen = QualityLevel.Simple;
		Drawn("Booster_Flash", null, new Vector3(0, 0, -8)).AddComponent<BoosterFlash>();
		// At y -4.7 the bar sits just inside the bottom edge at -5, and its fill is the child Bar
		// transform.
		BoosterBar bar = Obj<BoosterBar>("Booster_Bar", null, new Vector3(-1, -4.7f, 0));
		bar.bar = Drawn("Bar", bar.transform).transform;
		// The window is pulled forward to z -2, and its Fade is pushed 0.5 back so the header and
		// number are drawn in front of it.
		BoosterWindow window = Obj<BoosterWindow>("BoosterWindow", null, new Vector3(0, 0, -2));
		window.blackFade = Drawn("Fade", window.transform, new Vector3(0, 0, 0.5f)).transform;
		window.header = Text("Header", window.transform, new Vector3(-3, 1.5f, 0));
		window.boosterNumber = Obj<BoosterNumber>("Number", window.transform, new Vector3(-0.3f, 0.5f, 0));
		window.boosterNumber.gameObject.AddComponent<SpriteText>();

		// Both popups are built before the states because pause and game over share this one
		// BuyBoostersPopup instance, and game over also takes the WaitPopup.
		Popup wait = Popup<Popup>("WaitPopup");
		BuyBoostersPopup buy = BuyPopup();

		InternalStateManager manager = Obj<InternalStateManager>("InternalStateManager");
		Transform m = manager.transform;
		GameInternalState game = Step<GameInternalState>("Game", m);
		Transform g = game.transform;
		game.scoreHeader = Text("ScoreHeader", g, new Vector3(-3.2f, 4.8f, 0));
		game.scoreText = Text("Score", g, new Vector3(-3.2f, 4.3f, 0));
		game.speedHeader = Text("SpeedHeader", g, new Vector3(0, 4.8f, 0));
		game.speedText = Text("Speed", g, new Vector3(0, 4.3f, 0));
		game.scoreAddText = Text("ScoreAdd", g, new Vector3(-1, 3.4f, 0));
		// The triangle icon at x -1.8 sits beside its count at x -3, both 0.7 above the bottom
		// edge.
		game.triangle = Drawn("Triangle", g, new Vector3(-1.8f, -4.3f, 0)).AddComponent<PackedSprite>();
		game.numTrianglesText = Text("Triangles", g, new Vector3(-3, -4.3f, 0));
		// At x 2.8 the pause button stays inside the right edge at about 3.35.
		game.btnPause = Button<UIButton>("Pause", g, new Vector3(2.8f, 4.6f, 0));
		game.boosterWindow = window;
		game.interfaceCamera = ui;
		game.interfaceMask = Mask(InterfaceLayer);
		game.explosionInstance = explosion;
		game.triangleDropInstance = drop;
		game.startTrianglesContainer = Obj("StartTriangles", g, new Vector3(0, 1, 0)).transform;
		game.startTriangles = new Transform[3];
		// With x = i - 1, the three start triangles land at -1, 0 and 1, centred on a container
		// one unit above the origin.
		for (int i = 0; i < 3; i++) game.startTriangles[i] = Drawn("StartTriangle" + i, game.startTrianglesContainer, new Vector3(i - 1, 0, 0)).transform;
		game.musicMaterial = BlankMaterial();
		// Each music entry pairs its id with a clip of the same name, in the order menu, game,
		// jump, power.
		game.music = System.Array.ConvertAll(new[] { "menu", "game", "jump", "power" }, id => new GameInternalState.Music { id = id, clip = Clip(id, 240) });
		// Clips returns two clips per name, with 1 and 2 appended, so this array holds pickup1 and
		// pickup2.
		game.pickupSounds = Clips("pickup");
		game.boosterSounds = Clips("booster");
		game.dashSounds = Clips("dash");
		game.bumpSounds = Clips("bump");
		game.jumpSounds = Clips("jump");
		game.landSounds = Clips("land");
		game.largeCrashSounds = Clips("crash");
		game.countdownSignal = Clip("countdown");
		game.startSignal = Clip("start");
		game.lightOn = Clip("lightOn");
		game.highscoreSound = Clip("highscore");
		game.followCam = follow;
		game.gameCamera = gameCamera;

		PauseInternalState pause = Step<PauseInternalState>("Pause", m);
		Transform p = pause.transform;
		pause.interfaceCamera = ui;
		// The pause fade lies at z 1, behind its buttons at z 0. The three buttons step down 0.8
		// apart from y 0.8.
		pause.blackFade = Drawn("Fade", p, new Vector3(0, 0, 1));
		pause.btnContinue = Button<UIButton>("Continue", p, new Vector3(-1, 0.8f, 0));
		pause.btnRestart = Button<UIButton>("Restart", p, new Vector3(-1, 0, 0));
		pause.btnQuit = Button<UIButton>("Quit", p, new Vector3(-1, -0.8f, 0));
		pause.buyBoostersPopup = buy;

		// The stats rows sit where the dragger holds them (its lower bound, 1.5); the buttons are laid out below them.
		GameoverInternalState over = Step<GameoverInternalState>("Gameover", m);
		Transform o = over.transform;
		over.blackFade = Drawn("Fade", o, new Vector3(0, 0, 1));
		over.gameoverHeader = Text("Header", o, new Vector3(-3, 4.7f, 0));
		over.scoreRecord = Text("Record", o, new Vector3(1.5f, 4.2f, 0));
		over.score = Obj("ScoreGroup", o, new Vector3(0, 3.7f, 0)).transform;
		over.scoreText = Text("ScoreText", over.score, Vector3.zero);
		over.scoreValue = Text("ScoreValue", over.score, new Vector3(2.5f, 0, 0));
		over.prevScore = Text("TopScore", o, new Vector3(-3, 3, 0));
		over.statsContainer = Obj("Stats", o, new Vector3(0, 1.5f, 0)).transform;
		over.statsPostPrefab = row;
		// The drag area lies at z 2, behind the rows. It is 6.6 wide and 4.5 tall and sits on the
		// touch layer that the dragger's mask is built from.
		over.dragTarget = TouchArea("DragArea", o, new Vector3(0, 0, 2), new Vector3(6.6f, 4.5f, 0.1f), TouchLayer).transform;
		IOSDragger dragger = o.gameObject.AddComponent<IOSDragger>();
		dragger.rayCam = ui;
		dragger.layerMask = Mask(TouchLayer);
		dragger.dragContainer = over.statsContainer;
		// lockX leaves only vertical motion, which is what the menu's Dragger helper sets when
		// vertical is true.
		dragger.lockX = true;
		dragger.clickSound = Clip("dragClick");
		over.buttonPrefab = button;
		// The button container sits 2.4 below the origin and scales everything it holds to 0.4.
		over.buttonContainer = Obj("Buttons", o, new Vector3(0, -2.4f, 0)).transform;
		over.buttonContainer.localScale = Vector3.one * 0.4f;
		over.waitPopup = wait;
		over.buyBoostersPopup = buy;
		over.highscoreSounds = Clips("highscore");

		ProgressInternalState progress = Step<ProgressInternalState>("Progress", m);
		Transform r = progress.transform;
		progress.addedText = Text("Added", r, new Vector3(-3, 2, 0));
		progress.nextText = Text("Next", r, new Vector3(-3, 1, 0));
		progress.boostersText = Text("Boosters", r, new Vector3(-3, 0, 0));
		// The three texts and the bar step down one unit each, from y 2 to y -1, all starting at x
		// -3.
		progress.progressBar = Drawn("ProgressBar", r, new Vector3(-3, -1, 0)).transform;

		// The manager is handed the four states in the order they are built, Game first.
		manager.states = new InternalState[] { game, pause, over, progress };
	}

	// The ship at the start line, the ground it rides on and the track laid round it as it goes. The ground lies still
	// at height 0 along the whole run: the background follows the ship up the ramps and through the air too.
	static void BuildLevel(Transform shipPrefab, ChunkWorldSpawner track)
	{
		// Instantiate makes a fresh copy of the ship for this load. The background and everything
		// after it refer to the copy, not the prefab.
		Transform ship = (Transform)Object.Instantiate(shipPrefab);
		BackgroundContainer background = Obj<BackgroundContainer>("Background");
		background.followObject = ship;
		// The backdrop lies 0.05 below the ground's top face at 0 and 100 ahead, and is scaled 400
		// in x and z.
		GameObject backdrop = Drawn("Backdrop", background.transform, new Vector3(0, -0.05f, 100));
		backdrop.transform.localScale = new Vector3(400, 1, 400);
		// A new material on the BackdropMobile shader is made for each load and handed to the
		// rematerializer for low quality.
		backdrop.AddComponent<LowQualityRematerializer>().lowQualityMaterial = new Material(LowQualityBackdropShader);
		// The box is 1 tall with its centre at y -0.5, so its top face is at 0. Centred at z
		// 499000 with a length of 1000000, it runs from z -1000 to 999000. Its width of 4000
		// covers x -2000 to 2000.
		BoxCollider ground = Obj<BoxCollider>("Ground", null, new Vector3(0, -0.5f, 499000));
		ground.size = new Vector3(4000, 1, 1000000);
		// The ground shares the Floor layer with the ramp colliders and with the ships'
		// groundLayerMask.
		ground.gameObject.layer = LayerMask.NameToLayer(GroundLayer);
		// The track asset is copied on each load, like the ship.
		Object.Instantiate(track);
	}

	// The track builder with the assets it lays.
	static ChunkWorldSpawner Track()
	{
		// Every prefab below is hung on this one spawner, which is returned and then copied by
		// each level load, so every copy carries the same references.
		ChunkWorldSpawner world = Host.Prefab("ChunkWorldSpawner").AddComponent<ChunkWorldSpawner>();
		ChunkWorldSpawner.ChunkBuildInfo info = world.buildInfo;
		info.tileSize = 3;
		info.cubesMaterial = BlankMaterial();
		info.floorsMaterial = BlankMaterial();
		info.colors = new ChunkWorldSpawner.ChunkColors { topAmbient = new Color(0.9f, 0.9f, 1), light = Color.white, floorAmbient = new Color(0.3f, 0.3f, 0.4f), invertedShadow = new Color(0.2f, 0.2f, 0.3f), forwardAmbient = new Color(0.6f, 0.6f, 0.8f), leftAmbient = new Color(0.5f, 0.5f, 0.7f) };

		AmbientSmoke smoke = Host.Prefab("AmbientSmoke").AddComponent<AmbientSmoke>();
		smoke.scaler = Drawn("Scaler", smoke.transform).transform;
		world.ambientSmoke = smoke.transform;
		// Orbs and boosters carry the Pickup tag, and their graphic is lifted 0.5 to the centre
		// height of the trigger sphere that Trigger adds.
		OrbEntity orb = Trigger<OrbEntity>("Orb");
		orb.gfx = Drawn("Gfx", orb.transform, new Vector3(0, 0.5f, 0)).transform;
		orb.gameObject.tag = "Pickup";
		world.orbPrefab = orb.transform;
		BoosterEntity booster = Trigger<BoosterEntity>("BoosterPickup");
		booster.gfx = Drawn("Gfx", booster.transform, new Vector3(0, 0.5f, 0)).transform;
		booster.gameObject.tag = "Pickup";
		world.boosterPrefab = booster.transform;
		BumperEntity bumper = Trigger<BumperEntity>("Bumper");
		Drawn("Gfx", bumper.transform, new Vector3(0, 0.5f, 0));
		world.bumperPrefab = bumper.transform;

		// The ramp: its tile's length rising 20 degrees, with the trigger that starts the jump at its foot.
		JumpEntity jump = Host.Prefab("Jump").AddComponent<JumpEntity>();
		// A centre of -0.4 and a depth of 0.2 place the foot trigger from z -0.5 to -0.3, the
		// ramp's low edge. It is 1 wide and spans y 0 to 1.
		BoxCollider foot = jump.gameObject.AddComponent<BoxCollider>();
		foot.isTrigger = true;
		foot.center = new Vector3(0, 0.5f, -0.4f);
		foot.size = new Vector3(1, 1, 0.2f);
		// The length 1.064 is about 1 / cos 20°, so the slope covers exactly one unit of z. After
		// the -20 turn, the top face lies 0.05 above the centre along its tilted normal. The
		// centre's 0.135 up and 0.017 forward therefore put that face's middle at (0, 0.18, 0),
		// rising from 0 at z -0.5 to about 0.36 at z 0.5.
		BoxCollider ramp = Obj<BoxCollider>("Ramp", jump.transform, new Vector3(0, 0.135f, 0.017f));
		ramp.transform.localRotation = Quaternion.Euler(-20, 0, 0);
		ramp.size = new Vector3(1, 0.1f, 1.064f);
		ramp.gameObject.layer = LayerMask.NameToLayer(GroundLayer);
		jump.holo = Drawn("Holo", jump.transform, new Vector3(0, 0.5f, 0));
		// destruction is a drawn asset and destruction2 a particle effect, the same pair the
		// cube's destroyer gets below.
		jump.destruction = Asset("RampDebris");
		jump.destruction2 = Fx("RampDust");
		jump.crashSounds = Clips("rampCrash");
		world.jumpPrefab = jump.transform;

		DynamicCubeEntity cube = Host.Prefab("MovingCube").AddComponent<DynamicCubeEntity>();
		cube.cube = Obj("Cube", cube.transform).transform;
		cube.rotatePoint = Obj("RotatePoint", cube.transform).transform;
		// The destroyer hangs under Cube rather than the root, so it follows the cube's moves,
		// while RotatePoint stays a sibling of Cube.
		cube.destroyer = Obj<DynamicCubeDestroyer>("Destroyer", cube.cube);
		cube.destroyer.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		cube.destroyer.gfx = Drawn("Gfx", cube.destroyer.transform);
		cube.destroyer.destruction = Asset("CubeDebris");
		cube.destroyer.destruction2 = Fx("CubeDust");
		cube.destroyer.crashSounds = Clips("cubeCrash");
		cube.move = Clip("cubeMove");
		cube.place = Clip("cubePlace");
		world.dynamicCubePrefab = cube.transform;
		return world;
	}

	// A track entity asset with the trigger it is touched by, one tile round.
	static T Trigger<T>(string name) where T : Component
	{
		T entity = Host.Prefab(name).AddComponent<T>();
		SphereCollider sphere = entity.gameObject.AddComponent<SphereCollider>();
		sphere.isTrigger = true;
		// The sphere's centre is lifted 0.5, matching the 0.5 height of the gfx given to the orb
		// and the booster. The radius is left at its default.
		sphere.center = new Vector3(0, 0.5f, 0);
		return entity;
	}

	static void BuildTutorial()
	{
		// This single camera is tagged MainCamera and carries the only AudioListener the tutorial
		// scene builds.
		Cam("TutorialCamera", new Vector3(0, 0, -10), true, 5, 0, "MainCamera").gameObject.AddComponent<AudioListener>();
		InternalStateManager manager = Obj<InternalStateManager>("InternalStateManager");
		Transform m = manager.transform;
		TutorialInterface hints = Obj<TutorialInterface>("TutorialInterface");
		hints.text = Text("Hint", hints.transform, new Vector3(-3, -2.5f, 0));
		hints.clickSound = Clip("click");
		UIButton skip = Button<UIButton>("Skip", hints.transform, new Vector3(2.4f, -4.5f, 0));
		// The Skip button finds its handler by the string OnSkip on hints, so renaming that method
		// breaks the button without a compile error.
		skip.scriptWithMethodToInvoke = hints;
		skip.methodToInvoke = "OnSkip";

		TutorialState tutorial = Step<TutorialState>("Tutorial", m);
		// Each string names a state built below by its Step id, in the order listed here.
		tutorial.states = new[] { "Steering", "Triangle", "Jump", "Booster" };

		TutorialSteeringState steering = Step<TutorialSteeringState>("Steering", m);
		Transform s = steering.transform;
		// Every tutorial step gets the same TutorialInterface, so all of them share one hint text
		// and one Skip button.
		steering.tutorialInterface = hints;
		steering.phoneContainer = Obj("PhoneContainer", s, new Vector3(0, 1, 0)).transform;
		steering.iPhone = Drawn("Phone", steering.phoneContainer).transform;
		// The arrows sit at x -2 and 2, either side of the phone at x 0, all one unit up.
		steering.leftArrowContainer = Obj("LeftArrowContainer", s, new Vector3(-2, 1, 0)).transform;
		steering.leftArrow = Drawn("LeftArrow", steering.leftArrowContainer).transform;
		steering.rightArrowContainer = Obj("RightArrowContainer", s, new Vector3(2, 1, 0)).transform;
		steering.rightArrow = Drawn("RightArrow", steering.rightArrowContainer).transform;

		TutorialTriangleState triangle = Step<TutorialTriangleState>("Triangle", m);
		Transform t = triangle.transform;
		triangle.tutorialInterface = hints;
		triangle.ship = Drawn("Ship", t, new Vector3(0, -1, 0)).transform;
		triangle.triangle = Drawn("Triangle", t, new Vector3(0, 2, 0)).transform;
		triangle.arrow = Drawn("Arrow", t, new Vector3(0, 0.5f, 0)).transform;

		TutorialJumpState jump = Step<TutorialJumpState>("Jump", m);
		Transform j = jump.transform;
		jump.tutorialInterface = hints;
		jump.jump = Drawn("Jump", j, new Vector3(0, 2, 0)).transform;
		jump.triangles = Obj("Triangles", j, new Vector3(0, -1, 0)).transform;
		// The three triangles sit at x -1, 0 and 1 in a row one unit below the origin. The jump is
		// at y 2 and the arrow between them at 0.5.
		jump.triangle1 = Drawn("Triangle1", jump.triangles, new Vector3(-1, 0, 0)).transform;
		jump.triangle2 = Drawn("Triangle2", jump.triangles).transform;
		jump.triangle3 = Drawn("Triangle3", jump.triangles, new Vector3(1, 0, 0)).transform;
		jump.arrow = Drawn("Arrow", j, new Vector3(0, 0.5f, 0)).transform;

		TutorialBoosterState booster = Step<TutorialBoosterState>("Booster", m);
		Transform b = booster.transform;
		booster.tutorialInterface = hints;
		// Two columns at x -1.5 and 1.5 each stack a ship at -1 and an arrow at 0.5. The left
		// column has the booster at 2, and the right ship carries the booster effect as a child.
		booster.ship = Drawn("Ship", b, new Vector3(-1.5f, -1, 0)).transform;
		booster.arrow = Drawn("Arrow", b, new Vector3(-1.5f, 0.5f, 0)).transform;
		booster.booster = Drawn("Booster", b, new Vector3(-1.5f, 2, 0)).transform;
		booster.ship2 = Drawn("Ship2", b, new Vector3(1.5f, -1, 0)).transform;
		booster.arrow2 = Drawn("Arrow2", b, new Vector3(1.5f, 0.5f, 0)).transform;
		booster.boosterEffect = Drawn("BoosterEffect", booster.ship2).transform;

		// Tutorial comes first, then the four steps in the same order as tutorial.states.
		manager.states = new InternalState[] { tutorial, steering, triangle, jump, booster };
	}
}
