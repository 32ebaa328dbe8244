// Stands in for the Facebook Android SDK: sign-in is refused through a native dialog, so nothing is ever posted.
using UnityEngine;

namespace Beltalix
{
	public class AndroidFacebookManager : FacebookManager
	{
		private string _appId;

		public override void Initialize(string pAppId)
		{
			_appId = pAppId;
		}

		protected override bool NeedsToLogin()
		{
			return true;
		}

		// The refusal comes when the player closes the dialog, so the post stays pending until then.
		protected override void TryLogin()
		{
			PopupManager.Instance.ShowMessageWithButton("Facebook", "Sign-in for app " + _appId + " is not available on this device.", "OK", b => OnLogin(false));
		}

		protected override void TryPost(PendingAction pAction)
		{
			Debug.Log("Facebook: not signed in, post dropped: " + pAction.message);
		}
	}
}
