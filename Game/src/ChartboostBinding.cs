using UnityEngine;
using Beltalix;

public static class ChartboostBinding
{
	private static AndroidJavaClass					_jcChartBoost;
	public static ChartboostBehaviour				behaviour;

	/*
	 * Initializes the ChartBoost plugin.
	 * @param	pAppId The ChartBoost publisher app id.
	 * @param	pAppSignature The ChartBoost app signature.
	 */
	public static void Initialize(string pAppId, string pAppSignature)
	{
		// The object name has to match the receiver name passed to the plugin below, or its
		// callbacks cannot find this behaviour.
		GameObject go													= new GameObject("ChartboostBehaviour");
		// Kept across scene loads so ad callbacks still have a receiver after the scene changes.
		GameObject.DontDestroyOnLoad(go);
		behaviour														= go.AddComponent<ChartboostBehaviour>();

		uDebug.Info("Getting ChartBoost class");
		_jcChartBoost = new AndroidJavaClass("com.beltalix.unity.ChartBoostPlugin");

		// A missing class leaves _jcChartBoost null, so every other call in this class quietly
		// does nothing.
		if(_jcChartBoost == null)
		{
			uDebug.Error("Failed to get ChartBoost class");
			return;
		}

		_jcChartBoost.CallStatic("initialize", pAppId, pAppSignature, "ChartboostBehaviour");
	}

	/*
	 * Shows an interstitial ad.
	 */
	public static void ShowInterstitial()
	{
		uDebug.Info("Showing interstitial ad");
		if(_jcChartBoost != null)
		{
			_jcChartBoost.CallStatic("showInterstitialAd");
		}
	}

	/*
	 * Shows a "more apps" ad page.
	 */
	public static void ShowMoreApps()
	{
		uDebug.Info("Showing more apps");
		if(_jcChartBoost != null)
		{
			_jcChartBoost.CallStatic("showMoreApps");
		}
	}

	/*
	 * Specify whether or not chartboost should show ads.
	 */
	public static void ShouldShowAd(bool pShouldShow)
	{
		if(_jcChartBoost != null)
		{
			_jcChartBoost.CallStatic("shouldShowAd", pShouldShow);
		}
	}
}
