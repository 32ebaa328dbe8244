/*
 * Tests for the framework's persistent storage, achievements, leaderboards, stats, settings and
 * language files, run through the UnityEngine stubs. xUnit makes a new instance of the class for
 * each test, so the constructor's Fresh.Start runs before every test. Fresh.Restart in the middle
 * of a test stands for quitting and launching again, so only what went through storage is still
 * there afterwards. Several assertions search Host.Log for lines the framework wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Beltalix;
using Beltalix.uFuga;
using UnityEngine;
using Xunit;

public class FrameworkDataTests
{
	public FrameworkDataTests() => Fresh.Start();

	[Fact]
	public void StoredValuesSurviveANewStorageAndATamperedValueIsRefused()
	{
		var s = new PersistentStorage("t", true);
		s.Set("a", 5);
		s.Set("b", "x|y");
		new PersistentStorage("tmp", false).Set("a", 1);
		// After the pause, a new storage named "t" (second argument true) reads both values back,
		// with b's '|' intact, while a new "tmp" (false) has kept no a.
		Host.Pause(true);
		var again = new PersistentStorage("t", true);
		Assert.Equal(5, again.GetInt("a"));
		Assert.Equal("x|y", again.GetString("b"));
		Assert.False(new PersistentStorage("tmp", false).Has("a"));

		// The stored text of a under its PlayerPrefs key is changed from |5 to |9; on the next
		// load a is dropped with a hash warning, and the untouched b stays.
		PlayerPrefs.SetString("fps_t_a", PlayerPrefs.GetString("fps_t_a").Replace("|5", "|9"));
		var tampered = new PersistentStorage("t", true);
		Assert.False(tampered.Has("a"));
		Assert.True(tampered.Has("b"));
		Assert.Contains("Warning: Saved and generated hash did not match for: a. Could be the result of cheat", Host.Log);
	}

	[Fact]
	public void AchievementCompletionIsFlaggedOnceAndReadOnce()
	{
		var m = AchievementManager.Instance;
		m.Create(new Achievement { id = "wdbumper", max = 3 });
		m.AddTo("wdbumper", 2);
		// Progress is current over max: 2 / 3 ≈ 0.667, compared to 3 decimals.
		Assert.Equal(2f / 3, m.Get("wdbumper").Progress, 3);
		Assert.Empty(m.GetRecentlyCompletedAchievements());
		m.AddTo("wdbumper", 1);
		// Reaching 3 of 3 flags the completion once; reading the list also empties it, so the
		// second read is empty.
		Assert.Equal(new[] { "wdbumper" }, m.GetRecentlyCompletedAchievements());
		Assert.Empty(m.GetRecentlyCompletedAchievements());
		// Going past max keeps progress at 1 rather than 4/3 and flags no second completion.
		m.AddTo("wdbumper", 1);
		Assert.Equal(1, m.Get("wdbumper").Progress);
		Assert.Empty(m.GetRecentlyCompletedAchievements());
		m.Reset();
		Assert.Equal(0, m.Get("wdbumper").current);
		// After Reset, the stored text for the id is "3%0", holding the max 3 and the current 0.
		Assert.Equal("3%0", Storage.achievements.GetString("wdbumper"));
	}

	/// <summary>
	/// Defines the achievement and leaderboard the way a start-up object would, and is called again
	/// after the restart to define them anew.
	/// </summary>
	static void CreateFromStartObject()
	{
		var go = new GameObject("Startup");
		var a = go.AddComponent<AchievementCreator>();
		a.achievements = new[] { new Achievement { id = "wdbullet", max = 5 } };
		a.CreateAchievements();
		var l = go.AddComponent<LeaderboardCreator>();
		l.leaderboards = new[] { new Leaderboard { id = "eagle" } };
		l.CreateLeaderboards();
	}

	[Fact]
	public void ProgressAndScoresAreKeptAcrossARestartThroughTheCreators()
	{
		CreateFromStartObject();
		AchievementManager.Instance.AddTo("wdbullet", 2);
		LeaderboardManager.Instance.SubmitScore("eagle", 120);
		Assert.Contains("Log: Play Games: score 120 to leaderboard eagle", Host.Log);
		Fresh.Restart();

		CreateFromStartObject();
		Assert.Equal(2, AchievementManager.Instance.Get("wdbullet").current);
		LeaderboardManager.Instance.SubmitScore("eagle", 90);
		// Both scores are kept in order, 120 then 90, each entry ending in '%'.
		Assert.Equal("LocalPlayer/120/True%LocalPlayer/90/True%", Storage.leaderboards.GetString("eagle"));
		// Loaded scores were reported before: only the new one goes out.
		Assert.DoesNotContain("Log: Play Games: score 120 to leaderboard eagle", Host.Log);
		Assert.Contains("Log: Play Games: score 90 to leaderboard eagle", Host.Log);
	}

	[Fact]
	public void StatsKeepBestLastRecordsTotalsAndTimeText()
	{
		var s = StatsManager.Instance;
		// A stat that was never set reads "0".
		Assert.Equal("0", s.GetBest("eagle"));
		s.Set("eagle", 120.7f, StatsManager.TYPE.ABSOLUTE, StatsManager.SORT.HIGH);
		s.Set("totalTime", 75, StatsManager.TYPE.TIME, StatsManager.SORT.NONE);
		s.Set("totalTime", 50, StatsManager.TYPE.TIME, StatsManager.SORT.NONE);
		// 120.7 shows as "120", so the value is cut, not rounded to 121.
		Assert.Equal("120", s.GetBest("eagle"));
		Assert.True(s.IsRecord("eagle"));
		// For this TIME stat with SORT.NONE, best holds the sum 75 + 50 = 125 s, shown as 2:05,
		// and last holds only 50, shown as 0:50.
		Assert.Equal("2:05", s.GetBest("totalTime"));
		Assert.Equal("0:50", s.GetLast("totalTime"));

		// ResetLast clears last values but keeps bests, so 80 becomes last, 120 stays best and 80
		// is no record.
		s.ResetLast();
		Assert.Equal("0", s.GetLast("eagle"));
		s.Set("eagle", 80, StatsManager.TYPE.ABSOLUTE, StatsManager.SORT.HIGH);
		Assert.Equal("80", s.GetLast("eagle"));
		Assert.Equal("120", s.GetBest("eagle"));
		Assert.False(s.IsRecord("eagle"));

		Fresh.Restart();
		Assert.Equal("2:05", StatsManager.Instance.GetBest("totalTime"));
		// The totals survived the restart; ResetAll clears the bests as well.
		StatsManager.Instance.ResetAll();
		Assert.Equal("0", StatsManager.Instance.GetBest("eagle"));
	}

	[Fact]
	public void SettingsOverwriteByNameAndReadDefaultsWhenMissing()
	{
		var s = SettingsManager.Instance;
		s.AddSetting("TimeScale", 1f);
		// A second AddSetting with the same name overwrites the first, so GetFloat gives 0.5.
		s.AddSetting("TimeScale", 0.5f);
		Assert.Equal(0.5f, s.GetFloat("TimeScale"));
		s.SetSetting("TimeScale", 2f);
		Assert.Equal(2f, s.GetFloat("TimeScale"));
		// Missing names read as 0 and "", but SetSetting on a missing name throws, and GetInt on a
		// float-valued setting throws InvalidCastException.
		Assert.False(s.HasSetting("CurrentScore"));
		Assert.Equal(0, s.GetInt("CurrentScore"));
		Assert.Equal("", s.GetString("NextInternalState"));
		Assert.Throws<NullReferenceException>(() => s.SetSetting("CurrentScore", 1));
		Assert.Throws<InvalidCastException>(() => s.GetInt("TimeScale"));
	}

	[Fact]
	public void LanguageFilesAreParsedWithPlatformKeysParametersAndFallback()
	{
		string resources = Host.ResourcesFolder, dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		Directory.CreateDirectory(Path.Combine(dir, "Languages"));
		// Holds a '#' line, a plain title, an [android] title, parameters {0} and {1}, a
		// non-numeric {x} and a line with no '='.
		File.WriteAllText(Path.Combine(dir, "Languages", "tst.txt"), "# note\ntitle=Plain\n[android]title=Android\ngreet=Hi {0}, {1}!\nbraces={x}\nno pair\n");
		File.WriteAllText(Path.Combine(dir, "Languages", "tfb.txt"), "only=fallback\n");
		Host.ResourcesFolder = dir;
		try
		{
			LanguageFiles();
		}
		finally
		{
			// Restored in finally, so a failing assertion still leaves the folder setting as it
			// was and deletes the temporary files.
			Host.ResourcesFolder = resources;
			Directory.Delete(dir, true);
		}
	}

	static void LanguageFiles()
	{
		var lm = LanguageManager.Instance;

		Assert.True(lm.LoadLanguage("tst"));
		Assert.Equal("Plain", lm.GetText("title"));
		Assert.Equal("{x}", lm.GetText("braces"));
		Assert.Equal("Hi Ann, 3!", lm.GetText("greet", "Ann", 3));
		// A key that was never defined, such as the text of the line with no '=', gives "ERROR".
		Assert.Equal("ERROR", lm.GetText("no pair"));
		lm.SetPlatform("[android]");
		// After SetPlatform("[android]"), title reads the value from the line carrying that
		// prefix.
		Assert.Equal("Android", lm.GetText("title"));

		lm.fallbackLanguageId = "tfb";
		// No "xx" file exists, yet loading succeeds through the fallback, and only the fallback's
		// keys are found, so title gives "ERROR".
		Assert.True(lm.LoadLanguage("xx"));
		Assert.Equal("fallback", lm.GetText("only"));
		Assert.Equal("ERROR", lm.GetText("title"));
		lm.fallbackLanguageId = "none";
		// With a fallback that has no file, loading fails and the texts loaded before stay in
		// place.
		Assert.False(lm.LoadLanguage("xx"));
		Assert.Equal("fallback", lm.GetText("only"));
	}
}
