/*
 * Builds an options menu at Init by stacking separator lines and buttons down a window, and binds
 * each button to a handler by method name. Sound and music toggles mute through AudioManager,
 * store the choice in settings and log a metric only when the user triggers them. The quality
 * button only picks a pending level, which is applied on return with a popup shown around the
 * switch. Reset asks for confirmation outside the editor. It then clears persistent storage,
 * progress, achievements and stats in a coroutine. Disabled and Enabled switch a flag that most
 * handlers check, together with every button's own state.
 */
using UnityEngine;
using System.Collections;

public class Options3D : Menu3DState {

	public Transform window;
	public Transform windowLine;
	public Transform windowButton;

	public Header3D header;

	/// <summary>
	/// Holds every created button plus btnReturn, so Disabled and Enabled can switch them all at
	/// once.
	/// </summary>
	private ArrayList _buttons;
    private WindowButton btnSound;
    private WindowButton btnMusic;
    private WindowButton btnQuality;
    private WindowButton btnVibration;
	private WindowButton btnRestorePurchases;
    private WindowButton btnReset;
    private WindowButton btnFullscreen;
	public WindowButton btnReturn;
	/// <summary>
	/// Running vertical offset for the next line or button; each line adds 0.12 and each button
	/// 0.97. Trace: the first line sits at y = 0.3, leaving -0.18, so the first button sits at y =
	/// 0.18, leaving 0.79.
	/// </summary>
	private float _windowHeight = -0.3f;
	/// <summary>
	/// Quality level to apply when leaving the menu; it starts as the current level.
	/// </summary>
	private QualityLevel _exitQuality;
	private bool _isEnabled = true;
	public Popup popup;

	protected override void Init()
	{
		header.SetHeader(Beltalix.LanguageManager.Instance.GetText("optionsSubtitle"));
		_buttons = new ArrayList();

		AddLine();
		btnSound = AddWindowButton("OnSound");

		AddLine();
		btnMusic = AddWindowButton("OnMusic");

		AddLine();
		btnQuality = AddWindowButton("OnQuality");

		btnVibration = null;

		// The restore button and its separator exist only when the temporary storage flag is true,
		// and every later row moves down by one line plus one button.
		if(Beltalix.uFuga.Storage.temporary.GetBool("EnablePurchase"))
		{
			AddLine();
			btnRestorePurchases = AddWindowButton("OnRestorePurchases");
			btnRestorePurchases.SetText(Beltalix.LanguageManager.Instance.GetText("btnRestorePurchases"));
		}

		AddLine();
		btnReset = AddWindowButton("OnReset");

		AddLine();

		// btnReturn is not positioned here; it is wired like the others and added to _buttons so
		// it is also disabled with them.
		_windowHeight+=0.97f;
		btnReturn.SetText(Beltalix.LanguageManager.Instance.GetText("btnReturn"));
		btnReturn.Setup(this, "OnReturn");
		btnReturn.isBackButton = true;
		_buttons.Add(btnReturn);

		btnReset.SetText(Beltalix.LanguageManager.Instance.GetText("btnReset"));

		// measure is false so the initial sync sets labels and stored settings without logging
		// metrics; this needs btnSound and btnMusic to exist already.
		SetSoundMute(AudioManager.Instance.IsSoundMuted(), false);
		SetMusicMute(AudioManager.Instance.IsMusicMuted(), false);
		_exitQuality = QualityManager.GetQuality();
		UpdateQuality();
	}

	public override void SetPathPercent(float value, bool returning)
	{
		base.SetPathPercent(value, returning);
	}

	private WindowButton AddWindowButton(string method)
	{
		// The prefab clone is cast to Transform and its WindowButton component is looked up by
		// name.
		WindowButton wb = (WindowButton)((Transform)Instantiate(windowButton)).GetComponent("WindowButton");
		wb.Setup(this, method);
		// Parenting to the window first places the button relative to it; Unity keeps world
		// position when the parent changes, so reparenting below keeps it in place.
		wb.transform.parent = window.transform;
		wb.transform.localPosition = new Vector3(0, -_windowHeight, -0.1f);
		wb.transform.rotation = window.transform.rotation;
		wb.gameObject.layer = window.gameObject.layer;

		// Layer is set on direct children too, since layers are not inherited from the parent.
		foreach (Transform tr in wb.transform)
		{
			tr.gameObject.layer = window.gameObject.layer;
		}

		_buttons.Add(wb);
		_windowHeight+=0.97f;
		wb.transform.parent = transform;
		return wb;
	}

