// The boot scenes (Startup, Loader, AutoQuality) and the 3D menu, built as the editor holds them: one ortho camera
// shows 6.7 x 10 units round its scene's origin; a menu state moved off by its pathStart (20, 0, 0) is out of view.
using UnityEngine;
using Beltalix;

public static partial class Scenes
{
	/// <summary>
	/// Version is handed to Startup when the Startup scene is built.
	/// </summary>
	public const string Version = "1.0";
	public const string TouchLayer = "Touch";

	/// <summary>
	/// AchievementIds and AchievementMax are read together by index. The BuildStartup loop walks
	/// AchievementIds, so AchievementMax needs an entry at every index; for example, index 4 gets a
	/// max of 1000.
	/// </summary>
	static readonly string[] AchievementIds = { "wdwelcomeback", "wdbullet", "wdwarpspeed", "wdtranswarpspeed", "wdorbcollector", "wdorbhorder", "wdbumper", "wdbumpchain", "wddoublejump", "wdibelongintheair", "wdcrashtastic" };
	static readonly float[] AchievementMax = { 10, 1, 1, 1, 1000, 1, 100, 1, 1, 60, 100 };

	// The unlock path: the first ship and the first booster are free.
	static readonly (string id, BoosterManager.BoosterID booster, int triangles)[] ProgressPath =
	{
		("eagle", BoosterManager.BoosterID.None, 0), ("radar", BoosterManager.BoosterID.Radar, 0),
		("vector", BoosterManager.BoosterID.None, 50), ("slowdown", BoosterManager.BoosterID.Slowdown, 100),
		("gambit", BoosterManager.BoosterID.None, 200), ("tinyship", BoosterManager.BoosterID.TinyShip, 300),
		("hammer", BoosterManager.BoosterID.None, 500)
	};

	static partial void RegisterMenuScenes()
	{
		Host.RegisterScene("Startup", BuildStartup);
		Host.RegisterScene("Loader", BuildLoader);
		// The quality test, with the frame rate it reads on the screen.
		Host.RegisterScene("AutoQuality", () => Obj<AutoQuality>("AutoQuality").gameObject.AddComponent<FPSHud>());
		Host.RegisterScene("Menu3D", BuildMenu);
	}

	static void BuildStartup()
	{
		// Startup builds the same noise plane as the game but without DisableInLowQuality, so the
		// splash noise has no quality check.
		Cam("SplashCamera", new Vector3(0, 0, -10), true, 5, 0, "MainCamera").gameObject.AddComponent<AudioListener>();
		GameObject noise = Drawn("FullScreenNoise", null, new Vector3(0, 0, -9));
		noise.transform.localScale = new Vector3(1, 10, 1);
		noise.AddComponent<FullScreenNoise>();
		// All three splash planes come from the SplashPlane helper: a start, an end and an
		// overlay.
		SplashScreen splash = Obj<SplashScreen>("SplashScreen");
		splash.startPlane = SplashPlane("StartPlane", splash.transform);
		splash.endPlane = SplashPlane("EndPlane", splash.transform);
		splash.overlay = SplashPlane("Overlay", splash.transform);

		GameObject go = Obj("Startup");
		Startup startup = go.AddComponent<Startup>();
		startup.platform = ProgramEdition.PLATFORMS.ANDROID;
		startup.version = Version;
		// Ships() runs again here, separately from the call made when the game scenes are
		// registered.
		startup.ships = Ships();
		startup.achievementsCreator = go.AddComponent<AchievementCreator>();
		startup.achievementsCreator.achievements = new Achievement[AchievementIds.Length];
		for (int i = 0; i < AchievementIds.Length; i++) startup.achievementsCreator.achievements[i] = new Achievement { id = AchievementIds[i], max = AchievementMax[i] };
		startup.leaderboardsCreator = go.AddComponent<LeaderboardCreator>();
		// There is one leaderboard per entry in ShipIds, each using the ship id as its id.
		startup.leaderboardsCreator.leaderboards = System.Array.ConvertAll(ShipIds, id => new Leaderboard { id = id });
		ProgressCreator progress = go.AddComponent<ProgressCreator>();
		progress.moreBoostersEvery = 10;
		progress.numBoostersEvery = 3;
		progress.itemMaterial = BlankMaterial();
		// Each ProgressPath entry becomes a ProgressItem with its id, booster and triangle count,
		// in path order, with a blank image.
		progress.progressItems = System.Array.ConvertAll(ProgressPath, p => new ProgressItem { id = p.id, booster = p.booster, triangles = p.triangles, image = BlankTexture() });
		go.AddComponent<ChartboostCreator>().items = new[] { new ChartboostCreator.ChartboostItem { platform = ProgramEdition.PLATFORMS.ANDROID, id = "YOUR_CHARTBOOST_APP_ID", signature = "YOUR_CHARTBOOST_APP_SIGNATURE", idDebug = "YOUR_CHARTBOOST_DEV_APP_ID", signatureDebug = "YOUR_CHARTBOOST_DEV_APP_SIGNATURE" } };
		Obj<MetricsUtil>("MetricsUtil");
	}

