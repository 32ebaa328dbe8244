/*
 * Defines the store contract a platform subclass fills in: buying a quantity of a product,
 * restoring earlier purchases, asking whether a product is owned and reading a product's price
 * string. Each purchase reports through the two handlers passed with it. Subclasses raise the
 * three OnPost events by invoking the protected delegate fields behind them. Instance builds the
 * Android subclass on its first read and returns that same object on every later read.
 */
namespace Beltalix
{
	/// <summary>
	/// In-app purchases through the platform's store. Handlers passed to Purchase answer that one
	/// purchase; the OnPost events tell every listener about all of them.
	/// </summary>
	public abstract class PurchaseManager
	{
		public delegate void PurchaseSuccessHandler(string pProductId, string pTransactionId);
		public delegate void PurchaseFailedHandler(bool pCanceled, string pProductId, string pReason);
		public delegate void RestoreHandler(bool pSuccess);
		public delegate void PostPurchaseHandler(string pProductId, int pQuantity, string pTransactionId);
		public delegate void PostPurchaseFailureHandler(string pProductId, string pReason);
		public delegate void PostPurchaseCancelledHandler(string pProductId);

		public class PurchaseItem
		{
			public string price;
		}

		/// <summary>
		/// A C# event can only be raised from its declaring class, so the delegates behind OnPost
		/// events are kept in protected fields that subclasses invoke directly. A field is null
		/// while no listener is attached, and becomes null again once the last one is removed.
		/// </summary>
		protected PostPurchaseHandler _onPostPurchase;
		protected PostPurchaseFailureHandler _onPostPurchaseFailure;
		protected PostPurchaseCancelledHandler _onPostPurchaseCancelled;

		public event PostPurchaseHandler OnPostPurchase{
			add{ _onPostPurchase += value;}
			remove{ _onPostPurchase -= value;}
		}

		public event PostPurchaseFailureHandler OnPostPurchaseFailure{
			add{ _onPostPurchaseFailure += value;}
			remove{ _onPostPurchaseFailure -= value;}
		}

		public event PostPurchaseCancelledHandler OnPostPurchaseCancelled{
			add{ _onPostPurchaseCancelled += value;}
			remove{ _onPostPurchaseCancelled -= value;}
		}

		public abstract bool IsAvailable { get; }
		public abstract void Purchase(string pProductId, int pQuantity, PurchaseSuccessHandler pOnSuccess, PurchaseFailedHandler pOnFailed);
		public abstract void RestorePurchases(RestoreHandler pOnComplete);
		public abstract bool HasPurchased(string pProductId);
		public abstract PurchaseItem GetPurchaseItem(string pProductId);

		protected PurchaseManager() {}

		/// <summary>
		/// Store settings such as "Android.PublicKey", set before the first purchase.
		/// </summary>
		private static PersistentStorage _options = new PersistentStorage("pmoptions", false);

		public static PersistentStorage Options {
			get {return _options;}
		}

		private static PurchaseManager _instance = null;

		public static PurchaseManager Instance {
			get {
				if(_instance == null){
					_instance = new AndroidPurchaseManager();
				}
				return _instance;
			}
		}
	}
}
