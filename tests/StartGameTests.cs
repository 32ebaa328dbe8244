/*
 * Plays the start from the hangar into real game scenes by the player's commands, then checks the
 * screen dump, the log, stats and stored values. Play and RunUntil bring a test to the point where
 * Counted turns true, which the tests treat as the countdown handing the ship over. ClearTrack,
 * Ahead, Wall and Blocks then build the track right in front of the ship, so pickups, jumps and
 * crashes happen at known distances instead of depending on generated chunks. Ship, spawner and
 * game state are looked up through Host.Live on every use, because a restart creates new ones.
 */
using System;
using System.Linq;
using Beltalix;
using UnityEngine;
using Xunit;
using static Commands;

// The start's play scenes, driven by the player's commands from the hangar.
public class StartGameTests
{
	public StartGameTests() => Fresh.Start();

	static void RunUntil(Func<bool> done)
	{
		// At most 600 steps of 0.03 s, about 18 s of game time; on failure the screen dump becomes
		// the assertion message.
		for (int i = 0; i < 600 && !done(); i++) Do("wait 0.03");
		Assert.True(done(), Player.Screen());
	}

	/// <summary>
	/// Single fails unless exactly one is live, so these properties are read only while one game is
	/// running.
	/// </summary>
	static VehicleEntity Ship => Host.Live<VehicleEntity>().Single();
	static ChunkWorldSpawner World => Host.Live<ChunkWorldSpawner>().Single();
	/// <summary>
	/// True only when a game state is live and its startTrianglesContainer is null; before any game
	/// state exists it is false.
	/// </summary>
	static bool Counted => Host.Live<GameInternalState>().FirstOrDefault() is GameInternalState game && game.startTrianglesContainer == null;

	// From the hangar into a game, run until the countdown has handed the ship over.
	static VehicleEntity Play(params string[] menu)
	{
		// Eleven seconds take the boot through splash and loader to the hangar, where the menu
		// commands are then played.
		Program.Start(null);
		Do("wait 11");
		Do(menu);
		Do("tap PLAY");
		RunUntil(() => Counted);
		return Ship;
	}

	// Keeps the track ahead flat: the chunks with walls go and no new ones are laid.
	static void ClearTrack()
	{
		// Disabling the spawner stops new chunks from being laid. Every chunk but id 0 is hidden,
		// with the list taken first so the walk does not depend on whether Hide changes the live
		// set.
		World.enabled = false;
		foreach (WorldChunk chunk in Host.Live<WorldChunk>().Where(c => c.id != 0).ToList()) chunk.Hide();
	}

	// One of the level's track assets laid on the ship's line, metres ahead of it.
	static T Ahead<T>(Transform prefab, float metres) where T : Component
	{
		Transform t = (Transform)UnityEngine.Object.Instantiate(prefab);
		// Parented to the first live chunk and scaled by the tile size like the level's own
		// assets. The position is set after parenting, so it is in world space.
		t.parent = Host.Live<WorldChunk>().First().transform;
		t.localScale = Vector3.one * World.buildInfo.tileSize;
		t.position = Ship.transform.position + Vector3.forward * metres;
		return t.GetComponent<T>();
	}

	// A wall face as a chunk's mesh holds it: two triangles, the line between them passing just above the ship's middle.
	static void Wall(float metres)
	{
		Mesh face = new Mesh();
		// A 2 by 2 quad, x from -1 to 1 and y from 0 to 2, whose two triangles share the diagonal
		// from vertex 0 to vertex 2.
		face.vertices = new[] { new Vector3(-1, 0, 0), new Vector3(-1, 2, 0), new Vector3(1, 2, 0), new Vector3(1, 0, 0) };
		face.triangles = new[] { 0, 1, 2, 0, 2, 3 };
		// Tagged World and left on the default layer, unlike the Obstacle layer in Blocks; the
		// crash test expects it to destroy the ship without an onHit scrape.
		GameObject wall = new GameObject("Wall") { tag = "World" };
		wall.AddComponent<MeshCollider>().sharedMesh = face;
		wall.transform.position = Ship.transform.position + Vector3.forward * metres;
	}

