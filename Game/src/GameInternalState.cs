/*
 * Runs one play session: a start countdown, per-frame speed, score and difficulty, music that
 * follows the play, and the hand-off to a results state after a crash. Init prepares the HUD and
 * time scale, SetPlayer attaches the vehicle, and Update then drives the countdown and, once it
 * ends, the difficulty ramp. Handlers subscribed to GameEventManager in OnEnable change the shared
 * counters (_orbs, _speed, _score, _canGetScore, _isGameOver). The first vehicle destruction
 * starts OnGameover, which writes stats and metrics and moves the state manager to "Progress" or
 * "Gameover". All track changes go through PlayMusicIn, whose request counter lets a newer request
 * cancel a delayed one.
 */
using UnityEngine;
using System.Collections;

public class GameInternalState : InternalState {
	[System.Serializable()]
	public class Music {
		public string id;
		public AudioClip clip;
		[System.NonSerialized()]
		public AudioSource source;
	}

	/// <summary>
	/// Growth rate of the size difficulty: UpdateDifficulty scales it by 20, so the size timer
	/// rises 0.03 per second and reaches its cap of 1 after about 33 seconds.
	/// </summary>
	private float _diffSizeAdd = 0.0015f;
	private float _diffSizeCurveMod = 1.5f;
	/// <summary>
	/// Growth rate of the density difficulty: scaled by 2, the density timer rises 0.01 per second
	/// and climbs from its start of 0.2 to 1 in about 80 seconds.
	/// </summary>
	private float _diffDensityAdd = 0.005f;
	private float _minDensity = 0.1f;
	private float _maxDensity = 0.6f;
	/// <summary>
	/// Each orb held adds this much, times the vehicle's speedGainMultiplier, to the vehicle's
	/// maximum velocity in Update.
	/// </summary>
	private float _speedPerOrbMod = 5.0f;

	private Color _triangleOutColor = new Color(1, 1, 1, 1);

	private Color _triangleInColor = new Color(255 / 255.0f, 255 / 255.0f, 255 / 255.0f, 1);
	/// <summary>
	/// Update divides this by 4 and by 60, giving about 0.604 cycles per second, so the beat value
	/// sent to the world spawner repeats once every four beats of the track.
	/// </summary>
	private float _musicBPM = 145;

	public SpriteText scoreText;
	public SpriteText scoreHeader;
	public SpriteText speedText;
	public SpriteText speedHeader;
	public SpriteText scoreAddText;
	public SpriteText numTrianglesText;
	public UIButton btnPause;

	public PackedSprite triangle;
	public BoosterWindow boosterWindow;
	public Transform boosterDeployerPrefab;

	public Ray ray;
	public Camera interfaceCamera;
	public LayerMask interfaceMask;

	public Transform explosionInstance;
	public Transform triangleDropInstance;

	/// <summary>
	/// Makes the first Update start the menu track, but only if nothing is already playing on the
	/// "music" channel.
	/// </summary>
	private bool _init = true;
	public ChunkWorldSpawner _worldSpawner;
	/// <summary>
	/// _currentMusic is the id last started, _oldMusic is the id saved on pause and replayed by
	/// TweenIn, and _musicRequest numbers every PlayMusicIn call.
	/// </summary>
	private string _currentMusic = "none";
	private string _oldMusic = string.Empty;
	private int _musicRequest = 0;

	public Transform startTrianglesContainer;
	public Transform[] startTriangles;
	/// <summary>
	/// Index of the last start triangle to hide; HideStartTriangle hides every triangle up to and
	/// including it.
	/// </summary>
	private int _triangleHideNum = 0;

	public Material musicMaterial;
	private AudioSource _musicSource;

	/// <summary>
	/// Overwritten in Init with 2.1 or 0.2 seconds, depending on whether the booster window is
	/// shown.
	/// </summary>
	private float _countDownStartDelay = 1.8f;
	private float _countDownDelay = 0.9f;
	private float _countDownTimer = 0.0f;
	private bool _hasLightBeenTurnedOn = false;
	private int _countDownNum = 3;

	public Music[] music;

	public AudioClip[] pickupSounds;
	public AudioClip[] boosterSounds;
	public AudioClip[] closeCallSounds;
	public AudioClip[] dashSounds;
	public AudioClip[] bumpSounds;
	public AudioClip[] jumpSounds;
	public AudioClip[] landSounds;
	public AudioClip[] largeCrashSounds;
	public AudioClip countdownSignal;
	public AudioClip startSignal;
	public AudioClip lightOn;
	public AudioClip highscoreSound;

	private VehicleEntity _vehicle;
	/// <summary>
	/// Base speed before orb and jump bonuses; it is tweened from 3 to 15 during the countdown and
	/// set to the vehicle's start speed when the race begins.
	/// </summary>
	private float _speed = 70.0f;
	/// <summary>
	/// Cleared on the first vehicle destruction, after which AddScore adds nothing and repeat
	/// destructions skip the crash sequence.
	/// </summary>
	private bool _canGetScore = true;

	private float _score = 0;
	/// <summary>
	/// Orbs held right now; a jump delivers them into _totalProgress, and both jump entry and
	/// landing reset this to zero.
	/// </summary>
	private int _orbs = 0;
	private int _totalProgress = 0;

	private bool _isInJump = false;
	private float _jumpExtraSpeed = 0;
	private float _jumpAirTime = 0.0f;
	private int _totalJumps = 0;

	/// <summary>
	/// Time by which the next bump must arrive to continue the current chain.
	/// </summary>
	private float _bumpTimer = 0.0f;
	
