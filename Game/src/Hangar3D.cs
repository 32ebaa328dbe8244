/*
 * Builds the ship wheel once in Init, then alternates between Enabled and Disabled as the manager
 * moves states or a popup opens. The _isEnabled flag, the buttons and the wheel subscriptions all
 * switch together, so every handler returns early while a popup is up. OnPlay runs three checks in
 * order: lock, then booster stock, then start. Each popup close handler unsubscribes itself and
 * re-enables; the booster path also runs OnPlay again to repeat the checks.
 */
using UnityEngine;
using System.Collections;
using Beltalix;
using Beltalix.uFuga;

/// <summary>
/// The menu's root ("hangar"): the ships of ShipList on a wheel, a locked one opens its info,
/// play stores the ship as "currentShipID" and starts its level (with a booster enabled and none
/// in stock it asks first, as a restart in the game does); the other buttons lead to the other
/// states.
/// </summary>
public class Hangar3D : Menu3DState {
	
	public Wheel wheel;
	public Transform shipEntityPrefab;
	public SpriteText shipName;
	public InfoPopup infoPopup;
	public WindowButton btnPlay;
	public WindowButton btnBoosters;
	public WindowButton btnProgress;
	public WindowButton btnExtras;
	public WindowButton btnOptions;
	
	private WindowButton[] _buttons;
	/// <summary>
	/// Starts true and is set only by Enabled and Disabled; while false, the button and wheel
	/// handlers do nothing.
	/// </summary>
	private bool _isEnabled = true;
	
	protected override void Init() {
		_buttons = new WindowButton[] { btnPlay, btnBoosters, btnProgress, btnExtras, btnOptions };
		btnPlay.Setup(this, "OnPlay");
		btnPlay.SetText(LanguageManager.Instance.GetText("btnPlay").ToUpper());
		btnBoosters.Setup(this, "OnBoosters");
		btnBoosters.SetText(LanguageManager.Instance.GetText("boosterSubtitle").ToUpper());
		btnProgress.Setup(this, "OnProgress");
		btnProgress.SetText(LanguageManager.Instance.GetText("progressSubtitle").ToUpper());
		btnExtras.Setup(this, "OnExtras");
		btnExtras.SetText(LanguageManager.Instance.GetText("extrasSubtitle").ToUpper());
		btnOptions.Setup(this, "OnOptions");
		btnOptions.SetText(LanguageManager.Instance.GetText("optionsSubtitle").ToUpper());
		
		// Every entry gets order 0, so the wheel keeps ShipList's order.
		foreach(ShipList.Ship ship in ShipList.Instance.GetAll()) {
			GameObject obj = new GameObject(ship.id);
			Transform image = (Transform)Instantiate(shipEntityPrefab);
			image.name = "ShipImage";
			image.renderer.material.mainTexture = ship.vehicle.shipSprite;
			image.parent = obj.transform;
			wheel.AddEntry(ship.id, obj.transform, 0);
		}
		// Called after all entries are added, since Build spaces them by 360 divided by their
		// count.
		wheel.Build();
	}
	
	public override void Enabled() {
		_isEnabled = true;
		foreach(WindowButton button in _buttons) button.Enable();
		// Enabled must follow a Disabled: += adds a handler again on each call, so two Enabled
		// calls in a row would run each handler twice.
		wheel.onEntryChanged += OnWheelChanged;
		wheel.onEntrySelected += OnWheelSelected;
		wheel.isEnabled = true;
		UpdateShip();
	}
	
	public override void Disabled() {
		_isEnabled = false;
		foreach(WindowButton button in _buttons) button.Disable();
		wheel.onEntryChanged -= OnWheelChanged;
		wheel.onEntrySelected -= OnWheelSelected;
		wheel.isEnabled = false;
	}
	
	private void OnWheelChanged(Wheel.Entry entry) {
		UpdateShip();
	}
	
	private void OnWheelSelected(Wheel.Entry entry) {
		OnPlay();
	}
	