	private void AddLine()
	{
		Transform line = (Transform)Instantiate(windowLine);
		line.parent = window.transform;
		line.localPosition = new Vector3(0, -_windowHeight, -0.1f);
		line.transform.rotation = window.transform.rotation;
		line.gameObject.layer = window.gameObject.layer;
		_windowHeight+=0.12f;
	}

	public override void Show()
	{
		// The fullscreen label is refreshed on each Show to match the current screen mode.
		SetFullscreen(Screen.fullScreen);
		base.Show ();
	}

	public override void Disabled()
	{
		_isEnabled = false;

		foreach (WindowButton wb in _buttons)
		{
			wb.Disable();
		}
	}

	public override void Enabled()
	{
		_isEnabled = true;
		foreach (WindowButton wb in _buttons)
		{
			wb.Enable();
		}
	}

	private void OnSound()
	{
		// Clicks are ignored while the menu is disabled.
		if(!_isEnabled) return;
		SetSoundMute( !AudioManager.Instance.IsSoundMuted(), true);
	}	

	/// <summary>
	/// Mutes or unmutes, updates the label to match and stores the state under "SoundMuted".
	/// </summary>
	private void SetSoundMute(bool mute, bool measure)
	{
		if(mute)
		{
			AudioManager.Instance.MuteSound();
			btnSound.SetText(Beltalix.LanguageManager.Instance.GetText("btnSoundOff"));
			Beltalix.uFuga.Storage.settings.Set("SoundMuted", true, true);

			if(measure)
				Metrics.LogEvent( Metrics.CATEGORY.APP, "muteSound" );
		}
		else
		{
			AudioManager.Instance.UnmuteSound();
            btnSound.SetText(Beltalix.LanguageManager.Instance.GetText("btnSoundOn"));
            Beltalix.uFuga.Storage.settings.Set("SoundMuted", false, true);

			if(measure)
				Metrics.LogEvent( Metrics.CATEGORY.APP, "unmuteSound" );
		}
	}

	private void OnMusic()
	{
		if(!_isEnabled) return;
		SetMusicMute( !AudioManager.Instance.IsMusicMuted(), true);
	}

	private void SetMusicMute(bool mute, bool measure)
	{
		if(mute)
		{
			AudioManager.Instance.MuteMusic();
			btnMusic.SetText(Beltalix.LanguageManager.Instance.GetText("btnMusicOff"));
			Beltalix.uFuga.Storage.settings.Set("MusicMuted", true, true);

			if(measure)
				Metrics.LogEvent( Metrics.CATEGORY.APP, "muteMusic" );
		}
		else
		{
			AudioManager.Instance.UnmuteMusic();
			btnMusic.SetText(Beltalix.LanguageManager.Instance.GetText("btnMusicOn"));
			Beltalix.uFuga.Storage.settings.Set("MusicMuted", false, true);

			if(measure)
				Metrics.LogEvent( Metrics.CATEGORY.APP, "unmuteMusic" );
		}
	}

	private void OnVibration()
	{
		if(!_isEnabled) return;
		SetVibration( !Beltalix.uFuga.Storage.settings.GetBool("AllowVibration"), true);
	}	

	private void SetVibration(bool allow, bool measure)
	{
		if(allow)
		{
			btnVibration.SetText(Beltalix.LanguageManager.Instance.GetText("btnVibrationOn"));
			Beltalix.uFuga.Storage.settings.Set("AllowVibration", true, true);

			if(measure)
				Metrics.LogEvent( Metrics.CATEGORY.APP, "vibrationOn" );
		}
		else
		{
			btnVibration.SetText(Beltalix.LanguageManager.Instance.GetText("btnVibrationOff"));
			Beltalix.uFuga.Storage.settings.Set("AllowVibration", false, true);

			if(measure)
				Metrics.LogEvent( Metrics.CATEGORY.APP, "vibrationOff" );
		}
	}

	private void OnFullscreen()
	{
		// Toggles the real screen mode first, then updates the label to the new value.
		bool full = !Screen.fullScreen;
		Screen.fullScreen = full;
		SetFullscreen(full);
	}

	private void SetFullscreen(bool fullscreen)
	{
		// Returns without change while no fullscreen button exists.
		if(btnFullscreen == null) return;
		
		if(fullscreen)
		{
			btnFullscreen.SetText(Beltalix.LanguageManager.Instance.GetText("btnFullscreenOff"));
		}
		else 
		{
			btnFullscreen.SetText(Beltalix.LanguageManager.Instance.GetText("btnFullscreenOn"));
		}
	}

