// Stands in for Android in-app billing (Google Play or Amazon Appstore): no store is reached, so nothing is ever paid.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: InternalsVisibleTo("Tests")]

namespace Beltalix
{
	public class AndroidPurchaseManager : PurchaseManager
	{
		private List<string> _paid = new List<string>();

		// Test side only: the store account owns this product.
		internal void MarkPaid(string pProductId) { _paid.Add(pProductId); }

		public override bool IsAvailable { get { return false; } }

		public override bool HasPurchased(string pProductId) { return _paid.Contains(pProductId); }

		public override PurchaseItem GetPurchaseItem(string pProductId)
		{
			// No store catalog is reached, so no price is known.
			PurchaseItem item = new PurchaseItem();
			item.price = string.Empty;
			return item;
		}

		public override void Purchase(string pProductId, int pQuantity, PurchaseSuccessHandler pOnSuccess, PurchaseFailedHandler pOnFailed)
		{
			string reason = StoreName() + " billing is not available";
			Debug.Log("Billing: purchase of " + pQuantity + " x " + pProductId + " not paid: " + reason);
			if (pOnFailed != null) pOnFailed(false, pProductId, reason);
			if (_onPostPurchaseFailure != null) _onPostPurchaseFailure(pProductId, reason);
		}

		public override void RestorePurchases(RestoreHandler pOnComplete)
		{
			Debug.Log("Billing: " + StoreName() + " not reached, nothing restored");
			pOnComplete(false);
		}

		private string StoreName()
		{
			return Options.GetBool("Android.UseAmazonAppstore") ? "Amazon Appstore" : "Google Play";
		}
	}
}
