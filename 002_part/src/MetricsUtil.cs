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
		// non-debug start, so the next start reports unless something clears it in between.
		if( Beltalix.uFuga.Storage.settings.GetString( "LogCrash" ) == "yes" )
		{
			Metrics.LogEvent(Metrics.CATEGORY.ENGAGEMENT, "crashed_android_" + iPhoneSettings.generation);
		}
		
		Beltalix.uFuga.Storage.settings.Set("LogCrash", "yes", true);

		Beltalix.PurchaseManager.Instance.OnPostPurchase += OnPostPurchaseItem;
		Beltalix.PurchaseManager.Instance.OnPostPurchaseFailure += OnPostPurchaseFailure;
		Beltalix.PurchaseManager.Instance.OnPostPurchaseCancelled += OnPostPurchaseCancelled;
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
