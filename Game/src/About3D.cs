/*
 * Builds the credits screen of the 3D menu. Init turns the credit text asset into localized text
 * by replacing each %key% span with its translation and the @version@ token with the stored
 * version, sizes the drag bounds to the rendered text, and wires the return and two social
 * buttons. Show and Hide switch every direct child except one named DoNotHide, creating a
 * render-texture copy on show and destroying it on hide. Disabled clears a flag that OnReturn
 * checks, so leaving the state is ignored while disabled.
 */
using UnityEngine;
using System.Collections;
using Beltalix;

public class About3D : Menu3DState {
	
	public Header3D header;
	public Transform windowLine;
	public Transform windowButton;
	
	public UILanravexButton btnSGNFacebook;
	public UILanravexButton btnSGNTwitter;
	
	public GameObject renderPlane;
	
	private float _windowHeight;
	private ArrayList _buttons;
	
	public WindowButton btnReturn;
	
	public TextAsset creditText;
	public SpriteText creditsSpriteText;
	public IOSDragger dragger;
	
	public Popup popup;
	
	public Transform renderTexture;
	private Transform _renderTexture;
	
	private bool _isEnabled = true;
	
	protected override void Init() {
		
		header.SetHeader(LanguageManager.Instance.GetText("extrasSubtitle"));
		
		_buttons = new ArrayList();
		
		btnReturn.Setup(this, "OnReturn");
		btnReturn.SetText(LanguageManager.Instance.GetText("btnReturn"));
		_buttons.Add(btnReturn);
		
		string creditString = string.Empty;
		int keyStart = -1;
		
		// Single-pass parse where keyStart is -1 outside a key: a '%' opens a key and the next '%'
		// closes it, e.g. "A %k% B" becomes "A " + the text for k + " B". Characters inside a key
		// are never copied, so an unclosed '%' drops the rest of the text.
		for(int i = 0; i < creditText.text.Length; i++) {
			if(creditText.text[i] == '%') {
				if(keyStart == -1) {
					keyStart = i;
				} else {
					string key = creditText.text.Substring(keyStart + 1, i - keyStart - 1);
					
					creditString += LanguageManager.Instance.GetText(key);
					keyStart = -1;
				}
			} else if(keyStart == -1) {
				creditString += creditText.text[i];
			}
		}
		
		creditString = creditString.Replace("@version@", Beltalix.uFuga.Storage.temporary.GetString("Version"));
		
		creditsSpriteText.Text = creditString;
		
		// Rendered text height from top edge to bottom edge; the dragger may scroll from 0 down to
		// height - 1.
		float height = creditsSpriteText.TopLeft.y - creditsSpriteText.BottomRight.y;
		dragger.yBounds = new Vector2(0f, height-1f);
		
		
		/* 
		 * 
		 * Socialgamenet buttons
		 * 
		 * 
		 */
		SetupButton(btnSGNFacebook, "OnSGNFacebook");
		btnSGNFacebook.Text = LanguageManager.Instance.GetText("sgnFacebook");
		SetupButton(btnSGNTwitter, "OnSGNTwitter");
		btnSGNTwitter.Text = LanguageManager.Instance.GetText("sgnTwitter");
		
	}
	
	public void OnSGNFacebook() {
		Metrics.LogEvent(Metrics.CATEGORY.SCREEN_BUTTONTAP, "sgnFacebook");
		Application.OpenURL(LanguageManager.Instance.GetText("sgnFacebookUrl"));
	}
	public void OnSGNTwitter() {
		Metrics.LogEvent(Metrics.CATEGORY.SCREEN_BUTTONTAP, "sgnTwitter");
		Application.OpenURL(LanguageManager.Instance.GetText("sgnTwitterUrl"));
	}
	
	/// <summary>
	/// Moves the path progress 0.2 ahead when entering and 0.2 back when returning before the base
	/// class uses it, e.g. 0.5 becomes 0.7 on the way in and 0.3 on the way back.
	/// </summary>
	public override void SetPathPercent(float value, bool returning) {
		if(!returning) {
			value += 0.2f;
		} else {
			value -= 0.2f;
		}
		base.SetPathPercent(value, returning);
	}
	
	public override void Disabled() {
		_isEnabled = false;
		
		// Only btnReturn was added to _buttons in Init, so the two social buttons are not toggled
		// here.
		foreach(WindowButton button in _buttons) {
			button.Disable();
		}
	}
	
	public override void Enabled() {
		_isEnabled = true;
		
		foreach(WindowButton button in _buttons) {
			button.Enable();
		}
	}
	
	public override void Show() {
		foreach(Transform trans in transform) {
			if(trans.name != "DoNotHide") {
				trans.gameObject.SetActiveRecursively(true);
			}
		}
		// Creating the copy only when none exists keeps a single instance across repeated Show
		// calls; Hide destroys it and resets the field to null.
		if(_renderTexture == null) {
			_renderTexture = (Transform)(Instantiate(renderTexture));
			_renderTexture.parent = transform;
			_renderTexture.localPosition = Vector3.zero;
			_renderTexture.localRotation = Quaternion.identity;
		}
		// Scrolls the credits back to the start each time the screen is shown.
		dragger.JumpToPosition(Vector2.zero, false);
		base.Show();
	}
	
	public override void Hide() {
		foreach(Transform trans in transform) {
			if(trans.name != "DoNotHide") {
				trans.gameObject.SetActiveRecursively(false);
			}
		}
		
		if(_renderTexture != null) {
			DestroyImmediate(_renderTexture.gameObject);
			_renderTexture = null;
		}
		
		base.Hide();
	}

	private void OnReturn() {
		if(!_isEnabled) {
			return;
		}
		_manager.LeaveState(false);
	}
}