	// The popup that buys boosters, as the menu and the game hold it.
	static BuyBoostersPopup BuyPopup()
	{
		BuyBoostersPopup buy = Popup<BuyBoostersPopup>("BuyBoostersPopup");
		// The three buttons step down 0.8 apart inside the popup's window: Pack at -1.5, Infinite
		// at -2.3, Cancel at -3.1. The menu and the game each call this, so each builds its own
		// popup.
		buy.btnPack = WB("Pack", buy.window, -1.5f);
		buy.btnInfinite = WB("Infinite", buy.window, -2.3f);
		buy.btnCancel = WB("Cancel", buy.window, -3.1f);
		return buy;
	}

	static SplashPlane SplashPlane(string name, Transform parent)
	{
		SplashPlane plane = Obj<SplashPlane>(name, parent);
		plane.shader = BlankShader;
		// Each plane gets two textures of different sizes, 768 by 1024 and 640 by 960.
		plane.textures = new[] { new Texture2D(768, 1024), new Texture2D(640, 960) };
		return plane;
	}

	// Under one root named "Loader", away from the other scenes, seen by its own camera drawn on top.
	static void BuildLoader()
	{
		Loader loader = Obj<Loader>("Loader", null, new Vector3(0, 100, 0));
		loader.cam = Cam("LoaderCamera", new Vector3(0, 100, -10), true, 5, 10);
		loader.cam.gameObject.AddComponent<AudioListener>();
		// The camera is created at the root's height of 100 and then parented to it, so it sits
		// under the Loader root with the tip text.
		loader.cam.transform.parent = loader.transform;
		loader.tipText = Text("Tip", loader.transform, new Vector3(-3, -3, 0));
		loader.tipText.characterSize = 0.25f;
	}

