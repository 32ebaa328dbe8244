/*
 * Base for a platform ad provider: holds ad unit ids per placement, raises load and disabled
 * events, and keeps a persisted switch for turning ads off. Subclasses show and remove ads and
 * call SignalLoadSuccess or SignalLoadFailure when a load ends. Ads are available only when the
 * temporary flag EnableAds is set and the stored isAdsDisabled option is not.
 */
using System.Collections.Generic;

namespace Beltalix
{
	public abstract class AdManager
	{
		public delegate void LoadSuccessHandler();
		public delegate void LoadFailHandler();
		public delegate void DisabledHandler();
		
		public enum TYPE
		{
			TOP,
			BOTTOM,
			FULLSCREEN
		}

		/// <summary>
		/// Stays null until the first AddID creates it.
		/// </summary>
		protected Dictionary<TYPE, string> _adIDs;
		
		protected LoadSuccessHandler _onLoadSuccess;
		protected LoadFailHandler _onLoadFailed;
		protected DisabledHandler _onDisabled;
		
		public event LoadSuccessHandler OnLoadSuccess{
			add{ _onLoadSuccess += value;}
			remove{ _onLoadSuccess -= value;}
		}
		
		public event LoadFailHandler OnLoadFailed{
			add{ _onLoadFailed += value;}
			remove{ _onLoadFailed -= value;}
		}
		
		public event DisabledHandler OnDisabled{
			add{ _onDisabled += value;}
			remove{ _onDisabled -= value;}
		}
		
		public abstract void SetKeywords(string keywords);
		public abstract void RemoveAd();
		public abstract void ShowAd(TYPE type);
		
		protected AdManager() {}
		
		/// <summary>
		/// Static, so every instance shares the stored isAdsDisabled flag.
		/// </summary>
		private static PersistentStorage _options = new PersistentStorage("amoptions", false);
		
		public static PersistentStorage Options {
			get {return _options;}
		}
		
		private static AdManager _instance = null;
		
		public static AdManager Instance {
			get {
				if(_instance == null){
					_instance = new AndroidAdManager();
					return _instance;
				}
				return _instance;
			}
		}
		
		public virtual bool IsAvailable
		{
			get{
				if(!uFuga.Storage.temporary.GetBool("EnableAds")){
					return false;
				}
				
				return !_options.GetBool("isAdsDisabled");
			}
		}
		
		
		public virtual void Enable()
		{
			_options.Set("isAdsDisabled", false, true);
		}

		public virtual void Disable()
		{
			_options.Set("isAdsDisabled", true, true);
			
			// The flag is already stored, so handlers that read IsAvailable get false.
			if(_onDisabled != null){
				_onDisabled();
			}
		}
		
		public virtual void AddID(TYPE type, string id)
		{
			if(_adIDs == null){
				_adIDs = new Dictionary<TYPE, string>();
			}
			
			// Dictionary.Add throws if the same placement type is added twice.
			_adIDs.Add(type, id);
		}
		
		protected void SignalLoadSuccess()
		{
			if(_onLoadSuccess != null){
				_onLoadSuccess();
			}
			else{
				// With no subscriber the notification is logged and dropped, not kept for later.
				uDebug.Log(uDebug.Level.WARNING, "Ad success notification was ignored");
			}
		}

		protected void SignalLoadFailure()
		{
			if(_onLoadFailed != null){
				_onLoadFailed();
			}
			else{
				uDebug.Log(uDebug.Level.WARNING, "Ad failure notification was ignored");
			}
		}
	}
}
