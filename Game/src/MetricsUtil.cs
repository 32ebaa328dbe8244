using UnityEngine;

public class MetricsUtil : MonoBehaviour
{
    private void Start()
	{
		// Debug runs skip both crash logging and purchase tracking.
		if( Beltalix.uFuga.Storage.temporary.GetBool( "Debug" ) )
		{
			return;
		}
		
		// A "yes" left by the previous start counts as a crash. It is set again below on every
		// non-debug start and cleared when the app quits, so only a start after an end without
		// quitting reports; this object stays through scene loads to see the quit.
		if( Beltalix.uFuga.Storage.settings.GetString( "LogCrash" ) == "yes" )
		{
			Metrics.LogEvent(Metrics.CATEGORY.ENGAGEMENT, "crashed_android_" + iPhoneSettings.generation);
		}
		
		Beltalix.uFuga.Storage.settings.Set("LogCrash", "yes", true);
		DontDestroyOnLoad(gameObject);

		Beltalix.PurchaseManager.Instance.OnPostPurchase += OnPostPurchaseItem;
		Beltalix.PurchaseManager.Instance.OnPostPurchaseFailure += OnPostPurchaseFailure;
		Beltalix.PurchaseManager.Instance.OnPostPurchaseCancelled += OnPostPurchaseCancelled;
    }
	
	private void OnApplicationQuit()
	{
		Beltalix.uFuga.Storage.settings.Set("LogCrash", "no", true);
	}
	
	private void OnPostPurchaseItem(string pProductId, int pQuantity, string pTransactionId)
	{
		Metrics.LogEvent(Metrics.CATEGORY.IAP, "purchaseFinished" + "_" + pProductId);
	}
	
	private void OnPostPurchaseFailure(string pProductId, string pReason)
	{
		Metrics.LogEvent(Metrics.CATEGORY.IAP, "purchaseFailed" + "_" + pProductId);
		Metrics.LogEvent(Metrics.CATEGORY.IAP, "purchaseFailedError" + "_" + pReason );
    }
	
	private void OnPostPurchaseCancelled(string pProductId)
	{
		Metrics.LogEvent(Metrics.CATEGORY.IAP, "purchaseCancelled"	 + "_" + pProductId);
	}
}
