/*
 * Runs the pause popup. Init localizes the three buttons and binds them to handlers by name.
 * TweenIn logs the pause, shows the backdrop and buttons, then freezes game time and raises the
 * interface camera above other cameras. TweenOut restores time and camera depth, waits one frame
 * and hides everything again. Restarting uses the same out-of-boosters prompt and purchase-popup
 * handlers as the gameover screen.
 */
using System.Collections;
using UnityEngine;

using Beltalix.uFuga;
using Beltalix;
using System.Collections.Generic;

//Popup that is displayed on pause.
public class PauseInternalState : InternalState
{

	public Camera interfaceCamera;
	public UIButton btnContinue;
	public UIButton btnRestart;
	public UIButton btnQuit;
	
	public Transform window;
	public GameObject blackFade;
	public BuyBoostersPopup buyBoostersPopup;

	// Use this for initialization
	public override void Init()
	{
		btnContinue.Text = LanguageManager.Instance.GetText("btnContinue");
		btnRestart.Text = LanguageManager.Instance.GetText("btnRestart");
		btnQuit.Text = LanguageManager.Instance.GetText("btnQuit");
		
		SetupButton(btnContinue.transform, "OnContinue");
		SetupButton(btnRestart.transform, "OnRestart");
		SetupButton(btnQuit.transform, "OnQuit");
		
		base.Init();
	}
	
	public override IEnumerator TweenIn(float time)
	{
		Metrics.LogEvent(Metrics.CATEGORY.Pause, "paused");
		
		//Show black fade panel.
		blackFade.gameObject.SetActiveRecursively(true);
		
		//Show menu buttons.
		btnContinue.gameObject.SetActiveRecursively(true);
		btnRestart.gameObject.SetActiveRecursively(true);
		btnQuit.gameObject.SetActiveRecursively(true);
		
		CompleteTweenedIn();
		//Pause game.
		Time.timeScale = 0f;
		// Time.timeScale 0 stops scaled time; depth 9 draws this camera over cameras of lower
		// depth, and TweenOut puts it back to 1.
		interfaceCamera.depth = 9;
		ScreenDimController.Allow();
		yield break;
	}
	
	public override IEnumerator TweenOut(float time)
	{
		//Resume game.
		Time.timeScale = 1f;
		interfaceCamera.depth = 1;
		
		// Waits one frame after resuming before hiding the backdrop and buttons.
		yield return 0;
		
		//Deactivate components
		blackFade.gameObject.SetActiveRecursively(false);
		// Resets the continue button's state before it is hidden, so it shows state 0 next time
		// the popup opens.
		btnContinue.SetState(0);
		btnContinue.gameObject.SetActiveRecursively(false);
		btnRestart.gameObject.SetActiveRecursively(false);
		btnQuit.gameObject.SetActiveRecursively(false);
		
		CompleteTweenedOut();
	}
	
	IEnumerator SetActiveIn(GameObject pObject, float pTime, bool pActive)
	{
		// WaitForSeconds runs on scaled time, so while Time.timeScale is 0 this wait does not
		// finish.
		yield return new WaitForSeconds(pTime);
		pObject.SetActiveRecursively(pActive);
	}
	
	//Close pause window and resume game.
	void OnContinue()
	{
		Metrics.LogEvent(Metrics.CATEGORY.Pause, "unpause");
		
		_manager.GotoInternalState("Game");
	}
	
	private void BoosterWindowCancelled()
	{
		// Unsubscribes before OnRestart, which may show the prompt and subscribe again, so
		// handlers never stack up.
		buyBoostersPopup.onPurchaseFinished -= BoosterWindowFinished;
		buyBoostersPopup.onPurchaseCancelled -= BoosterWindowCancelled;
		OnRestart();
	}

	private void BoosterWindowFinished(string id)
	{
		buyBoostersPopup.onPurchaseFinished -= BoosterWindowFinished;
		buyBoostersPopup.onPurchaseCancelled -= BoosterWindowCancelled;
		OnRestart();
	}
	
	private void OnPressedRestartBoosterButton(int pButton)
	{
		// Index 0 opens the store and returns to OnRestart when it finishes or is cancelled; other
		// indices clear the saved booster and restart without it.
		if (pButton == 0)
		{
			buyBoostersPopup.onPurchaseFinished += BoosterWindowFinished;
			buyBoostersPopup.onPurchaseCancelled += BoosterWindowCancelled;
			buyBoostersPopup.Show();
		}
		else
		{
			Storage.persistent.Set("CurrentBoosterID", string.Empty, true);
			BoosterManager.Instance.Enable(BoosterManager.Instance.enabledBoosterID, false);

			OnRestart();
		}
	}
	
	//Restart level.
	void OnRestart()
	{
		// Logged before the stock check, so it is recorded even when the prompt appears and again
		// on each retry through the booster handlers.
		Metrics.LogEvent(Metrics.CATEGORY.Pause, "restart");

		if (BoosterStoreManager.Instance.stock <= 0 && BoosterManager.Instance.enabledBoosterID != BoosterManager.BoosterID.None)
		{
			string _header = LanguageManager.Instance.GetText("outofboostersHeader");
			string _text = LanguageManager.Instance.GetText("outofboostersText");
			string _buttonBuyMore = LanguageManager.Instance.GetText("outofboostersButtonBuyMore");
			string _buttonPlayAnyway = LanguageManager.Instance.GetText("outofboostersButtonPlayAnyway");
			PopupManager.Instance.ShowMessageWithButtons(_header, _text, _buttonBuyMore, _buttonPlayAnyway, OnPressedRestartBoosterButton);
		}
		else
		{
			ArrayList _path = new ArrayList();
			_path.Add("Game");
			// The level scene name is built from the current ship ID, e.g. "Level_<shipID>" under
			// "Game".
			_path.Add("Level_" + Storage.persistent.GetString("currentShipID"));
			_manager.GotoExternalState(_path);
		}
	}
	
	//Quit game, return to hangar menu.
	void OnQuit()
	{
		Metrics.LogEvent(Metrics.CATEGORY.Pause, "quit");
		
		_manager.GotoExternalState("Menu3D", "hangar");
	}
}
