/*
 * Builds the extras menu at startup by stacking instantiated buttons and divider lines down a
 * container. Each button is wired to a handler by method name. Enabled and Disabled switch all
 * registered buttons and a flag that every handler checks first. Each handler logs a metrics
 * event, then changes menu state, leaves for the tutorial, or opens a leaderboard or achievement
 * dialog.
 */
using UnityEngine;
using System.Collections;
using Beltalix;
using Beltalix.uFuga;

public class Extras3D : Menu3DState {
	/* Object references */
	public Header3D header;
	public Transform windowContainer, windowLine, windowButton;
	
	/* Internal vars */
	private float _windowHeight = 0;
	/// <summary>
	/// Every button that Enabled and Disabled must reach, including the scene-placed btnReturn.
	/// Lines are not stored here.
	/// </summary>
	private ArrayList _buttons;
	private WindowButton btnHowToPlay, btnStats, btnLeaderboards, btnAchievements, btnWallpapers, btnAbout;
	public WindowButton btnReturn;
	public Popup popup;
	private bool _isEnabled = true;

   /// <summary>
   /// The order of AddWindowButton and AddLine calls fixes the vertical layout. For example, the
   /// first line sits at 0, How to Play at -0.12, the next line at -1.09, and Stats at -1.21.
   /// </summary>
   protected override void Init() {
		header.SetHeader(LanguageManager.Instance.GetText("extrasSubtitle"));
		
		_buttons = new ArrayList();
		AddLine();
		
		btnHowToPlay = AddWindowButton("OnHowToPlay");
		btnHowToPlay.SetText(LanguageManager.Instance.GetText("btnHowToPlay"));
		AddLine();
		
		btnStats = AddWindowButton("OnStats");
		btnStats.SetText(LanguageManager.Instance.GetText("btnStats"));
		
		// btnReturn is not instantiated, so it takes no space in the stack, but it is still
		// registered for enabling.
		btnReturn.SetText(LanguageManager.Instance.GetText("btnReturn"));
		btnReturn.Setup(this, "OnReturn");
		btnReturn.isBackButton = true;
		_buttons.Add(btnReturn);
		AddLine();
		
		btnLeaderboards = AddWindowButton("OnLeaderboards");
		btnLeaderboards.SetText(LanguageManager.Instance.GetText("btnLeaderboards"));
      
      // The achievements row and its line appear only when this flag is set. Otherwise About moves
      // up by 1.09.
      if (Storage.temporary.GetBool("EnableAchievements")) {
		   AddLine();
		   
		   btnAchievements = AddWindowButton("OnAchivemenets");
		   btnAchievements.SetText(LanguageManager.Instance.GetText("btnAchievements"));
      }
		
		AddLine();
		
		btnAbout = AddWindowButton("OnAbout");
		btnAbout.SetText(LanguageManager.Instance.GetText("btnAbout"));
		
		AddLine();
   }

   /// <summary>
   /// Shifts the path position by +0.2 when entering and -0.25 when returning. For example, 0.5
   /// becomes 0.7 when entering and 0.25 when returning.
   /// </summary>
   public override void SetPathPercent(float value, bool returning) {
	   if (!returning)
		   value += 0.2f;
	   else
		   value -= 0.25f;
	   
	   base.SetPathPercent(value, returning);
   }

	/// <summary>
	/// Copies the container's layer to the clone and its immediate children, then places the clone
	/// at the current offset.
	/// </summary>
	private WindowButton AddWindowButton(string method) {
		GameObject newObj = (GameObject) Instantiate(windowButton.gameObject);
		WindowButton newButton = (WindowButton) newObj.GetComponent("WindowButton");
		newButton.Setup(this, method);
		newObj.transform.parent = windowContainer.transform;
		newObj.transform.localPosition = new Vector3(0, -_windowHeight, -0.1f);
		newObj.transform.rotation = windowContainer.transform.rotation;
		newObj.layer = windowContainer.gameObject.layer;
		foreach (Transform t in newObj.transform) {
			t.gameObject.layer = windowContainer.gameObject.layer;
		}
		
		_buttons.Add(newButton);
		
		_windowHeight += 0.97f;
		
		return newButton;
	}
	
	private void AddLine() {
		GameObject newLine = (GameObject) Instantiate(windowLine.gameObject);
		newLine.transform.parent = windowContainer.transform;
		newLine.transform.localPosition = new Vector3(0, -_windowHeight, -0.1f);
		newLine.transform.rotation = windowContainer.transform.rotation;
		newLine.layer = windowContainer.gameObject.layer;
		
		_windowHeight += 0.12f;
	}
   
   public override void Disabled() {
	   _isEnabled = false;
	   
	   foreach (WindowButton but in _buttons)
		   but.Disable();
   }
   public override void Enabled() {
	   _isEnabled = true;
	   
	   foreach (WindowButton but in _buttons)
		   but.Enable();
   }
   
   private void OnHowToPlay() {
	   // Handlers return early while the menu is disabled, so clicks during transitions do
	   // nothing.
	   if (!_isEnabled)
		   return;
	   
	   Metrics.LogEvent(Metrics.CATEGORY.BtnHowToPlay, "show");
	   
	   // Tells the tutorial to come back to Menu3D with the extras internal state before leaving.
	   GlobalGameManager.Instance.internalStateAfterTutorial = "extras";
	   
	   ArrayList states = new ArrayList();
	   states.Add("Menu3D");
	   GlobalGameManager.Instance.statesAfterTutorial = states;
	   
	   _manager.GotoExternalState("Tutorial");
   }
   private void OnStats() {
	   if (!_isEnabled)
		   return;
	   
	   Metrics.LogEvent(Metrics.CATEGORY.BtnStats, "show");
	   
		_manager.GotoState("stats", false);
   }
   private void OnLeaderboards() {
	   if (!_isEnabled)
		   return;
	   
	   Metrics.LogEvent(Metrics.CATEGORY.BtnScores, "show");
	   
	   LeaderboardManager.Instance.OpenLeaderboardDialog();
   }
   private void OnAchivemenets() {
	   if (!_isEnabled)
		   return;
	   
	   Metrics.LogEvent(Metrics.CATEGORY.BtnAchievements, "show");
	   
	   AchievementManager.Instance.OpenAchievementDialog();
   }
   private void OnWallpapers() {
	   if (!_isEnabled)
		   return;
	   
	   Metrics.LogEvent(Metrics.CATEGORY.BtnWallpaper, "show");
	   
		_manager.GotoState("wallpapers", false);
   }   
   private void OnAbout() {
	   if (!_isEnabled)
		   return;
	   
	   Metrics.LogEvent(Metrics.CATEGORY.BtnAbout, "show");
	   
		_manager.GotoState("about", false);
   }
   private void OnReturn() {
	   if (!_isEnabled)
		   return;
	   
		_manager.LeaveState(false);
   }
}