	static void BuildMenu()
	{
		Camera cam = Cam("MenuCamera", new Vector3(0, 0, -10), true, 5, 0, "MainCamera");
		cam.gameObject.AddComponent<AudioListener>();
		cam.gameObject.AddComponent<Vignetting>();

		// Popups first: a popup's buttons are found before those of the screen it covers.
		Popup wait = Popup<Popup>("WaitPopup");
		BuyBoostersPopup buy = BuyPopup();
		InfoPopup info = Popup<InfoPopup>("InfoPopup");
		// The info window holds the name and description at the top, the image at x 1.5 and the
		// meters group at x -1.5, with Unlock and Return at the bottom.
		Transform w = info.window;
		info.boosterPopup = buy;
		info.waitPopup = wait;
		info.nameText = Text("Name", w, new Vector3(0, 3.2f, 0));
		info.descriptionText = Text("Description", w, new Vector3(0, 2.6f, 0));
		info.imageContainer = Obj("Image", w, new Vector3(1.5f, 1, 0)).transform;
		info.meters = Obj("Meters", w, new Vector3(-1.5f, 0.5f, 0));
		Transform m = info.meters.transform;
		info.speedText = Text("SpeedText", m, new Vector3(0, 0.8f, 0));
		// Each meter sits 1.2 right of its label, and the three rows step down 0.6 from y 0.8
		// inside Meters.
		info.speedMeter = Drawn("SpeedMeter", m, new Vector3(1.2f, 0.8f, 0)).transform;
		info.handlingText = Text("HandlingText", m, new Vector3(0, 0.2f, 0));
		info.handlingMeter = Drawn("HandlingMeter", m, new Vector3(1.2f, 0.2f, 0)).transform;
		info.scoreText = Text("ScoreText", m, new Vector3(0, -0.4f, 0));
		info.scoreMeter = Drawn("ScoreMeter", m, new Vector3(1.2f, -0.4f, 0)).transform;
		info.btnUnlock = WB("Unlock", w, -2);
		info.btnReturn = WB("Return", w, -3);

		// These four assets are made once per menu load and shared. The line and button go to
		// extras, stats, about and options, the effect to boosters and progress, and the view to
		// progress, stats and about.
		Transform line = Asset("Line"), button = Host.Prefab("WindowButton").transform, effect = Asset("UnlockEffect"), view = Asset("RenderTexture");
		// The window button asset gets its click sound and WindowButton here. The buttons that WB
		// builds get their sound set separately.
		button.gameObject.AddComponent<UILanravexButton>().clickSound = Clip("click");
		button.gameObject.AddComponent<WindowButton>();
		// The states below are created under this root, and the manager is fetched back from it at
		// the end.
		Transform root = Obj<Menu3DManager>("Menu3D").transform;

		Hangar3D h = State<Hangar3D>("hangar", root);
		h.wheel = Wheel("ShipWheel", h.transform, cam);
		h.shipEntityPrefab = Asset("ShipImage");
		h.shipName = Text("ShipName", h.transform, new Vector3(0, 2.8f, 0));
		h.infoPopup = info;
		// The hangar buttons step down from -1.5 to -4.4, about 0.7 apart, below the wheel at y
		// 0.8.
		h.btnPlay = WB("Play", h.transform, -1.5f);
		h.btnBoosters = WB("Boosters", h.transform, -2.3f);
		h.btnProgress = WB("Progress", h.transform, -3.0f);
		h.btnExtras = WB("Extras", h.transform, -3.7f);
		h.btnOptions = WB("Options", h.transform, -4.4f);

		Boosters3D b = State<Boosters3D>("boosters", root);
		Transform bt = b.transform;
		b.header = Header(bt);
		b.infoPopup = info;
		b.purchasePopup = buy;
		b.wheel = Wheel("BoosterWheel", bt, cam);
		b.boosterEntityPrefab = Asset("BoosterImage");
		b.noBoosterTexture = BlankTexture();
		b.boosterName = Text("BoosterName", bt, new Vector3(0, 2.8f, 0));
		b.boosterStockText = Text("StockText", bt, new Vector3(-1.5f, -1, 0));
		b.boosterStock = Text("Stock", bt, new Vector3(1.5f, -1, 0));
		b.infinitySymbol = Drawn("Infinity", bt, new Vector3(0, -1.5f, 0));
		b.infinityText = Text("InfinityText", b.infinitySymbol.transform, Vector3.zero);
		b.btnGetMore = WB("GetMore", bt, -2.2f);
		b.btnInfo = WB("Info", bt, -3.0f);
		b.btnReturn = WB("Return", bt, -4.3f);
		b.getMoreButtonGameObject = b.btnGetMore.gameObject;
		b.infoButtonGameObject = b.btnInfo.gameObject;
		b.returnButtonGameObject = b.btnReturn.gameObject;
		b.blinkShader = new Shader("Blink");
		b.unlockSound = Clip("unlock");
		b.unlockEffect = effect;

		Progress3D p = State<Progress3D>("progress", root);
		Transform pt = p.transform;
		p.header = Header(pt);
		p.popup = info;
		p.boosterPopup = buy;
		p.waitPopup = wait;
		p.btnReturn = WB("Return", pt, -4.3f);
		// Entries lives inside Table at (-2, 0.5), so the dragger moves Entries while Table keeps
		// the starting offset.
		p.entryContainer = Obj("Entries", Obj("Table", pt, new Vector3(-2, 0.5f, 0)).transform).transform;
		p.entryPrefab = ProgressEntry();
		// vertical false locks y, so the table scrolls sideways and snaps every 2 units in x.
		p.dragger = Dragger(pt, cam, p.entryContainer, false, new Vector3(0, 0, 2), new Vector3(6.6f, 6, 0.1f));
		p.dragger.snapSpacing = new Vector2(2, 0);
		p.unlockSound = Clip("unlocked");
		p.unlockEffect = effect;
		p.triangleText = Text("TriangleCount", pt, new Vector3(0.5f, 3.4f, 0));
		p.triangleText.characterSize = 0.3f;
		p.triangle = Drawn("Triangle", pt).transform;
		p.renderTexture = view;

		Extras3D e = State<Extras3D>("extras", root);
		e.header = Header(e.transform);
		e.windowContainer = Obj("Window", e.transform, new Vector3(0, 3.4f, 0)).transform;
		e.windowLine = line;
		e.windowButton = button;
		e.btnReturn = WB("Return", e.transform, -4.3f);
		e.popup = wait;

		Stats3D s = State<Stats3D>("stats", root);
		Transform st = s.transform;
		s.header = Header(st);
		s.windowLine = line;
		s.windowButton = button;
		s.btnReturn = WB("Return", st, -4.6f);
		s.statsPostPrefab = StatsPost();
		// Stats rows go in Rows under List at y 3.4. The drag area is centred 0.5 below the origin
		// and is 8 tall, most of the 10-unit view.
		s.container = Obj("Rows", Obj("List", st, new Vector3(0, 3.4f, 0)).transform).transform;
		s.dragger = Dragger(st, cam, s.container, true, new Vector3(0, -0.5f, 2), new Vector3(6.6f, 8, 0.1f));
		s.popup = wait;
		s.renderTexture = view;

		About3D a = State<About3D>("about", root);
		Transform at = a.transform;
		a.header = Header(at);
		a.windowLine = line;
		a.windowButton = button;
		a.btnSGNFacebook = Button<UILanravexButton>("Facebook", at, new Vector3(-1.2f, -3.4f, 0));
		a.btnSGNTwitter = Button<UILanravexButton>("Twitter", at, new Vector3(1.2f, -3.4f, 0));
		a.renderPlane = Drawn("RenderPlane", at);
		a.btnReturn = WB("Return", at, -4.3f);
		// The as cast gives null when nothing loads or the asset is not a TextAsset.
		a.creditText = Resources.Load("Credits") as TextAsset; // the text asset Resources/Credits.txt
		Transform credits = Obj("Credits", Obj("CreditsView", at, new Vector3(-3, 3.4f, 0)).transform).transform;
		a.creditsSpriteText = Text("CreditsText", credits, Vector3.zero);
		a.creditsSpriteText.characterSize = 0.25f;
		// The credits text starts at (-3, 3.4) inside Credits, which the vertical dragger moves
		// over a 6.6-by-7 area centred 0.5 up.
		a.dragger = Dragger(at, cam, credits, true, new Vector3(0, 0.5f, 2), new Vector3(6.6f, 7, 0.1f));
		a.popup = wait;
		a.renderTexture = view;

		Options3D o = State<Options3D>("options", root);
		o.header = Header(o.transform);
		o.window = Obj("Window", o.transform, new Vector3(0, 3.4f, 0)).transform;
		o.windowLine = line;
		o.windowButton = button;
		o.btnReturn = WB("Return", o.transform, -4.3f);
		o.popup = wait;

		// Menu3DManager is fetched back from the root to receive the seven states, hangar first.
		root.GetComponent<Menu3DManager>().states = new Menu3DState[] { h, b, p, e, s, a, o };
	}

