/*
 * Boots the start through splash and loader into the hangar and drives the menus by the player's
 * commands, checking the screen dump, the log and stored values. Boot starts from the host's prefs
 * file and waits eleven seconds. Restart runs Fresh.Restart first, which keeps stored data, so a
 * second Boot shows what the first run stored.
 */
using System.Linq;
using Beltalix;
using Beltalix.uFuga;
using UnityEngine;
using Xunit;
using static Commands;

// The start's boot and menu scenes, driven by the player's commands.
public class StartMenuTests
{
	public StartMenuTests() => Fresh.Start();

	static string Boot()
	{
		Program.Start(Host.PlayerPrefsFile);
		Do("wait 11");
		return Player.Screen();
	}

	static string Restart()
	{
		Fresh.Restart();
		return Boot();
	}


	[Fact]
	public void BootReachesTheHangarAfterSplashAndLoaderWithTheQualityTestOnlyOnTheFirstRun()
	{
		// The first run loads only Menu3D, runs the quality test and stores that it has been done.
		string screen = Boot();
		Assert.Equal(new[] { "Menu3D" }, Host.LoadedScenes);
		Assert.Contains("menu: hangar\ntext: EAGLE\nbutton: [PLAY]", screen);
		Assert.Contains("Log: Loading AutoQuality", Host.Log);
		Assert.True(Storage.persistent.GetBool("hasTestedQuality"));

		// A second start skips the quality test, goes through Startup and Loader, removes the
		// loader and reports no crash.
		screen = Restart();
		Assert.Equal(new[] { "Startup", "Loader", "Menu3D" }, Host.LoadedScenes);
		Assert.Contains("menu: hangar", screen);
		Assert.DoesNotContain("Loading AutoQuality", string.Join("\n", Host.Log));
		Assert.Null(GameObject.Find("Loader"));
		Assert.DoesNotContain(Host.Log, line => line.Contains("crashed_android"));

		// Sent to the background and ended there without a quit: the next start reports a crash.
		Do("pause");
		Fresh.Restart(quit: false);
		Boot();
		Assert.Contains("Log: Metrics ENGAGEMENT: crashed_android_Unknown", Host.Log);
	}

	[Fact]
	public void AFirstStartAtALowFrameRateStoresALowerQuality()
	{
		Program.Start(null);
		// Eleven seconds at 0.1 s a frame, that is 10 fps, make the first-run test store Simple.
		Host.Run(11, 0.1f);
		Assert.Contains("menu: hangar", Player.Screen());
		Assert.Equal((int)QualityLevel.Simple, Storage.settings.GetInt("Quality"));
	}

	[Fact]
	public void ABoosterTurnedToOnTheWheelAndSelectedIsStored()
	{
		Boot();
		Do("tap boosters", "wait 1", "swipe left", "wait 1");
		Assert.Contains("text: RADAR", Player.Screen());
		Do("tap select", "wait 1");
		Assert.Contains("menu: hangar", Player.Screen());
		// The selected booster is stored by its name, Radar.
		Assert.Equal("Radar", Storage.persistent.GetString("CurrentBoosterID"));
		Assert.Equal(BoosterManager.BoosterID.Radar, BoosterManager.Instance.enabledBoosterID);

		// With none in stock, play asks first; "Play anyway" plays without the booster.
		while (BoosterStoreManager.Instance.stock > 0) BoosterStoreManager.Instance.ExpendStock();
		Do("tap PLAY");
		Assert.Equal("Out of boosters", Dialog.title);
		// Answer 1 is Play anyway: both game scenes load and no booster is enabled.
		Do("answer 1", "wait 2");
		Assert.Equal(new[] { "Game", "Level_eagle" }, Host.LoadedScenes);
		Assert.Equal(BoosterManager.BoosterID.None, BoosterManager.Instance.enabledBoosterID);
	}

	[Fact]
	public void ALockedItemsUnlockIsAnsweredUnpaidAndStaysLocked()
	{
		Boot();
		// One swipe left on the progress wheel reaches vector, and Buy goes to the default store,
		// which refuses the purchase.
		Do("tap progress", "wait 1", "swipe left", "wait 1", "tap buy");
		Assert.Equal("Purchase failed", Dialog.title);
		Assert.Contains("not available", Dialog.message);
		// Answering the failure dialog leaves vector locked, with its Buy button still shown.
		Do("answer 0", "wait 1");
		Assert.True(ProgressManager.IsLocked("vector"));
		Assert.Contains("button: [Buy]", Player.Screen());
	}

	[Fact]
	public void SoundAndMusicTogglesAreKeptAcrossARestart()
	{
		Boot();
		// Each toggle is tapped by its current label, so tapping sound: on mutes the sound.
		Do("tap options", "wait 1", "tap sound: on", "tap music: on");
		Assert.True(AudioManager.Instance.IsSoundMuted());

		Restart();
		Do("tap options", "wait 1");
		// After the restart both buttons read Off, as stored.
		Assert.Contains("button: [Sound: Off]\nbutton: [Music: Off]", Player.Screen());
		Assert.True(AudioManager.Instance.IsMusicMuted());
	}

	[Fact]
	public void AQualityCycledInOptionsIsAppliedOnLeavingAndTheMenuReloads()
	{
		Boot();
		Vignetting effect = Host.Live<Vignetting>().Single();
		// Each tap moves the quality on by one, with the label naming the current level: good,
		// beautiful, fantastic, then round to Fastest. The change is applied only on leaving the
		// menu.
		Do("tap options", "wait 1", "tap quality: good", "tap quality: beautiful", "tap quality: fantastic", "tap back", "wait 0.7");
		// 0.7 s after back, Fastest is set and the vignetting is off; the menu scene then reloads
		// and the level is stored.
		Assert.Equal(QualityLevel.Fastest, QualitySettings.currentLevel);
		Assert.False(effect.enabled);
		Do("wait 2");
		Assert.Equal(new[] { "Menu3D" }, Host.LoadedScenes);
		Assert.Contains("menu: hangar", Player.Screen());
		Assert.Equal((int)QualityLevel.Fastest, Storage.settings.GetInt("Quality"));

		// The next game swaps the backdrop's material and leaves the screen noise out.
		Do("tap PLAY", "wait 2");
		Assert.Same(Scenes.LowQualityBackdropShader, GameObject.Find("Backdrop").renderer.material.shader);
		Assert.Null(GameObject.Find("FullScreenNoise"));
	}

	[Fact]
	public void ResetClearsProgressOnlyWhenTheDialogIsAnsweredYes()
	{
		Boot();
		ProgressManager.Add(120);
		ProgressManager.UpdateAllProgression();
		// Answer 0 is No, so the 120 triangles stay.
		Do("tap options", "wait 1", "tap reset progress", "answer 0", "wait 2");
		Assert.Equal(120, ProgressManager.Get());
		Do("tap reset progress");
		Assert.Equal(new[] { "No", "Yes" }, Dialog.buttons);
		// Yes clears the triangles and locks vector again.
		Do("answer 1", "wait 2");
		Assert.Equal(0, ProgressManager.Get());
		Assert.True(ProgressManager.IsLocked("vector"));
	}

	[Fact]
	public void AboutShowsTheCreditsWithTheirKeysReplacedAndTheVersion()
	{
		Boot();
		Do("tap extras", "wait 1", "tap about", "wait 1");
		// The expected text takes Scenes.Version, so it follows the version.
		Assert.Contains("menu: about\ntext: Extras\ntext: Credits /  / Version " + Scenes.Version + " /  / Made by /  / Thanks for playing!", Player.Screen());
	}
}
