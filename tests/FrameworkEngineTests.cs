/*
 * Drives the engine-level managers one frame at a time through Host. It covers quality levels and
 * their camera effects, the FPS counter and the automatic quality drop it feeds, and scene changes
 * with and without a transition prefab. Every test begins from Fresh.Start with the quality set to
 * Good, which is two levels above Fast.
 */
using System.Collections;
using UnityEngine;
using Xunit;

// Camera effects as QualityManager finds them by class name.
public class SepiaToneEffect : MonoBehaviour { }
public class BloomAndFlares : MonoBehaviour { }
public class SSAOEffect : MonoBehaviour { }

// A transition prefab's script: peaks when it starts, finishes when the scenes are loaded.
public class TestTransition : MonoBehaviour
{
	/// <summary>
	/// Reports the peak as soon as the prefab's clone starts; DontDestroyOnLoad keeps the clone
	/// through the scene loads so it can still end the transition afterwards.
	/// </summary>
	void Start()
	{
		DontDestroyOnLoad(gameObject);
		SceneManager.Instance.OnTransitionPeaked();
	}

	/// <summary>
	/// Ending the transition here is what lets IsInTransition read false after Host.Run in the
	/// prefab test.
	/// </summary>
	void OnLoadComplete() => SceneManager.Instance.OnTransitionComplete();
}

public class FrameworkEngineTests
{
	public FrameworkEngineTests()
	{
		Fresh.Start();
		QualitySettings.currentLevel = QualityLevel.Good;
	}

	/// <summary>
	/// Host.Frame advances the clock by dt, then the counter and the quality manager are updated
	/// once per frame, in that order.
	/// </summary>
	static void Frames(int count, float dt)
	{
		for (int i = 0; i < count; i++)
		{
			Host.Frame(dt);
			FPSCounter.Instance.Update();
			QualityManager.Instance.Update();
		}
	}

	[Fact]
	public void EachQualityLevelEnablesItsCameraEffects()
	{
		var cam = new GameObject("Main Camera") { tag = "MainCamera" };
		Behaviour[] effects = { cam.AddComponent<SepiaToneEffect>(), cam.AddComponent<BloomAndFlares>(), cam.AddComponent<SSAOEffect>() };
		int changes = 0;
		var manager = QualityManager.Instance;
		QualityManager.onQualityChanged += () => changes++;
		// Each string has one digit per effect, in the array's order, with 1 meaning enabled: Fast
		// turns on only the sepia effect, Good adds bloom and Beautiful adds SSAO.
		foreach (var (level, on) in new[] { (QualityLevel.Fastest, "000"), (QualityLevel.Fast, "100"), (QualityLevel.Good, "110"), (QualityLevel.Beautiful, "111") })
		{
			manager.SetQuality(level);
			Assert.Equal(level, QualityManager.GetQuality());
			Assert.Equal(on, string.Concat(System.Array.ConvertAll(effects, e => e.enabled ? "1" : "0")));
		}
		// One change event per SetQuality call.
		Assert.Equal(4, changes);
		Assert.Equal(QualityLevel.Beautiful, QualityManager.GetNextQuality(QualityLevel.Good));
		// The level after the highest one wraps round to the lowest.
		Assert.Equal(QualityLevel.Fastest, QualityManager.GetNextQuality(QualityLevel.Fantastic));
	}

	[Fact]
	public void QualityDropsAfterFourSecondsUnder20FpsUntilALevelIsChosen()
	{
		// 32 frames of 0.125 s make 4 s at 8 fps, under 20 but not yet past four seconds, so Good
		// holds. The 33rd frame drops it one level to Simple, and another 33 frames drop it to
		// Fast.
		Frames(32, 0.125f);
		Assert.Equal(QualityLevel.Good, QualityManager.GetQuality());
		Frames(1, 0.125f);
		Assert.Equal(QualityLevel.Simple, QualityManager.GetQuality());
		Frames(33, 0.125f);
		Assert.Equal(QualityLevel.Fast, QualityManager.GetQuality());

		// Once a level is set by hand, five more seconds at 8 fps leave it in place.
		QualityManager.Instance.SetQuality(QualityLevel.Beautiful);
		Frames(40, 0.125f);
		Assert.Equal(QualityLevel.Beautiful, QualityManager.GetQuality());
	}

	[Fact]
	public void FpsCounterAveragesEachHalfSecondAndKeepsMinimumAndMaximum()
	{
		var fps = FPSCounter.Instance;
		// Two frames at 8 fps and four at 16 fps fill the first half second. The mean of the
		// per-frame rates is (2·8 + 4·16) / 6 = 80/6, not 6 frames / 0.5 s = 12.
		Frames(2, 0.125f);
		Frames(4, 0.0625f);
		Assert.Equal(80f / 6, fps.Fps, 3);
		// Two frames of 0.25 s make the next half second at 4 fps, which becomes the minimum while
		// 80/6 stays the maximum.
		Frames(2, 0.25f);
		Assert.Equal(4, fps.Fps);
		Assert.Equal(4, fps.FpsMin);
		Assert.Equal(80f / 6, fps.FpsMax, 3);
	}

	static void RegisterScenes()
	{
		// The Loader scene builds a Tip under a Loader root; the scene-change test looks for Tip
		// to see whether the loader is still up.
		Host.RegisterScene("Loader", () => new GameObject("Tip").transform.parent = new GameObject("Loader").transform);
		Host.RegisterScene("Game", () => new GameObject("game"));
		Host.RegisterScene("Level_eagle", () => new GameObject("level"));
	}

	[Fact]
	public void ASceneChangeShowsTheLoaderLoadsEverySceneAndKeepsTheLoaderUntilRemoved()
	{
		RegisterScenes();
		var menu = new GameObject("menu");
		SceneManager.Instance.GotoScene(new ArrayList { "Game", "Level_eagle" });
		Host.Run(0.2f);
		// Unity's bool conversion is false for a destroyed object, so the menu object did not
		// survive the load.
		Assert.False(menu);
		Assert.Equal(new[] { "Game", "Level_eagle" }, Host.LoadedScenes);
		Assert.NotNull(GameObject.Find("level"));
		Assert.NotNull(GameObject.Find("Tip"));
		Assert.False(SceneManager.Instance.IsInTransition());

		Fuga.Instance.RemoveLoader();
		// One more frame lets the deferred Destroy take effect.
		Host.Frame(0.1f);
		Assert.Null(GameObject.Find("Tip"));
	}

	[Fact]
	public void ATransitionPrefabRunsTheLoadAndBlocksOtherChangesUntilComplete()
	{
		RegisterScenes();
		var prefab = Host.Prefab("Fade");
		prefab.AddComponent<TestTransition>();
		SceneManager.Instance.transitionPrefab = prefab;
		SceneManager.Instance.GotoScene("Game");
		Assert.True(SceneManager.Instance.IsInTransition());
		// A second change during the transition is only logged, and LoadedScenes later shows just
		// Game.
		SceneManager.Instance.GotoScene("Level_eagle");
		Assert.Contains("Log: Already in transition", Host.Log);

		Host.Run(0.2f);
		Assert.False(SceneManager.Instance.IsInTransition());
		Assert.Equal(new[] { "Game" }, Host.LoadedScenes);
		Assert.Null(GameObject.Find("Fade(Clone)"));
		SceneManager.Instance.ReloadScene();
		Assert.True(SceneManager.Instance.IsInTransition());
	}
}