	static T State<T>(string id, Transform root) where T : Menu3DState
	{
		// The id doubles as the object name, the same pattern Step follows in the game scenes.
		T state = Obj<T>(id, root);
		state.id = id;
		return state;
	}

	static Header3D Header(Transform state)
	{
		// Every menu header sits at y 4.3, 0.7 below the top edge.
		Header3D header = Obj<Header3D>("Header", state, new Vector3(0, 4.3f, 0));
		header.gameObject.AddComponent<SpriteText>();
		return header;
	}

	static WindowButton WB(string name, Transform parent, float y)
	{
		WindowButton wb = WindowButton(name, parent, new Vector3(0, y, 0));
		// WB relies on WindowButton returning an object that has a UILanravexButton. Without one,
		// GetComponent returns null and setting clickSound throws.
		wb.GetComponent<UILanravexButton>().clickSound = Clip("click");
		return wb;
	}

	// A drawn asset outside every scene.
	static Transform Asset(string name, Vector3 position = default)
	{
		GameObject go = Host.Prefab(name);
		// Each asset gets a renderer with a blank material and an empty MeshFilter. Its position
		// defaults to the origin.
		go.AddComponent<MeshRenderer>().material = BlankMaterial();
		go.AddComponent<MeshFilter>();
		go.transform.localPosition = position;
		return go.transform;
	}

