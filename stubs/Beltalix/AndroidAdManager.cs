// Stands in for the Android ad network SDK: no ad ever loads.
using UnityEngine;

namespace Beltalix
{
	public class AndroidAdManager : AdManager
	{
		public override void SetKeywords(string keywords)
		{
			Debug.Log("Ads: keywords " + keywords);
		}

		public override void RemoveAd()
		{
			Debug.Log("Ads: no ad on screen to remove");
		}

		public override void ShowAd(TYPE type)
		{
			Debug.Log("Ads: no " + type + " ad could be loaded");
			SignalLoadFailure();
		}
	}
}