	private void UpdateShip() {
		// The text key is the selected ship's id with "Name" appended.
		shipName.Text = LanguageManager.Instance.GetText(wheel.GetSelected().id + "Name").ToUpper();
		foreach(Wheel.Entry entry in wheel.GetAllEntries()) {
			wheel.SetLockVisible(entry.id, IsLocked(entry.id));
		}
	}
	
	/// <summary>
	/// A ship the player owns from the start is never locked; the others follow their progress item.
	/// </summary>
	private bool IsLocked(string id) {
		// The temporary "UnlockAll" flag unlocks every ship for this run without touching
		// progress.
		if(ShipList.Instance.GetShipById(id).vehicle.preOwn || Storage.temporary.GetBool("UnlockAll")) {
			return false;
		}
		return ProgressManager.IsLocked(id);
	}
	
	private void OnPlay() {
		if(!_isEnabled) return;
		
		string id = wheel.GetSelected().id;
		if(IsLocked(id)) {
			// Disabled runs before the popup so presses behind it are ignored; OnInfoPopupClosed
			// re-enables.
			Disabled();
			infoPopup.onPopupClosed += OnInfoPopupClosed;
			infoPopup.ShowItem(ProgressManager.GetItemByID(id));
			return;
		}
		// Asks only when a booster is chosen and the stock is zero or below; with no booster
		// chosen, play goes ahead.
		if(BoosterStoreManager.Instance.stock <= 0 && BoosterManager.Instance.enabledBoosterID != BoosterManager.BoosterID.None) {
			Disabled();
			LanguageManager text = LanguageManager.Instance;
			PopupManager.Instance.ShowMessageWithButtons(text.GetText("outofboostersHeader"), text.GetText("outofboostersText"), text.GetText("outofboostersButtonBuyMore"), text.GetText("outofboostersButtonPlayAnyway"), OnOutOfBoosters);
			return;
		}
		
		// Saved under the wheel's name, so the next Build turns back to this ship.
		wheel.SaveEntry(id);
		Storage.persistent.Set("currentShipID", id, true);
		ArrayList path = new ArrayList();
		path.Add("Game");
		path.Add("Level_" + id);
		_manager.GotoExternalState(path);
	}
	
	/// <summary>
	/// Button 0 buys more, and play asks again once the popup closes; the other drops the booster
	/// and plays.
	/// </summary>
	private void OnOutOfBoosters(int pButton) {
		if(pButton == 0) {
			infoPopup.boosterPopup.onPurchaseFinished += OnBoostersBought;
			infoPopup.boosterPopup.onPurchaseCancelled += OnBoostersClosed;
			infoPopup.boosterPopup.Show();
			return;
		}
		// Clearing the chosen booster lets the repeated OnPlay pass the stock check.
		Storage.persistent.Set("CurrentBoosterID", string.Empty, true);
		BoosterManager.Instance.Enable(BoosterManager.Instance.enabledBoosterID, false);
		OnBoostersClosed();
	}
	
	private void OnBoostersBought(string id) {
		OnBoostersClosed();
	}
	
	private void OnBoostersClosed() {
		// Both handlers are removed first, so a later purchase or cancel cannot call this again.
		infoPopup.boosterPopup.onPurchaseFinished -= OnBoostersBought;
		infoPopup.boosterPopup.onPurchaseCancelled -= OnBoostersClosed;
		// Enabled must run before OnPlay, because OnPlay returns at once while _isEnabled is
		// false. If the stock is still empty, the question is asked again.
		Enabled();
		OnPlay();
	}
	
	private void OnInfoPopupClosed() {
		infoPopup.onPopupClosed -= OnInfoPopupClosed;
		Enabled();
	}
	
	private void OnBoosters() {
		if(_isEnabled) _manager.GotoState("boosters", false);
	}
	
	private void OnProgress() {
		if(_isEnabled) _manager.GotoState("progress", false);
	}
	
	private void OnExtras() {
		if(_isEnabled) _manager.GotoState("extras", false);
	}
	
	private void OnOptions() {
		if(_isEnabled) _manager.GotoState("options", false);
	}
}