	private void OnRestorePurchases()
	{
		if(!_isEnabled) return;
		Metrics.LogEvent( Metrics.CATEGORY.APP, "restorePurchases" );
		// The coroutine shows the wait popup, waits one second, then calls RestorePurchases with
		// OnRestorePurchasesComplete as callback.
		StartCoroutine("InternalRestorePurchases");
	}

	private IEnumerator InternalRestorePurchases()
	{
		popup.Show();
		yield return new WaitForSeconds(1);
		Beltalix.PurchaseManager.Instance.RestorePurchases(OnRestorePurchasesComplete);
	}

	/// <summary>
	/// Hides the wait popup and reports success or failure in a message popup.
	/// </summary>
	private void OnRestorePurchasesComplete(bool succsess)
	{
		popup.Hide();
		string title =  Beltalix.LanguageManager.Instance.GetText("restorePopupTitle");
		string msg = string.Empty;

		if(succsess)
		{
			msg = Beltalix.LanguageManager.Instance.GetText("restorePopupMsgSuccess");
		}
		else
		{
			msg = Beltalix.LanguageManager.Instance.GetText("restorePopupMsgFailed");
		}

		string okButton =  Beltalix.LanguageManager.Instance.GetText("restorePopupBtn");
		Beltalix.PopupManager.Instance.ShowMessageWithButton(title, msg, okButton);
	}

	private void OnReset()
	{	
		if(!_isEnabled) return;
		Metrics.LogEvent( Metrics.CATEGORY.APP, "resetTry" );		

		// In the editor the reset goes ahead without a confirmation popup.
		if(Application.isEditor)
		{
			OnResetConfirm();
		}
		else
		{
			string title = Beltalix.LanguageManager.Instance.GetText("resetWarningHeader");
			string msg =  Beltalix.LanguageManager.Instance.GetText("resetWarningText");
			string yes =  Beltalix.LanguageManager.Instance.GetText("resetYes");
			string no =  Beltalix.LanguageManager.Instance.GetText("resetNo");

			Beltalix.PopupManager.Instance.ShowMessageWithButtons(title, msg, no, yes, OnResetPopupClicked);
		}

		if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
		{
			OnResetConfirm();
		}
	}

	private void OnResetPopupClicked(int num)
	{
		// Only button index 1 confirms; any other index does nothing.
		if(num == 1)
		{
			OnResetConfirm();
		}
	}

	private void OnResetCancel()
	{
		Metrics.LogEvent( Metrics.CATEGORY.APP, "resetCancelled" );
	}

	private void OnResetConfirm()
	{
		popup.Show();
		StartCoroutine("ResetCoroutine");
	}

	/// <summary>
	/// Half-second pauses before and after the wipe keep the wait popup on screen while persistent
	/// storage, progress, achievements and stats are cleared.
	/// </summary>
	private IEnumerator ResetCoroutine()
	{
		print ("RESET");
		yield return new WaitForSeconds(0.5f);

		Metrics.LogEvent( Metrics.CATEGORY.APP, "resetConfirmed" );
		Beltalix.uFuga.Storage.persistent.Delete();

		ProgressManager.Clear();
		Beltalix.AchievementManager.Instance.Reset();
		Beltalix.StatsManager.Instance.ResetAll();

		yield return new WaitForSeconds(0.5f);
		popup.Hide();
	}

	private void OnReturn()
	{
		StartCoroutine("InternalOnReturn");
	}

	private void UpdateQuality()
	{
		if(btnQuality != null)
		{
			// The lookup key is "quality" followed by the enum value's name, and the result fills
			// the "btnQuality" text.
			string qualitystring = Beltalix.LanguageManager.Instance.GetText("quality" + _exitQuality.ToString());
			btnQuality.SetText(Beltalix.LanguageManager.Instance.GetText("btnQuality", qualitystring));
		}
	}

	private void OnQuality()
	{
		// Only cycles the pending level and its label; nothing is applied until return.
		_exitQuality = QualityManager.GetNextQuality(_exitQuality);
		UpdateQuality();
	}

	private IEnumerator InternalOnReturn()
	{	
		// Does nothing while disabled.
		if(!_isEnabled) yield break;

		// If the pending quality differs, it is applied between two half-second pauses behind the
		// popup, and the menu goes to the external state "Menu3D"; otherwise it just leaves this
		// state.
		if(_exitQuality != QualityManager.GetQuality())
		{
			popup.Show();
			yield return new WaitForSeconds(0.5f);
			QualityManager.Instance.SetQuality(_exitQuality);
			yield return new WaitForSeconds(0.5f);
			popup.Hide();
			_manager.GotoExternalState("Menu3D");
		}
		else
		{
			_manager.LeaveState();
		}
	}
}