	private float _gameTimer = 0.0f;

	private int _totalBumps = 0;
	private int _totalDashes = 0;

	private int _bumpChain = 0;

	/// <summary>
	/// The bullet, warp, trans warp and orb hoarder flags make those achievements count at most
	/// once per session.
	/// </summary>
	private bool _hasGottenBullet = false;
	private bool _hasGottenWarp = false;
	private bool _hasGottenTransWarp = false;
	private bool _hasGottenFearOfHeights = false;
	private float _fearOfHeightsTime = 0.0f;
	private bool _hasGottenOrbHoarder = false;

	/// <summary>
	/// Makes the start triangles appear only on the first TweenIn, not on returns from the pause
	/// screen.
	/// </summary>
	private bool _isStartup = true;
	private bool _isGameOver = false;

	public FollowCam2D followCam;
	public GameCamera gameCamera;
	/// <summary>
	/// AddScore multiplies every award by both this vehicle multiplier and the booster multiplier.
	/// </summary>
	private float _scoreMultiplier = 1.0f;
	public float boosterScoreMultiplier = 1.0f;

	private float _statGameTime = 0;
	private int _statSpeedTotal = 0;
	private int _statSpeedNum = 0;
	private int _statSpeedMax = 0;
	private int _statsOrbsCollected = 0;

	/// <summary>
	/// Time scale saved in settings, put back on TweenOut and at the end of OnGameover.
	/// </summary>
	private float _orgTimeScale;

	private float _diffSizeTimer = 0.0f;
	private float _diffDensityTimer = 0.2f;

	/// <summary>
	/// Set to 1 on jump entry and reduced by 2 per second while the vehicle is on the ground; while
	/// above zero, UpdateDifficulty lowers the density sent to the spawner.
	/// </summary>
	private float _diffEasy = 0.0f;

	private bool _hasShownRecord = false;
	private float _record = 0;
	private float _boosterCharge = 0.0f;
	
	private BoosterBar _boosterBarBehavior;

	private int _unlockScore = 0;
	private float _lastHitTime = 0;

	public override void Init() {
		Metrics.LogEvent(Metrics.CATEGORY.GAMEPLAY, "startGame_" + BoosterManager.Instance.enabledBoosterID);

		SetupButton(btnPause.transform, "OnPause");

		scoreHeader.Text = Beltalix.LanguageManager.Instance.GetText("hudScoreHeader").ToUpper();
		speedHeader.Text = Beltalix.LanguageManager.Instance.GetText("hudSpeedHeader").ToUpper();

		triangle.SetColor(_triangleOutColor);

		// The time scale setting is created once, seeded with the current Time.timeScale, so later
		// sessions reuse the stored value.
		if (!SettingsManager.Instance.HasSetting("TimeScale")) {
			SettingsManager.Instance.AddSetting("TimeScale", Time.timeScale);
		}

		_orgTimeScale = SettingsManager.Instance.GetFloat("TimeScale");

		Time.timeScale = _orgTimeScale;

		Beltalix.StatsManager.Instance.ResetLast();

		_score = 0;
		scoreText.Text = "0";

		_boosterBarBehavior = (BoosterBar) GameObject.Find("Booster_Bar").GetComponent("BoosterBar");

		_unlockScore = Beltalix.uFuga.Storage.temporary.GetInt("UnlockScore");

		// SetPlayer's speed tween, the vehicle setup and ShowTriangles all read
		// _countDownStartDelay, so it has to be settled here before those run for them to line up
		// with the countdown.
		if (BoosterManager.Instance.enabledBoosterID != BoosterManager.BoosterID.None && BoosterStoreManager.Instance.stock != int.MaxValue) {
			boosterWindow.Startup();
			_countDownStartDelay = 2.1f;
		}
		else {
			boosterWindow.gameObject.SetActiveRecursively(false);
			_countDownStartDelay = 0.2f;
		}

		var fsObj = GameObject.Find("FullScreenNoise");

		if (fsObj != null) {
			var fs = (FullScreenNoise)fsObj.GetComponent("FullScreenNoise");

			if (fs != null) {
				fs.RebuildLater();
			}
		}

		base.Init();
	}

	private void Start() {
		StartCoroutine(FixTriangleText());
	}

	IEnumerator FixTriangleText() {
		yield return 0;
		// Runs one frame after Start and places the orb counter 1.2 units to the left of the
		// triangle icon.
		numTrianglesText.transform.position = triangle.transform.position + new Vector3(-1.2f, 0, 0);
	}

	IEnumerator ShowTriangles() {
		// The triangles stay hidden for the start delay, which is the time before the countdown's
		// first tick can begin.
		startTrianglesContainer.gameObject.SetActiveRecursively(false);
		yield return new WaitForSeconds(_countDownStartDelay);
		startTrianglesContainer.gameObject.SetActiveRecursively(true);
	}

	private void HideStartTriangle(int index) {
		// The hiding is cumulative: index 1 hides triangles 0 and 1, so a skipped call leaves
		// nothing visible behind.
		for (int i = 0; i < startTriangles.Length; i++) {
			if (i <= index) {
				startTriangles[i].gameObject.SetActiveRecursively(false);
			}
		}
	}
	
