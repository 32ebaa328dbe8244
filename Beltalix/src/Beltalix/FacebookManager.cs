/*
 * Queues one Facebook post at a time and runs it once the user is logged in, leaving login and
 * posting to a platform subclass. PostMessage and PostImage fill the pending action. When login is
 * needed, TryLogin runs and the subclass answers through OnLogin. On success OnLogin runs the
 * action after a 0.25 second delay via Fuga.Instance.Delay. ExecutePendingAction hands the action
 * to TryPost and clears it, so the next post can be queued.
 */
using UnityEngine;

namespace Beltalix
{
	public abstract class FacebookManager
	{
		public delegate void PostCallback(ShareResponse pResponse);
		protected class PendingAction
		{
			public bool isImagePost;
			public string message;
			public string link;
			public string linkName;
			public string linkToImage;
			public string caption;
		}
		
		public enum ShareResponse
		{
			SUCCESS,
			FAILED,
			CANCELED
		}
		
		protected PendingAction _pending;
		protected PostCallback _callback;
		
		protected FacebookManager(){}
		
		private static FacebookManager _instance = null;
		
		public static FacebookManager Instance
		{
			get
			{
				if(_instance == null){
					_instance = new AndroidFacebookManager();
					return _instance;
				}
				return _instance;
			}
		}
		
		public abstract void Initialize(string pAppId);
		protected abstract bool NeedsToLogin();
		protected abstract void TryLogin();
		protected abstract void TryPost(PendingAction pAction);
		
		protected void OnLogin(bool pSuccess)
		{
			if(pSuccess){
				Fuga.Instance.Delay(0.25f, ExecutePendingAction);
			}
			else{
				uDebug.Log(uDebug.Level.ERROR, "Failed to log in to Facebook");
				// Clearing the action on a failed login lets later posts be accepted; otherwise
				// each one would be refused as already pending.
				_pending = null;
			}
		}
		
		private void LoginOrExecutePendingAction()
		{
			if(NeedsToLogin()){
				TryLogin();
			}
			else{
				ExecutePendingAction();
			}
		}
		
		public void PostMessage(string pMessage)
		{
			// A post waiting on login blocks new ones; they are refused, not queued.
			if(_pending != null){
				uDebug.Log(uDebug.Level.ERROR, "A Facebook action is already pending");
				return;
			}
			
			_pending = new PendingAction();
			_pending.isImagePost = false;
			_pending.message = pMessage;
			
			LoginOrExecutePendingAction();
		}
		
		public void PostImage(string pMessage, string pLink, string pLinkName, string pLinkToImage, string pCaption, PostCallback pCallback)
		{
			uDebug.Log(uDebug.Level.INFO, "PostImage");
			if(_pending != null){
				uDebug.Log(uDebug.Level.ERROR, "A Facebook action is already pending");
				return;
			}
			
			_pending = new PendingAction();
			_pending.isImagePost = true;
			_pending.message = pMessage;
			_pending.link = pLink;
			_pending.linkName = pLinkName;
			_pending.linkToImage = pLinkToImage;
			_pending.caption = pCaption;
			// PostMessage never sets _callback, so it keeps whatever an earlier PostImage stored.
			_callback = pCallback;
			
			LoginOrExecutePendingAction();
		}
		
		private void ExecutePendingAction()
		{
			if(_pending == null){
				uDebug.Log(uDebug.Level.INFO, "No pending Facebook action to execute");
				return;
			}
			
			TryPost(_pending);
			// Cleared as soon as TryPost returns, whatever the outcome.
			_pending = null;
		}
		
	}
}
