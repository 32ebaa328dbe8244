using UnityEngine;
using System.Runtime.InteropServices;


public class ChartBoostBinding
{
	#if UNITY_IPHONE
	[DllImport("__Internal")]
	private static extern void _chartBoostInit( string appId, string appSignature );
    [DllImport("__Internal")]
	private static extern void _chartBoostLoadInterstitial( string location );
	[DllImport("__Internal")]
	private static extern void _chartBoostLoadMoreApps();
	#endif
	
	
	/// <summary>
	/// Initialise the ChartBoost plugin
	/// </summary>
	/// <param name='appId'>
	/// App identifier
	/// </param>
    /// <param name='appSignature'>
	/// App Signature
	/// </param>
	public static void init( string appId, string appSignature )
	{
		#if UNITY_IPHONE
		if( Application.platform == RuntimePlatform.IPhonePlayer )
			_chartBoostInit( appId, appSignature );
		#endif
	}
	
	
	/// <summary>
	/// Attempts to load an interstitial ad. When the ad is available (or if there is one cached already) it will automatically display.
	/// </summary>
	/// <param name='location'>
	/// Location.
	/// </param>
	public static void loadInterstitial( string location )
	{
		#if UNITY_IPHONE          
		if( Application.platform == RuntimePlatform.IPhonePlayer )
			_chartBoostLoadInterstitial( location );
		#endif
	}
	
	
	/// <summary>
	/// Displays the more apps UI using the default location (the screen specified by the Chartboost website)
	/// </summary>
	public static void loadMoreApps()
	{
		#if UNITY_IPHONE          
		if( Application.platform == RuntimePlatform.IPhonePlayer )
			_chartBoostLoadMoreApps();
		#endif
	}
}
