/*
 * Scales a localized tutorial message in and out for the step states, and sends the manager back
 * to the Tutorial state on a left click.
 */
using UnityEngine;
using Beltalix;

public class TutorialInterface : MonoBehaviour {
	
	public SpriteText text;
	
	InternalStateManager _manager;
	
	public AudioClip clickSound;
	
	bool _hasSkipped;
		
	void Awake () {	
		// Found by object name, so the scene needs an object called InternalStateManager carrying
		// that component. The text starts empty and at zero scale, so it is hidden until ShowText.
		_manager = (InternalStateManager)GameObject.Find("InternalStateManager").GetComponent("InternalStateManager");	
		text.Text = string.Empty;
		text.transform.localScale = Vector3.zero;
	}
	
	void Update () {
		
		if(Input.GetMouseButtonDown(0)) {
			// Clicks are ignored while the manager is tweening or while Tutorial is already
			// current.
			if(!_manager.IsTweening() && _manager.GetCurrentState().id != "Tutorial") {
				_manager.GotoInternalState("Tutorial");
				AudioManager.Instance.Play("click", clickSound);
			
			}
		}
		
	}
	
	void OnSkip() {
		
		// The skipped event is logged only on the first skip; later skips still leave the
		// tutorial.
		if(!_hasSkipped) {
			Metrics.LogEvent(Metrics.CATEGORY.Tutorial, "skipped");
			_hasSkipped = true;
		}
		
		if(GlobalGameManager.Instance.statesAfterTutorial != null)
			_manager.GotoExternalState(GlobalGameManager.Instance.statesAfterTutorial);
		else
			_manager.GotoExternalState("Menu3D");	
	}
	
	public void ShowText (string txt) {
		string s = LanguageManager.Instance.GetText("devicePhone");
		// The larger screen side picks the wording. For example, 1024x768 gives 1024 and the
		// tablet text, while 960x640 gives the phone text.
		if(Mathf.Max(Screen.width, Screen.height) >= 1024) {
			s = LanguageManager.Instance.GetText("deviceTablet");
		} else {
			s = LanguageManager.Instance.GetText("devicePhone");
		}
		txt = txt.Replace("%device%", s);
		
		iTween.ScaleTo(text.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.3f, "easetype", "easeOutBack"));
		
		text.Text = txt;
		text.SetLineSpacing(0.85f);
	}
	
	public void HideText () {
		iTween.ScaleTo(text.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.2f, "easetype", "easeInBack"));
	}
	
}