	// A dimmed backdrop and a window that slides in, in front of the menu.
	static T Popup<T>(string name) where T : Popup
	{
		// The popup root sits at z -1, in front of screens at 0, and its fade lies 0.5 behind the
		// root.
		T popup = Obj<T>(name, null, new Vector3(0, 0, -1));
		popup.blackFade = Drawn("Fade", popup.transform, new Vector3(0, 0, 0.5f));
		popup.clickblocker = Obj("ClickBlocker", popup.transform);
		popup.window = Obj("Window", popup.transform).transform;
		return popup;
	}

	// A wheel turned by swipes over the box behind it, its entries round it at radius 1.5.
	static Wheel Wheel(string name, Transform state, Camera cam)
	{
		// The wheel and its touch box share y 0.8. The box is 6.6 wide, just inside the 6.7-unit
		// view, 3 tall and at z 2, behind the wheel. The lock is lifted 0.6 and brought 0.5 toward
		// the camera.
		Wheel wheel = Obj<Wheel>(name, state, new Vector3(0, 0.8f, 0));
		wheel.radius = 1.5f;
		wheel.rayCam = cam;
		wheel.layerMask = Mask(TouchLayer);
		wheel.lockPrefab = Asset("Lock", new Vector3(0, 0.6f, -0.5f));
		TouchArea(name + "Touch", state, new Vector3(0, 0.8f, 2), new Vector3(6.6f, 3, 0.1f), TouchLayer);
		return wheel;
	}

	static IOSDragger Dragger(Transform state, Camera cam, Transform container, bool vertical, Vector3 area, Vector3 size)
	{
		IOSDragger dragger = Obj<IOSDragger>("Dragger", state);
		dragger.rayCam = cam;
		dragger.layerMask = Mask(TouchLayer);
		dragger.dragContainer = container;
		dragger.lockX = vertical;
		// vertical true locks x and frees y, and false does the reverse, so exactly one axis
		// moves.
		dragger.lockY = !vertical;
		dragger.clickSound = Clip("dragClick");
		// Each dragger gets its own DragArea on the touch layer, the same layer its mask is built
		// from.
		TouchArea("DragArea", state, area, size, TouchLayer);
		return dragger;
	}

	static Transform ProgressEntry()
	{
		ProgressTableEntry entry = Host.Prefab("ProgressEntry").AddComponent<ProgressTableEntry>();
		Transform t = entry.transform;
		// Locked and Unlocked share one spot 0.2 in front, and the glow lies 0.1 behind. Below
		// them come the bar, count, Info and Buy, down to y -2.2.
		entry.locked = Drawn("Locked", t, new Vector3(0, 0.3f, -0.2f));
		entry.unlocked = Drawn("Unlocked", t, new Vector3(0, 0.3f, -0.2f));
		entry.glow = Drawn("Glow", t, new Vector3(0, 0, 0.1f));
		entry.imageContainer = Obj("Image", t).transform;
		entry.progressBar = Drawn("ProgressBar", t, new Vector3(0, -0.7f, 0)).transform;
		entry.trianglesText = Text("Triangles", t, new Vector3(0, -1.1f, 0));
		entry.btnInfo = Button<UILanravexButton>("Info", t, new Vector3(0, -1.6f, 0));
		entry.btnBuy = Button<UILanravexButton>("Buy", t, new Vector3(0, -2.2f, 0));
		return t;
	}

	static Transform StatsPost()
	{
		StatsPost post = Host.Prefab("StatsPost").AddComponent<StatsPost>();
		// The menu's Stats3D and the game-over list each build a row with this layout: name at x
		// -3.1, value at 2.4 and record mark at 3.
		post.nameText = Text("Name", post.transform, new Vector3(-3.1f, 0, 0));
		post.valueText = Text("Value", post.transform, new Vector3(2.4f, 0, 0));
		post.record = Drawn("Record", post.transform, new Vector3(3, 0, 0));
		return post.transform;
	}
}
