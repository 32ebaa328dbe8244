/*
 * Relays two interstitial-ad notifications, which arrive as string arguments, to C# events;
 * ChartboostBinding.Initialize creates the GameObject holding this component under the name it
 * passes to the Java plugin.
 */
using UnityEngine;
using Beltalix;

public class ChartboostBehaviour : MonoBehaviour
{
	public event OnShouldDisplayInterstitialHandler onShouldDisplayInterstitial;
	public event OnDidDismissInterstitialHandler onDidDismissInterstitial;

	public delegate void OnShouldDisplayInterstitialHandler(bool pShouldDisplay);
	public delegate void OnDidDismissInterstitialHandler();

	public void ShouldDisplayInterstitial(string msg)
	{
		uDebug.Info("Chartboost: ShouldDisplayInterstitial " + msg);
		if(onShouldDisplayInterstitial != null)
		{
			// Only the exact string "1" counts as true, and any other text passes false.
			onShouldDisplayInterstitial(msg == "1");
		}
	}

	public void DidDismissInterstitial(string msg)
	{
		uDebug.Info("Chartboost: DidDismissInterstitial " + msg);

		if(onDidDismissInterstitial != null)
		{
			onDidDismissInterstitial();
		}
	}
}