	// A chunk's blocks as its mesh holds them: the top of a block under the ship, the face of a taller one metres ahead.
	static void Blocks(float metres)
	{
		Mesh cubes = new Mesh();
		// Vertices 0 to 3 are the block's top at height 1.5, running from 5 m behind to metres
		// ahead. Vertices 4 and 5 raise a face from 1.5 to 4 at metres.
		cubes.vertices = new[] { new Vector3(-2, 1.5f, -5), new Vector3(-2, 1.5f, metres), new Vector3(2, 1.5f, metres), new Vector3(2, 1.5f, -5), new Vector3(-2, 4, metres), new Vector3(2, 4, metres) };
		cubes.triangles = new[] { 0, 1, 2, 0, 2, 3, 1, 4, 5, 1, 5, 2 };
		GameObject block = new GameObject("Cubes") { tag = "World", layer = LayerMask.NameToLayer("Obstacle") };
		block.AddComponent<MeshCollider>().sharedMesh = cubes;
		// The mesh sits at the ship's position, and the ship is lifted 1.5 onto the top, so it
		// starts the run above ground level.
		block.transform.position = Ship.transform.position;
		Ship.transform.position += Vector3.up * 1.5f;
	}

	[Fact]
	public void PlayCountsDownWithoutInputThenHandsOverSteeringAndTheGameMusic()
	{
		Program.Start(null);
		Do("wait 11", "tap PLAY", "wait 1.5", "tilt -0.5", "wait 0.5");
		string screen = Player.Screen();
		Assert.Contains("scenes: Game, Level_eagle\nstate: Game\ntext: SCORE\ntext: 0\ntext: SPEED", screen);
		// During the countdown the tilt has no effect yet: the ship is still at x 0 and the menu
		// music plays.
		Assert.Contains("music: menu\nship: x 0.0", screen);
		Assert.False(Counted);
		Assert.Null(GameObject.Find("Loader"));

		RunUntil(() => Counted);
		Do("wait 0.3");
		Assert.Contains("music: game", Player.Screen());
		// After the handover the earlier -0.5 tilt has steered the ship past x -1, and the turn
		// sound is playing.
		Assert.True(Ship.transform.position.x < -1);
		Assert.True(GameObject.Find("TurnSound").GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void OrbsScoreFiftyTimesTheCountHeldAndAJumpDeliversThemWithMessagesAndMusic()
	{
		Play();
		ClearTrack();
		Ahead<OrbEntity>(World.orbPrefab, 5);
		Ahead<OrbEntity>(World.orbPrefab, 10);
		// Each orb scores 50 times the count held after picking it up: + 50 at a count of 1, + 100
		// at 2.
		RunUntil(() => Player.Screen().Contains("text: + 50\ntext: 1\n"));
		RunUntil(() => Player.Screen().Contains("text: + 100\ntext: 2\n"));

		Ahead<JumpEntity>(World.jumpPrefab, 8);
		// Jumping with 2 held delivers them for 1100 points, empties the count and switches to the
		// jump music; landing then brings the power music.
		RunUntil(() => Player.Screen().Contains("text: 2 TRIANGLES DELIVERED +1100 POINTS"));
		string screen = Player.Screen();
		Assert.Contains("text: + 1100\ntext: 0\n", screen);
		Assert.Contains("music: jump", screen);
		RunUntil(() => Player.Screen().Contains("text: NICE!"));
		RunUntil(() => Ship.IsOnGround());
		Do("wait 0.1");
		Assert.Contains("music: power", Player.Screen());
		// The game's best delivery is recorded as 2.
		Assert.Equal("2", StatsManager.Instance.GetLast("sessionTrianglesInJump"));

		// A smaller delivery after it leaves the game's best delivery at 2.
		Ahead<OrbEntity>(World.orbPrefab, 5);
		RunUntil(() => Player.Screen().Contains("text: 1\n"));
		Ahead<JumpEntity>(World.jumpPrefab, 5);
		RunUntil(() => Player.Screen().Contains("text: 0\n"));
		Assert.Equal("2", StatsManager.Instance.GetLast("sessionTrianglesInJump"));
	}

	[Fact]
	public void AChosenBoosterIsDeployedFromStockPickedUpAndRun()
	{
		// In the boosters menu one swipe left turns to Radar, which select then stores.
		Play("tap boosters", "wait 1", "swipe left", "wait 1", "tap select", "wait 1");
		// Starting the game takes one booster from the stock of 10.
		Assert.Equal(9, BoosterStoreManager.Instance.stock);
		Booster radar = BoosterManager.Instance.firstActiveBooster;
		Assert.IsType<RadarBooster>(radar);
		// Deployed but idle until its pickup is collected.
		Assert.False(radar.isActive);

		ClearTrack();
		// The pickup must carry the Radar id for the chosen booster to run.
		Ahead<BoosterEntity>(World.boosterPrefab, 6).id = BoosterManager.BoosterID.Radar;
		RunUntil(() => radar.isActive);
		Do("wait 0.1");
		Assert.Contains("text: + 100", Player.Screen());
		Assert.True(GameObject.Find("Booster_Bar").GetComponent<BoosterBar>().bar.gameObject.active);
		// 6.5 s later the radar has ended and its close has finished.
		Do("wait 6.5");
		Assert.False(radar.isActive);
		Assert.Contains("Log: close finished", Host.Log);
	}

	[Fact]
	public void PauseFreezesTheShipContinueResumesItRestartAndQuitLeave()
	{
		VehicleEntity ship = Play();
		ClearTrack();
		Do("tap Pause", "wait 0.3");
		Assert.Contains("state: Pause\nbutton: [Continue]\nbutton: [Restart]\nbutton: [Quit]\nmusic: menu", Player.Screen());
		float z = ship.transform.position.z;
		Do("wait 1");
		// A second of paused time leaves z exactly unchanged.
		Assert.Equal(z, ship.transform.position.z);

		Do("tap Continue", "wait 0.5");
		Assert.Contains("state: Game", Player.Screen());
		// Half a second after Continue the ship has moved more than 5 m.
		Assert.True(ship.transform.position.z > z + 5);
		// Going to the background and back during the game leaves it paused, not running.
		Do("pause", "resume", "wait 0.3");
		Assert.Contains("state: Pause", Player.Screen());

		// Restart loads both scenes again with a new ship.
		Do("tap Restart", "wait 1");
		Assert.Equal(new[] { "Game", "Level_eagle" }, Host.LoadedScenes);
		Assert.NotSame(ship, Ship);
		Do("tap Pause", "wait 0.3", "tap Quit", "wait 2");
		Assert.Contains("menu: hangar", Player.Screen());
	}

	[Fact]
	public void ACrashExplodesShowsTheProgressThenTheGameoverWithTheSessionAndItsRecord()
	{
		Program.Start(null);
		Do("wait 11");
		// GetLast after adding 9 makes those 9 the baseline, so the Progress screen later shows
		// only this game's +1.
		ProgressManager.Add(9);
		ProgressManager.GetLast();
		Do("tap PLAY");
		RunUntil(() => Counted);
		VehicleEntity ship = Ship;
		ClearTrack();
		Ahead<OrbEntity>(World.orbPrefab, 5);
		Ahead<JumpEntity>(World.jumpPrefab, 10);
		// The orb gives one triangle and the jump 10 m ahead delivers it, so the ship leaves the
		// ground and lands.
		RunUntil(() => !ship.IsOnGround());
		RunUntil(() => ship.IsOnGround());
		// The landing schedules the game track in 13 s; the crash just before that asks for the menu track.
		float landed = Time.time;
		while (Time.time < landed + 12) Do("wait 0.5");
		int scrapes = 0;
		GameEventManager.onHit += () => scrapes++;
		Wall(15);
		// The wall destroys the ship head-on without any onHit, and the explosion leaves four
		// ExplodeAndDestroy objects.
		RunUntil(() => !ship.gameObject.active);
		Assert.Equal(0, scrapes);
		Assert.Equal(4, Host.Live<ExplodeAndDestroy>().Count());

		// 9 + 1 triangles pass 10: 3 boosters.
		RunUntil(() => Player.Screen().Contains("state: Progress"));
		Do("wait 0.1");
		string screen = Player.Screen();
		Assert.Contains("music: menu", screen);
		// 10 triangles leave 40 to go to vector's 50. The stock of 13 is the starting 10 plus 3
		// boosters; none was spent, because no booster was chosen.
		Assert.Contains("text: +1 TRIANGLES\ntext: 40 MORE TRIANGLES TO THE NEXT UNLOCK\ntext: +3 BOOSTERS\n", screen);
		Assert.Equal(10, ProgressManager.Get());
		Assert.Equal(13, BoosterStoreManager.Instance.stock);

		Do("wait 3");
		RunUntil(() => Player.Screen().Contains("text: NEW RECORD!"));
		screen = Player.Screen();
		int score = SettingsManager.Instance.GetInt("CurrentScore");
		Assert.Contains("state: Gameover\ntext: GAME OVER\n", screen);
		// The first score is a record, so the best equals the score, and the gotHighscore metric
		// and the leaderboard post both use it.
		Assert.Contains("text: SCORE\ntext: " + score + "\ntext: BEST: " + score, screen);
		Assert.Contains("Log: Metrics MISC: gotHighscore", Host.Log);
		// The session's stats: the one orb, the one jump, a best delivery of 1 and nothing lost.
		Assert.Contains("text: TRIANGLES\ntext: 1\ntext: JUMPS\ntext: 1\ntext: BEST DELIVERY\ntext: 1\ntext: TRIANGLES LOST\ntext: 0\ntext: TOP SPEED", screen);
		Assert.Contains("button: [RESTART]\nbutton: [QUIT]\nbutton: [SHARE]\nbutton: [LEADERBOARD]", screen);
		Assert.Contains("Log: Play Games: score " + score + " to leaderboard eagle", Host.Log);
		Assert.True(score > 600);

		// A second destruction report changes nothing: the game ended once.
		GameEventManager.VehicleDestroyed(ship, Vector3.zero, Vector3.up, Vector3.zero);
		Do("wait 2");
		// One session and still 10 triangles: the second report was ignored.
		Assert.Equal("1", StatsManager.Instance.GetBest("totalSessions"));
		Assert.Equal(10, ProgressManager.Get());
		Assert.Contains("state: Gameover", Player.Screen());

		// A lower score in the next game, counted down to the menu track, is no record.
		// Its ship, on a block and so airborne for the game, crashes into a taller one.
		Do("tap RESTART");
		RunUntil(() => Player.Screen().Contains("music: menu") && Counted);
		ClearTrack();
		// Lifts the ship onto a block's top, with a taller face 200 m ahead.
		Blocks(200);
		Do("wait 1");
		Assert.True(!Ship.IsOnGround() && Ship.transform.position.y > 1);
		RunUntil(() => Player.Screen().Contains("text: GAME OVER"));
		// Four checks 0.3 s apart, each on the command's output plus the screen, find no record
		// message.
		for (int i = 0; i < 4; i++) Assert.DoesNotContain("NEW RECORD", Do("wait 0.3") + Player.Screen());
		// Only the first game logged gotHighscore.
		Assert.Single(Host.Log, line => line.EndsWith("gotHighscore"));
	}

	[Fact]
	public void TheGameoverAsksBeforeARestartWithoutStockThenShareAndQuitWork()
	{
		// Radar is chosen and then the stock is emptied, so the restart has no booster to deploy.
		VehicleEntity ship = Play("tap boosters", "wait 1", "swipe left", "wait 1", "tap select", "wait 1");
		while (BoosterStoreManager.Instance.stock > 0) BoosterStoreManager.Instance.ExpendStock();
		ClearTrack();
		Wall(10);
		RunUntil(() => Player.Screen().Contains("text: GAME OVER"));

		// With a booster chosen and none in stock, RESTART asks first.
		Do("tap RESTART");
		Assert.Equal("Out of boosters", Dialog.title);
		// Answer 0 opens the booster store popup, and cancelling it returns to the same dialog.
		Do("answer 0", "wait 0.5");
		Assert.Contains("popup: BuyBoostersPopup", Player.Screen());
		Do("tap Cancel", "wait 0.5");
		Assert.Equal("Out of boosters", Dialog.title);
		// Answer 1 plays without the booster: it is unset, the stored id is emptied, and a new
		// ship starts.
		Do("answer 1", "wait 1");
		Assert.Equal(BoosterManager.BoosterID.None, BoosterManager.Instance.enabledBoosterID);
		Assert.Equal("", Beltalix.uFuga.Storage.persistent.GetString("CurrentBoosterID"));
		Assert.NotSame(ship, Ship);

		ClearTrack();
		Wall(10);
		RunUntil(() => Player.Screen().Contains("text: GAME OVER"));
		// Sharing waits on the Facebook login. Refusing it closes the wait popup and logs the
		// test's only error.
		Player.Do("tap SHARE");
		Assert.Contains("popup: WaitPopup", Player.Screen());
		Player.Do("answer 0");
		Player.Do("wait 3");
		Assert.DoesNotContain("popup: WaitPopup", Player.Screen());
		Assert.Equal(new[] { "Error: Failed to log in to Facebook" }, Host.Log.Where(l => l.StartsWith("Error:")));
		Player.Do("tap QUIT");
		Player.Do("wait 2");
		Assert.Contains("menu: hangar", Player.Screen());
	}

	[Fact]
	public void TheRecordMessageShowsOnceAGameWhenTheBestIsPassed()
	{
		Program.Start(null);
		Do("wait 11");
		// The first orb's 50 points pass a stored best of 20 for eagle, and the next two orbs pass
		// it again.
		StatsManager.Instance.Set("eagle", 20, StatsManager.TYPE.ABSOLUTE, StatsManager.SORT.HIGH);
		Do("tap PLAY");
		RunUntil(() => Counted);
		ClearTrack();
		Ahead<OrbEntity>(World.orbPrefab, 5);
		Ahead<OrbEntity>(World.orbPrefab, 10);
		Ahead<OrbEntity>(World.orbPrefab, 15);
		RunUntil(() => Player.Screen().Contains("text: NEW RECORD!"));
		Do("wait 0.5");
		// Only one message object is left under MessageManager, so NEW RECORD! was shown once.
		Assert.Single(GameObject.Find("MessageManager").transform.Cast<Transform>());
	}

	[Fact]
	public void EveryShipPlaysWithItsPerk()
	{
		Program.Start(null);
		Do("wait 11");
		// 500 triangles unlock every ship; each swipe left turns to the next ship before PLAY.
		ProgressManager.Add(500);
		ProgressManager.UpdateAllProgression();
		foreach (string id in new[] { "vector", "gambit", "hammer" })
		{
			Do("swipe left", "wait 1", "tap PLAY");
			// Each ship plays on its own level scene, named Level_ followed by its id.
			RunUntil(() => Host.LoadedScenes.Contains("Level_" + id) && Counted);
			ClearTrack();
			// perkEffect is read by reflection from the ship's runtime type, and it starts out
			// hidden.
			Transform perk = (Transform)Ship.GetType().GetField("perkEffect").GetValue(Ship);
			Assert.False(perk.gameObject.active);
			// Vector's perk shows on a jump, the other ships' perks on an orb pickup.
			if (id == "vector") Ahead<JumpEntity>(World.jumpPrefab, 6);
			else Ahead<OrbEntity>(World.orbPrefab, 6);
			// The Hammer reaches further for every pickup, those laid after its start too.
			if (id == "hammer") Assert.All(Host.Live<OrbEntity>(), orb => Assert.Equal(0.5f * 1.45f, orb.GetComponent<SphereCollider>().radius, 3));
			RunUntil(() => perk.gameObject.active);
			// Pause and Quit return to the hangar for the next ship.
			Do("tap Pause", "wait 0.3", "tap Quit", "wait 2");
		}
		Assert.Contains("menu: hangar", Player.Screen());
	}

	[Fact]
	public void HowToPlayRunsTheTutorialStepsByTapAndByTimeAndReturnsToExtras()
	{
		Program.Start(null);
		Do("wait 11", "tap extras", "wait 1", "tap how to play", "wait 2");
		Assert.Contains("scenes: Tutorial\nstate: Steering\ntext: Tilt your phone left and right to steer.\nbutton: [Skip]", Player.Screen());
		// A tap on Hint moves to the next step; the later steps move on by time, and the last one
		// returns to the extras menu.
		Do("tap Hint", "wait 2.5");
		Assert.Contains("state: Triangle\ntext: Pick up triangles on the track.", Player.Screen());
		RunUntil(() => Player.Screen().Contains("state: Jump"));
		RunUntil(() => Player.Screen().Contains("state: Booster"));
		RunUntil(() => Player.Screen().Contains("menu: extras"));

		// A tap just before the step would move on by itself moves it on once.
		Do("wait 1", "tap how to play", "wait 4.3", "tap Hint", "wait 2.5");
		// After the tap just before the timed move, the step is Triangle, one past Steering and
		// not two.
		Assert.Contains("state: Triangle", Player.Screen());
		Do("tap Skip", "wait 2");
		Assert.Contains("scenes: Menu3D\nmenu: hangar", Player.Screen());
	}
}
