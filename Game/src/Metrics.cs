using UnityEngine;

/// <summary>
/// Usage events; there is no analytics service, so they go to the log.
/// </summary>
public static class Metrics {
	
	public enum CATEGORY {
		MISC, SCREEN_BUTTONTAP, BtnHowToPlay, BtnStats, BtnScores, BtnAchievements, BtnWallpaper, BtnAbout,
		GAMEPLAY, SETUP, Score, Navigation, Pause, Tutorial, APP, IAP, ENGAGEMENT
	}
	
	public static void LogEvent(CATEGORY category, string name) {
		Debug.Log("Metrics " + category + ": " + name);
	}
}