	/// <summary>
	/// Attaches the vehicle and starts the countdown speed ramp; Update does nothing until this has
	/// run.
	/// </summary>
	public void SetPlayer(Transform player) {
		_vehicle = (VehicleEntity)player.gameObject.GetComponent("VehicleEntity");

		_speed = 3;

		// Speed goes from 3 to 15 over 1.5 s after the start delay; because Update only scores
		// while _speed is above 15, the ramp itself earns no points.
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", _speed,
			"to", 15,
			"time", 1.5f,
			"delay", _countDownStartDelay,
			"easetype", "easeOutSine",
			"onupdate", "OnSpeedTween"
		));

		_vehicle.SetGameState(this);

		_vehicle.SetSpeed(_speed);
		_vehicle.SetCanGetInput(false);

		BoosterManager.Instance.CreateBoosterObjects();

		_vehicle.OnSetup(_countDownStartDelay);

		Metrics.LogEvent(Metrics.CATEGORY.SETUP, "totalGameStarts");
		Metrics.LogEvent(Metrics.CATEGORY.SETUP, "gameStart_" + _vehicle.id);

		// The stored best for this vehicle has to parse as a float; a value of 0 or less later
		// disables the new-record message.
		_record = float.Parse(Beltalix.StatsManager.Instance.GetBest(_vehicle.id));
		_scoreMultiplier = _vehicle.scoreMultiplier;
	}

	private void OnSpeedTween(float newSpeed) {
		_speed = newSpeed;
	}

	public void SetWorldSpawner(ChunkWorldSpawner ws) {
		_worldSpawner = ws;
	}

	private void OnEnable() {
		// Each handler added here is removed in OnDisable; delegates built from the same target
		// and method compare equal, so the removals match these additions.
		GameEventManager.onOrbCollected += new GameEventManager.OrbCollectedHandler(OnOrbCollected);
		GameEventManager.onVehicleDestroyed += new GameEventManager.VehicleDestroyedHandler(OnVehicleDestroyed);

		GameEventManager.onJumpEntered += new GameEventManager.JumpEnteredHandler(OnJumpEntered);
		GameEventManager.onJumpExit += new GameEventManager.JumpExitHandler(OnJumpExit);
		GameEventManager.onBump += new GameEventManager.BumpHandler(OnBump);

		GameEventManager.onDash += new GameEventManager.DashHandler(OnDash);
		GameEventManager.onDynamicCubeDestroyed += new GameEventManager.DynamicCubeDestroyedHandler(OnDynamicCubeDestroyed);

		GameEventManager.onBoosterCollected += new GameEventManager.BoosterCollectedHandler(OnBoosterCollected);

		GameEventManager.onHit += new GameEventManager.HitHandler(OnHit);
	}

	private void OnDisable() {
		GameEventManager.onOrbCollected -= new GameEventManager.OrbCollectedHandler(OnOrbCollected);
		GameEventManager.onVehicleDestroyed -= new GameEventManager.VehicleDestroyedHandler(OnVehicleDestroyed);

		GameEventManager.onJumpEntered -= new GameEventManager.JumpEnteredHandler(OnJumpEntered);
		GameEventManager.onJumpExit -= new GameEventManager.JumpExitHandler(OnJumpExit);
		GameEventManager.onBump -= new GameEventManager.BumpHandler(OnBump);

		GameEventManager.onDash -= new GameEventManager.DashHandler(OnDash);
		GameEventManager.onDynamicCubeDestroyed -= new GameEventManager.DynamicCubeDestroyedHandler(OnDynamicCubeDestroyed);

		GameEventManager.onBoosterCollected -= new GameEventManager.BoosterCollectedHandler(OnBoosterCollected);

		GameEventManager.onHit -= new GameEventManager.HitHandler(OnHit);

		Reset();
	}

	/// <summary>
	/// Entered at the start and after each pause: unpauses the vehicle unless the game is over,
	/// then, one frame later, resumes the track saved by InternalOnPause.
	/// </summary>
	public override IEnumerator TweenIn(float time) {
		scoreAddText.gameObject.SetActiveRecursively(false);

		if (_isStartup) {
			StartCoroutine(ShowTriangles());
			_isStartup = false;
		}

		ResetButton(btnPause);

		if (!_isGameOver && _vehicle != null) {
			_vehicle.SetPaused(false);
		}

		ScreenDimController.Prevent();
		CompleteTweenedIn();

		yield return 0;

		if (_oldMusic != string.Empty) {
			PlayMusicIn(_oldMusic, 0.0f);
		}
	}

	/// <summary>
	/// Pauses the vehicle when leaving the state, such as for the pause screen, and restores the
	/// saved time scale.
	/// </summary>
	public override IEnumerator TweenOut(float time) {
		if (!_isGameOver && _vehicle != null) {
			_vehicle.SetPaused(true);
		}

		Time.timeScale = _orgTimeScale;
		yield return 0;

		CompleteTweenedOut();
	}

	// Update is called once per frame
	void Update() {
		if (_init) {
			if (!AudioManager.Instance.IsSoundPlaying("music")) {
				PlayMusicIn("menu", 0);
			}

			_init = false;
		}

		if (_musicSource != null && _worldSpawner != null) {
			// Example: at 1.0 s of playback this gives 0.604, so beat is 1 - 0.604 * 2 = -0.208;
			// beat falls from 1 to -1 across each cycle.
			float playback = _musicSource.time * (_musicBPM / 4.0f / 60.0f);

			var beat = 1 - Mathf.Repeat(playback, 1.0f) * 2.0f;

			_worldSpawner.SetBeat(beat);
		}

		if (_vehicle == null) {
			return;
		}

		// The countdown runs until _countDownNum reaches 0, and the difficulty ramp only starts
		// after it.
		if (_countDownNum > 0) {
			UpdateCountdown();
		}

		if (!_isGameOver) {
			_gameTimer += Time.deltaTime;

			if (_boosterBarBehavior != null) {
				UpdateBooster();
			}

			if (_countDownNum <= 0) {
				UpdateDifficulty();
			}

			// Example: base speed 20, no jump bonus, 3 held orbs and a gain multiplier of 1 give
			// 20 + 0 + 15 = 35, clamped to the vehicle's maxSpeed.
			float speedChange = (_speedPerOrbMod * _vehicle.speedGainMultiplier) * _orbs;

			_vehicle.SetMaxVelocity(Mathf.Clamp(_speed + _jumpExtraSpeed + speedChange, 0, _vehicle.maxSpeed));

			if (_speed > 15) {
				// Score is added every frame: at that speed of 35 each frame adds 0.035 before
				// multipliers, without the floating "+" text.
				AddScore(((_speed + _jumpExtraSpeed + speedChange) / 1000.0f), false);
			}

			_statGameTime += Time.deltaTime;

			if (_vehicle.GetFakeSpeed() > _statSpeedMax) {
				_statSpeedMax = (int)_vehicle.GetFakeSpeed();
			}

			// Average speed samples come from the base speed once per frame, while the top speed
			// uses the vehicle's displayed speed.
			_statSpeedTotal += (int)_speed;
			_statSpeedNum++;

			if (_isInJump) {
				_jumpAirTime += Time.deltaTime;
			}

			if (!_hasGottenBullet && _vehicle.GetFakeSpeed() >= 749) {
				Beltalix.AchievementManager.Instance.AddTo("wdbullet", 1);
				_hasGottenBullet = true;
			}

			if (!_hasGottenWarp && _vehicle.GetFakeSpeed() >= 999) {
				Beltalix.AchievementManager.Instance.AddTo("wdwarpspeed", 1);
				_hasGottenWarp = true;
			}

			if (!_hasGottenTransWarp && _vehicle.GetFakeSpeed() >= 1499) {
				Beltalix.AchievementManager.Instance.AddTo("wdtranswarpspeed", 1);
				_hasGottenTransWarp = true;
			}
		}

		// The HUD text keeps updating after game over, since it sits outside the _isGameOver
		// block.
		if (speedText != null && _vehicle != null) {
			speedText.Text = string.Empty + Mathf.Round(_vehicle.GetFakeSpeed());
		}

		if (numTrianglesText != null) {
			numTrianglesText.Text = string.Empty + _orbs;
		}
	}

	private void UpdateCountdown() {
		_countDownTimer += Time.deltaTime;

		// The lights sound plays once, 0.2 s into the countdown.
		if (!_hasLightBeenTurnedOn && _countDownTimer > 0.2f) {
			AudioManager.Instance.Play("lights", lightOn);
			_hasLightBeenTurnedOn = true;
		}

		// With a start delay of 0.2 the first tick fires after 1.1 s; resetting the timer to the
		// start delay makes each later tick 0.9 s after the previous one, so the three ticks land
		// near 1.1, 2.0 and 2.9 s.
		if (_countDownTimer > _countDownStartDelay + _countDownDelay) {
			// Ticks 3 and 2 play the countdown signal and hide start triangles; tick 1 plays the
			// start signal, hands control to the player, sets the start speed and removes the
			// triangles.
			if (_countDownNum > 1) {
				AudioManager.Instance.Play("countdown" + _countDownNum, countdownSignal);
				HideStartTriangle(_triangleHideNum);
			}
			else {
				AudioManager.Instance.Play("countdown" + _countDownNum, startSignal);
				_vehicle.SetCanGetInput(true);
				_vehicle.OnStart();

				_speed = _vehicle.startSpeed;
				FollowCam2D.Instance.Boost();

				PlayMusicIn("game", 0.0f);
				Destroy(startTrianglesContainer.gameObject);
			}

			_triangleHideNum++;
			_countDownNum--;
			_countDownTimer = _countDownStartDelay;
		}
	}

	private void UpdateBooster() {
		Booster booster = BoosterManager.Instance.firstActiveBooster;

		if (booster != null) {
			if (booster.isActive) {
				// Charge is set to 1 on pickup and drains by 1/cooldownTime per second while the
				// booster is active; with a cooldown of 5 s it loses 0.2 per second and empties
				// after 5 s.
				_boosterCharge = Mathf.Max(0, _boosterCharge - Time.deltaTime / booster.cooldownTime);
			}
			else {
				// With no active booster the bar shows an empty, charging state.
				_boosterCharge = 0;
			}

			_boosterBarBehavior.isChargingUp = !booster.isActive;
			_boosterBarBehavior.charge = _boosterCharge;
		}
	}

	private void UpdateDifficulty() {
		_diffSizeTimer += Time.deltaTime * _diffSizeAdd * 20;
		_diffSizeTimer = Mathf.Clamp01(_diffSizeTimer);

		// Cubic curve that is flattest at 0.4: a timer of 0 gives 0.372, 0.4 gives 0.5 and 1 gives
		// 0.932.
		float diffSize = (Mathf.Pow(_diffSizeTimer - 0.4f, 3) + 0.25f) * 2.0f;

		_diffDensityTimer += Time.deltaTime * _diffDensityAdd * 2;
		_diffDensityTimer = Mathf.Clamp01(_diffDensityTimer);

		if (_diffEasy > 0) {
			// Example: density timer 0.6 right after a jump with easing 1 gives -0.4, clamped up
			// to 0.2; as easing decays the value climbs back toward the real density.
			var easy = _diffDensityTimer - _diffEasy;
			easy = Mathf.Clamp(easy, 0.2f, 1.0f);

			_worldSpawner.SetDifficulty(easy, diffSize);
		}
		else {
			_worldSpawner.SetDifficulty(_diffDensityTimer, diffSize);
		}

		// Easing only wears off while grounded, so after landing it lasts up to half a second of
		// ground time.
		if (_vehicle.IsOnGround()) {
			_diffEasy -= Time.deltaTime * 2;
		}
	}

	private void OnBoosterCollected(BoosterEntity boosterEntity) {
		// The 100 points are awarded even when PickupBooster returns null, and then no sound,
		// charge or flash follows.
		AddScore(100.0f, true);
		
		var booster = BoosterManager.Instance.PickupBooster(boosterEntity.id);

		if (booster != null) {
			AudioManager.Instance.Play("booster", boosterSounds, boosterEntity.transform.position);

			_boosterCharge = 1.0f;

			var flash = (BoosterFlash)GameObject.Find("Booster_Flash").GetComponent("BoosterFlash");
			flash.Flash(booster.color, 0.4f, 0.9f, 0.5f);

			gameCamera.HitIt(30, 0.2f);
		}
	}

	private void OnOrbCollected(OrbEntity orb) {
		// Orbs touched after the game is over or without a vehicle are ignored.
		if (!_isGameOver && _vehicle != null) {
			var flash = (BoosterFlash)GameObject.Find("Booster_Flash").GetComponent("BoosterFlash");
			flash.Flash(new Color(1, 1, 1, 1), 0.15f, 0.15f, 0.15f);

			_vehicle.OnPickup();

			FollowCam2D.Instance.Boost();

			// Adding Random.value to the sound id makes each call's id different.
			AudioManager.Instance.Play("pickup" + Random.value, pickupSounds, _vehicle.transform);

			_statsOrbsCollected++;

			triangle.SetColor(_triangleInColor);

			// PunchTriangle is started by name so that this call can stop a punch already running
			// before starting a new one.
			StopCoroutine("PunchTriangle");
			StartCoroutine("PunchTriangle");

			gameCamera.HitIt(30, 0.2f);

			_orbs++;
			// The award grows with the orbs held: the first orb gives 50, the second 100, the
			// third 150, so holding three has earned 300 before multipliers.
			AddScore(50 * _orbs, true);

			Beltalix.AchievementManager.Instance.AddTo("wdorbcollector", 1);

			if (_orbs >= 20 && !_hasGottenOrbHoarder) {
				Beltalix.AchievementManager.Instance.AddTo("wdorbhorder", 1);
				_hasGottenOrbHoarder = true;
			}
		}
	}

	private void OnHit() {
		// Camera shakes from hits are limited to one per second.
		if (Time.time - _lastHitTime > 1) {
			gameCamera.HitIt(50, 0.3f);

			_lastHitTime = Time.time;
		}
	}

	IEnumerator PunchTriangle() {
		// Stops any scale tween left on the triangle and waits a frame before punching it to 1.3
		// times its size and back.
		iTween.Stop(triangle.gameObject);

		yield return 0;

		iTween.ScaleTo(triangle.gameObject, iTween.Hash(
			"scale", Vector3.one * 1.3f,
			"time", 0.05f,
			"easetype", "easeOutSine"
		));

		yield return new WaitForSeconds(0.16f);

		iTween.ScaleTo(triangle.gameObject, iTween.Hash(
			"scale", Vector3.one,
			"time", 0.05f,
			"easetype", "easeInSine"
		));
	}

	private void OnBump(BumperEntity bump) {
		AudioManager.Instance.Play("bump" + Random.value, bumpSounds, _vehicle.transform);

		Beltalix.AchievementManager.Instance.AddTo("wdbumper", 1);

		// A bump more than a second after the last one starts a new chain.
		if (Time.time > _bumpTimer) {
			_bumpChain = 0;
		}

		// The chain achievement counts on the third bump of a chain and again on every later bump
		// in the same chain.
		_bumpChain++;
		_bumpTimer = Time.time + 1.0f;

		if (_bumpChain >= 3) {
			Beltalix.AchievementManager.Instance.AddTo("wdbumpchain", 1);
		}

		_totalBumps++;
	}

	private void OnDash() {
		AudioManager.Instance.Play("dash" + Random.value, dashSounds, _vehicle.transform);

		_totalDashes++;
	}

	private void OnJumpEntered(JumpEntity jump) {
		if (!_isGameOver && _vehicle != null) {
			// Turns on the density easing that UpdateDifficulty applies after this jump.
			_diffEasy = 1;

			Beltalix.StatsManager.Instance.Set("sessionTrianglesInJump", _orbs, Beltalix.StatsManager.TYPE.ABSOLUTE, Beltalix.StatsManager.SORT.HIGH);

			StopCoroutine("PunchTriangle");
			StartCoroutine("PunchTriangle");

			_vehicle.OnJump();

			FollowCam2D.Instance.Boost();

			AudioManager.Instance.Play("jump", jumpSounds, _vehicle.transform);

			// Entering a jump while still airborne counts toward the double jump achievement.
			if (_isInJump) {
				Beltalix.AchievementManager.Instance.AddTo("wddoublejump", 1);
			}

			triangle.SetColor(_triangleOutColor);

			_isInJump = true;

			// The +12 to base speed stays for the rest of the run; the +5 jump bonus is cleared on
			// landing.
			_speed += 12.0f;
			_jumpExtraSpeed = 5;

			_totalJumps++;

			// Example: the second jump of the run while holding 4 orbs scores 2 * 100 + 4 * 500 =
			// 2200 before multipliers, and the rounded result is shown in the delivery message.
			int jumpScore = AddScore(_totalJumps * 100 + _orbs * 500, true);

			if (_orbs > 0) {
				_totalProgress += _orbs;

				var deliveryMessage = Beltalix.LanguageManager.Instance.GetText("deliveryMessage");
				deliveryMessage = deliveryMessage.Replace("%numtriangles%", string.Empty + _orbs);

				if (_orbs == 1) {
					deliveryMessage = deliveryMessage.Replace("%triangle%", Beltalix.LanguageManager.Instance.GetText("deliverySingleTriangle").ToUpper());
				}
				else {
					deliveryMessage = deliveryMessage.Replace("%triangle%", Beltalix.LanguageManager.Instance.GetText("deliveryMultipleTriangles").ToUpper());
				}

				deliveryMessage = deliveryMessage.Replace("%score%", Beltalix.LanguageManager.Instance.GetText("deliveryScoreName").ToUpper());
				deliveryMessage = deliveryMessage.Replace("%numscore%", string.Empty + jumpScore);

				MessageManager.Instance.AddMessage(deliveryMessage, 0.75f, null, TextMessage.MODE.START);

				var deliveryMessage2 = string.Empty;

				// Larger deliveries get higher message tiers; above 22 orbs the top one.
				if (_orbs <= 2) {
					deliveryMessage2 = Beltalix.LanguageManager.Instance.GetText("deliveryMessage1").ToUpper();
				}
				else if (_orbs <= 4) {
					deliveryMessage2 = Beltalix.LanguageManager.Instance.GetText("deliveryMessage2").ToUpper();
				}
				else if (_orbs <= 7) {
					deliveryMessage2 = Beltalix.LanguageManager.Instance.GetText("deliveryMessage3").ToUpper();
				}
				else if (_orbs <= 11) {
					deliveryMessage2 = Beltalix.LanguageManager.Instance.GetText("deliveryMessage4").ToUpper();
				}
				else if (_orbs <= 16) {
					deliveryMessage2 = Beltalix.LanguageManager.Instance.GetText("deliveryMessage5").ToUpper();
				}
				else if (_orbs <= 22) {
					deliveryMessage2 = Beltalix.LanguageManager.Instance.GetText("deliveryMessage6").ToUpper();
				}
				else {
					deliveryMessage2 = Beltalix.LanguageManager.Instance.GetText("deliveryMessage7").ToUpper();
				}

				MessageManager.Instance.AddMessage(deliveryMessage2, 0.65f, null, TextMessage.MODE.END);
			}

			// Held orbs count as delivered once the message is built; with none held only the jump
			// score is given.
			_orbs = 0;

			PlayMusicIn("jump", 0.0f);
		}
	}

	private void OnJumpExit() {
		// Landing is only handled after a jump entry that set _isInJump, so a second exit does
		// nothing.
		if (!_isGameOver && _isInJump) {
			_vehicle.OnLand();

			AudioManager.Instance.Play("land", landSounds, _vehicle.transform);

			// Air time is rounded up to whole seconds, so 1.2 s in the air adds 2.
			Beltalix.AchievementManager.Instance.AddTo("wdibelongintheair", Mathf.Ceil(_jumpAirTime));

			_jumpAirTime = 0;

			_isInJump = false;

			// The power track plays at landing, and a regular track is scheduled 13 s later.
			// A newer music request replaces the pending one.
			PlayMusicIn("power", 0.0f);
			PlayMusicIn("game", 13.0f);

			// Orbs picked up while airborne are dropped on landing, since delivery only happens on
			// jump entry.
			_orbs = 0;
			_jumpExtraSpeed = 0;

			FullScreenNoise.Instance.Activate();
			gameCamera.HitIt(100, 0.4f);
		}
	}

	private void OnVehicleDestroyed(VehicleEntity vehicle, Vector3 point, Vector3 normal, Vector3 velocity) {
		gameCamera.HitIt(50, 0.5f);

		// Boosters are shut off on every destruction, while the crash sequence below runs only for
		// the first.
		var active = BoosterManager.Instance.activeBoosters;

		foreach (Booster booster in active) {
			booster.Deactivate();
		}

		if (_canGetScore) {
			Beltalix.AchievementManager.Instance.AddTo("wdcrashtastic", 1);

			// The camera target is moved back by one frame of velocity from the rotator position.
			var pos = vehicle.GetRotatorPosition() - (velocity * (Time.deltaTime * 1));

			followCam.OnDestruction(pos);

			StartCoroutine(ShowExplosionIn(0.05f, point, normal, Vector3.one, true));
			// Random.Range with ints excludes the upper bound, so the offset scale is 1 or 2
			// applied to a vector with components between 0 and 1.
			StartCoroutine(ShowExplosionIn(0.2f, point + new Vector3(Random.value, Random.value, Random.value) * Random.Range(1, 3), normal, Vector3.one * 0.6f, false));
			StartCoroutine(ShowExplosionIn(0.5f, point + new Vector3(Random.value, Random.value, Random.value) * Random.Range(1, 3), normal, Vector3.one * 0.8f, false));
			
			_speed = 0;

			var triangleDrop = (Transform) Instantiate(triangleDropInstance);
			triangleDrop.position = vehicle.transform.position + Vector3.up * 1.2f - vehicle.transform.forward * 1.5f;
			
			// The dropped-triangle effect emits exactly as many particles as orbs held at the
			// crash, none if no orbs were held.
			var emitter = (ParticleEmitter) triangleDrop.GetComponent("ParticleEmitter");
			emitter.minEmission = _orbs;
			emitter.maxEmission = _orbs;

			// Started by name; OnGameover's own _isGameOver check keeps its body from running
			// twice.
			StartCoroutine("OnGameover");
		}
		
		_canGetScore = false;
	}

	private void OnDynamicCubeDestroyed() {
		AddScore(250, true);
	}

	IEnumerator ShowExplosionIn(float pTime, Vector3 pos, Vector3 normal, Vector3 scale, bool playSound) {
		yield return new WaitForSeconds(pTime);

		if (playSound) {
			AudioManager.Instance.Play("crash", largeCrashSounds, pos);
		}

		// The explosion is rotated so its up axis lines up with the surface normal at the crash
		// point.
		Transform explosion = (Transform)Instantiate(explosionInstance, pos, Quaternion.FromToRotation(Vector3.up, normal));
		explosion.localScale = scale;
	}

	private void OnSpeedButton() {
	}

	public bool IsInterfaceInTheWay(Vector3 pos) {
		// True when a ray from the interface camera through the screen point hits something on the
		// interface layers within 100 units.
		ray = interfaceCamera.ScreenPointToRay(pos);

		if (Physics.Raycast(ray, 100, interfaceMask)) {
			return true;
		}

		return false;
	}

	IEnumerator OnGameover() {
		// The body runs once, and _isGameOver is only set after the stats are written, so stats,
		// metrics and progress are recorded a single time.
		if (!_isGameOver) {
			Beltalix.StatsManager.Instance.Set("sessionTime", _statGameTime, Beltalix.StatsManager.TYPE.TIME, Beltalix.StatsManager.SORT.HIGH);
			Beltalix.StatsManager.Instance.Set("sessionPickups", _totalProgress, Beltalix.StatsManager.TYPE.ABSOLUTE, Beltalix.StatsManager.SORT.HIGH);
			Beltalix.StatsManager.Instance.Set("sessionJumps", _totalJumps, Beltalix.StatsManager.TYPE.ABSOLUTE, Beltalix.StatsManager.SORT.HIGH);
			Beltalix.StatsManager.Instance.Set("sessionPickupsAtCrash", _orbs, Beltalix.StatsManager.TYPE.ABSOLUTE, Beltalix.StatsManager.SORT.HIGH);

			Beltalix.StatsManager.Instance.Set("totalTime", _statGameTime, Beltalix.StatsManager.TYPE.TIME, Beltalix.StatsManager.SORT.NONE);
			Beltalix.StatsManager.Instance.Set("topSpeed", _statSpeedMax, Beltalix.StatsManager.TYPE.ABSOLUTE, Beltalix.StatsManager.SORT.HIGH);

			Beltalix.StatsManager.Instance.Set("totalPickups", _totalProgress, Beltalix.StatsManager.TYPE.ABSOLUTE, Beltalix.StatsManager.SORT.NONE);
			Beltalix.StatsManager.Instance.Set("totalJumps", _totalJumps, Beltalix.StatsManager.TYPE.ABSOLUTE, Beltalix.StatsManager.SORT.NONE);

			Beltalix.StatsManager.Instance.Set("totalSessions", 1, Beltalix.StatsManager.TYPE.ABSOLUTE, Beltalix.StatsManager.SORT.NONE);
			
			Beltalix.StatsManager.Instance.Set(_vehicle.id, _score, Beltalix.StatsManager.TYPE.ABSOLUTE, Beltalix.StatsManager.SORT.HIGH);
			
			Metrics.LogEvent(Metrics.CATEGORY.SETUP, "totalCrashes");
			Metrics.LogEvent(Metrics.CATEGORY.SETUP, "crash_" + _vehicle.id);

			// Playtime is logged to the nearest 5 s: 23.4 s becomes 4.68, rounds to 5 and logs 25.
			Metrics.LogEvent(Metrics.CATEGORY.SETUP, "playtime_" + (Mathf.RoundToInt( _statGameTime / 5) * 5));

			Metrics.LogEvent(Metrics.CATEGORY.SETUP, "trisTotalPerGame_" + _statsOrbsCollected);
			Metrics.LogEvent(Metrics.CATEGORY.SETUP, "trisDeliveredPerGame_" + _totalProgress);
			Metrics.LogEvent(Metrics.CATEGORY.SETUP, "trisAtCrash_" + _orbs);
			
			Metrics.LogEvent(Metrics.CATEGORY.SETUP, "jumpsPerGame_" + _totalJumps);
			// Top speed is logged to the nearest 100: 749 becomes 7.49, rounds to 7 and logs 700.
			Metrics.LogEvent(Metrics.CATEGORY.SETUP, "topSpeed_" + (Mathf.RoundToInt(_statSpeedMax / 100f) * 100));

			PlayMusicIn("menu", 0.0f);

			ProgressManager.Add(_totalProgress);
			Beltalix.uFuga.Storage.temporary.Set("LastAddedProgress", _totalProgress, true);

			_isGameOver = true;
			SettingsManager.Instance.AddSetting("CurrentScore", (int)_score);

			yield return new WaitForSeconds(1);

			// Each unlocked achievement message adds 3 s, so two messages delay the state change
			// by 1 + 6 + 0.5 seconds.
			float messageDelay = 0;

			if (Beltalix.uFuga.Storage.temporary.GetBool("EnableAchievements")) {
				var newList = Beltalix.AchievementManager.Instance.GetRecentlyCompletedAchievements();

				foreach (string achid  in newList) {
					var achievement = Beltalix.AchievementManager.Instance.Get(achid);

					string msg = Beltalix.LanguageManager.Instance.GetText("achievementUnlocked");
					msg = msg.Replace("%achievement%", Beltalix.LanguageManager.Instance.GetText(achievement.id));

					MessageManager.Instance.AddMessage(msg.ToUpper(), 1.8f, null, TextMessage.MODE.NORMAL);
					messageDelay += 3.0f;
				}
			}

			yield return new WaitForSeconds(messageDelay + 0.5f);

			Time.timeScale = _orgTimeScale;

			// The choice uses orbs collected, not delivered, so a run with pickups but no delivery
			// still goes to Progress.
			if (_statsOrbsCollected > 0) {
				_manager.GotoInternalState("Progress");
			}
			else {
				_manager.GotoInternalState("Gameover");
			}
		}

		yield return 0;
	}

	private void ShowScoreAdd(float score) {
		// Restarting the hide timer by name makes the popup stay up for 2 s after the latest
		// award, and the scale tween makes it pop in from zero each time.
		StopCoroutine("InternalShowScore");

		scoreAddText.transform.localScale = Vector3.zero;

		iTween.Stop(scoreAddText.gameObject);
		iTween.ScaleTo(scoreAddText.gameObject, iTween.Hash(
			"scale", Vector3.one,
			"time", 0.1f,
			"easetype", "easeOutBack"
		));

		scoreAddText.Text = "+ " + Mathf.RoundToInt(score);

		scoreAddText.gameObject.SetActiveRecursively(true);

		StartCoroutine("InternalShowScore");
	}

	IEnumerator InternalShowScore() {
		yield return new WaitForSeconds(2.0f);

		scoreAddText.gameObject.SetActiveRecursively(false);
	}

	private void OnApplicationPause(bool pause) {
		// Runs when the app is resumed (pause is false), and opens the pause screen at that point.
		if (!pause) {
			OnPause();
		}
	}

	private void OnPause() {
		if (!_isGameOver) {
			StartCoroutine(InternalOnPause());
		}
	}

	IEnumerator InternalOnPause() {
		// The current track is saved so that TweenIn can resume it on returning from the pause
		// screen.
		_oldMusic = _currentMusic;

		PlayMusicIn("menu", 0);

		yield return new WaitForSeconds(0.2f);

		_manager.GotoInternalState("Pause");
	}

	/// <summary>
	/// Returns the rounded points actually added after both multipliers, or 0 once scoring is off.
	/// </summary>
	private int AddScore(float score, bool showScoreAdd) {
		if (_canGetScore) {
			var totalScore = score * _scoreMultiplier * boosterScoreMultiplier;

			_score += totalScore;
			scoreText.Text = Mathf.RoundToInt(_score).ToString();

			if (showScoreAdd) {
				ShowScoreAdd(totalScore);
			}

			// The record message shows at most once per session and only when a previous best
			// above zero exists.
			if (!_hasShownRecord && _record > 0 && _score > _record) {
				var recordMessage = Beltalix.LanguageManager.Instance.GetText("recordMessage").ToUpper();
				MessageManager.Instance.AddMessage(recordMessage, 0.8f, highscoreSound, TextMessage.MODE.NORMAL);
				_hasShownRecord = true;
			}

			return Mathf.RoundToInt(totalScore);
		}

		return 0;
	}

	private void PlayMusicIn(string pID, float time) {
		// With the listener muted no request is made, so _currentMusic keeps its old value.
		if (AudioListener.volume == 0.0f) {
			return;
		}

		StopCoroutine("InternalPlayMusicIn");
		// Each call takes a new request number; InternalPlayMusicIn compares it with the latest
		// one when its wait is over.
		StartCoroutine(InternalPlayMusicIn(time, pID, ++_musicRequest));
	}

	public IEnumerator InternalPlayMusicIn(float time, string pID, int request) {
		yield return new WaitForSeconds(time);

		// A change that waited is dropped when a newer request came in meanwhile.
		if (time > 0.0f && request != _musicRequest) {
			// Example: landing requests power (n) and game in 13 s (n+1); a jump 5 s later
			// requests jump (n+2), so at 13 s request n+1 no longer matches and is dropped, while
			// requests with no wait are never dropped.
			yield break;
		}

		if (_currentMusic != pID) {
			var oldSource = AudioManager.Instance.GetAudioSource("music");
			var playtime = 0.0f;

			if (oldSource != null) {
				// The new track starts at the old track's playback time, which keeps the beat
				// position steady across changes.
				playtime = oldSource.time;
			}

			AudioManager.Instance.Stop("music");
			yield return 0;

			// If no entry matches the id, the music stays stopped and _currentMusic keeps the
			// previous id.
			foreach (Music m in music) {
				if (m.id == pID) {
					AudioManager.Instance.PlayMusic("music", m.clip);
					_musicSource = AudioManager.Instance.GetAudioSource("music");
					_musicSource.time = playtime;

					_currentMusic = pID;
					break;
				}
			}
		}
	}

	private void OnDestroy() {
		Reset();
	}

	private void OnApplicationQuit() {
		Reset();
	}

	/// <summary>
	/// Runs on disable, destroy and quit, and sets the music material's _Blend value to 0.
	/// </summary>
	private void Reset() {
		musicMaterial.SetFloat("_Blend", 0);
	}
}
