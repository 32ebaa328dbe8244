/*
 * Booster selection screen that fills a wheel with a "none" entry plus one entry per booster
 * prefab, restores the saved choice, and refreshes name, stock and button texts as the wheel
 * turns. Choosing an unlocked entry enables that booster, saves it and leaves the state, while a
 * locked one opens the info popup instead. The purchase and info popups disable the screen while
 * open; their handlers unsubscribe, re-enable it and refresh stock and locks, and a completed
 * purchase plays a blink animation on every booster entry. Wheel events reach this screen only
 * between Enabled and Disabled, which add and remove the handlers.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Beltalix;

public class Boosters3D : Menu3DState {
	
	public InfoPopup		infoPopup;
	public Wheel			wheel;
	public Transform		boosterEntityPrefab;
	public Texture2D		noBoosterTexture;
	public Header3D 		header;
	public SpriteText 		boosterName;
	public SpriteText 		boosterStock;
	public SpriteText 		boosterStockText;
	public WindowButton		btnGetMore;
	public WindowButton 	btnReturn;
	public WindowButton		btnInfo;
	
	public GameObject infoButtonGameObject;
	public GameObject returnButtonGameObject;
	public GameObject getMoreButtonGameObject;
	
	public GameObject infinitySymbol;
	public SpriteText infinityText;
	
	public BuyBoostersPopup purchasePopup;
	
	public Shader blinkShader;
	
	public AudioClip unlockSound;
	public Transform unlockEffect;
	
	private bool _isEnabled = true;
	
	protected override void Init() {
		
		header.SetHeader(LanguageManager.Instance.GetText("boosterSubtitle").ToUpper());
		infinityText.Text = LanguageManager.Instance.GetText("boosterInfiniteUnlocked").ToUpper();
		boosterStockText.Text = LanguageManager.Instance.GetText("boosterStock").ToUpper();
		
		btnReturn.Setup(this, "OnReturn");
		btnReturn.SetText(LanguageManager.Instance.GetText("btnSelect").ToUpper());
		btnReturn.isBackButton = true;
		
		btnGetMore.Setup(this, "OnGetMore");
		btnGetMore.SetText(LanguageManager.Instance.GetText("btnGetMore1"));
		
		btnInfo.Setup(this, "OnInfo");
		btnInfo.SetText(LanguageManager.Instance.GetText("btnInfo").ToUpper());
		
		UpdateBoosterStock();
		// When purchases are turned off in temporary storage the get-more button is hidden for
		// good.
		if(!Beltalix.uFuga.Storage.temporary.GetBool("EnablePurchase")) {
			btnGetMore.gameObject.SetActiveRecursively(false);
		}
		
		// Runs as a coroutine because it waits a frame after building the wheel before showing the
		// saved entry.
		StartCoroutine("AddBoosters");
		UpdateAllLocks();
	}
	
	private void OnGetMore() {
		Disabled();
		// Handlers are added on each open; both the finished and cancelled paths remove both, so
		// repeated opens do not stack subscriptions.
		purchasePopup.onPurchaseFinished += OnBoosterFinished;
		purchasePopup.onPurchaseCancelled += OnBoosterCancelled;
		purchasePopup.Show();
	}
	
	private void OnBoosterFinished(string id) {
		purchasePopup.onPurchaseFinished -= OnBoosterFinished;
		purchasePopup.onPurchaseCancelled -= OnBoosterCancelled;
		Enabled();
		
		UpdateBoosterStock();
		UnlockBoosters();
	}
	
	private void OnBoosterCancelled() {
		purchasePopup.onPurchaseFinished -= OnBoosterFinished;
		purchasePopup.onPurchaseCancelled -= OnBoosterCancelled;
		Enabled();
	}
	

	private void UpdateBoosterStock() {
		boosterStock.Text = BoosterStoreManager.Instance.stock.ToString();
		
		// A stock of Int32.MaxValue counts as infinite: the infinity symbol shows and the get-more
		// button is hidden; nothing here shows that button again.
		bool isInfinited = BoosterStoreManager.Instance.stock == Int32.MaxValue;
		
		infinitySymbol.SetActiveRecursively(isInfinited);
		
		if(isInfinited) {
			getMoreButtonGameObject.SetActiveRecursively(false);
		}
	}
	
	private IEnumerator AddBoosters() {
		
		AddBooster("none", noBoosterTexture);
		foreach(KeyValuePair<BoosterManager.BoosterID, GameObject> pair in BoosterManager.Instance.GetBoosterPrefabs(false)) {
			AddBooster(pair.Key.ToString(), pair.Value.GetComponent<Booster>().uiTexture);
		}
		wheel.Build();
		
		// One frame passes between wheel.Build and selecting an entry.
		yield return 0;
		
		string selected = Beltalix.uFuga.Storage.persistent.GetString("CurrentBoosterID");
		// With no saved id the wheel falls back to the "none" entry.
		if(selected == string.Empty) {
			selected = "none";
		}
		wheel.Show(wheel.GetEntryNum(selected));
		// EnableBooster also writes the id back to persistent storage.
		EnableBooster(selected);
		StartCoroutine(UpdateTexts(wheel.GetSelected()));
	}
	
	private void AddBooster(string id, Texture2D texture) {
		// Each entry is an empty object named by the id holding one image child named
		// "BoosterImage" at double scale; UnlockShipAnim finds the image by that name.
		GameObject obj = new GameObject(id);
		Transform image = (Transform)(Instantiate(boosterEntityPrefab));
		image.name = "BoosterImage";
		image.renderer.material.mainTexture = texture;
		image.parent = obj.transform;
		image.localScale = Vector3.one * 2f;
		
		wheel.AddEntry(id, obj.transform, 0);
	}
	
	/// <summary>
	/// Unlike About3D the return shift is larger: 0.5 becomes 0.7 when entering but 0.25 when
	/// returning.
	/// </summary>
	public override void SetPathPercent(float value, bool returning) {
		if(!returning) {
			value += 0.2f;
		} else {
			value -= 0.25f;
		}
		base.SetPathPercent(value, returning);
	}
	
	public override void Disabled() {
		_isEnabled = false;
		btnReturn.Disable();
		btnGetMore.Disable();
		UpdateAllLocks();
		// With the handlers removed, turning the wheel while a popup is open neither updates texts
		// nor selects an entry.
		wheel.onEntryChanged -= WheelChanged;
		wheel.onEntrySelected -= OnWheelSelected;
		wheel.isEnabled = false;
	}

	public override void Enabled() {
		_isEnabled = true;
		btnReturn.Enable();
		btnGetMore.Enable();
		UpdateAllLocks();
		wheel.onEntryChanged += WheelChanged;
		wheel.onEntrySelected += OnWheelSelected;
		wheel.isEnabled = true;
	}
	
	public override void Show() {
		base.Show();
		UpdateAllLocks();
		UpdateBoosterStock();
	}
	
	public void WheelChanged(Wheel.Entry entry) {
		StopCoroutine("UpdateTexts");
		// Each wheel change schedules a text update after the 0.21 s delay in UpdateTexts.
		StartCoroutine(UpdateTexts(entry));
	}
	
	public void OnWheelSelected(Wheel.Entry entry) {
		OnReturn();
	}
	
	private void OnReturn() {
		if(!_isEnabled) {
			return;
		}
		
		string id = wheel.GetSelected().id;
		// An unlocked entry is enabled, saved on the wheel and the state is left; a locked one
		// opens the info popup, which can report a purchase through OnPurchaseFinished.
		if(isBoosterUnlocked(id) == 1) {
			EnableBooster(id);
			wheel.SaveEntry(id);
			_manager.LeaveState(false);
		} else {
			OnInfo();
		}
	}
	
	private void OnInfo() {
		Disabled();
		infoPopup.onPopupClosed += OnInfoPopupClosed;
		infoPopup.onPurchaseFinished += OnPurchaseFinished;
		infoPopup.ShowItem(ProgressManager.GetItemByID(wheel.GetSelected().id));
	}
	
	private void OnInfoPopupClosed() {
		Enabled();
		infoPopup.onPopupClosed -= OnInfoPopupClosed;
		infoPopup.onPurchaseFinished -= OnPurchaseFinished;
		UpdateAllLocks();
		UpdateBoosterStock();
		StartCoroutine(UpdateTexts(wheel.GetSelected()));
	}
	
	private void EnableBooster(string id) {
		// Every booster is disabled first so at most one stays enabled; choosing "none" leaves all
		// of them off.
		foreach(KeyValuePair<BoosterManager.BoosterID, GameObject> pair in BoosterManager.Instance.GetBoosterPrefabs(false)) {
			BoosterManager.Instance.Disable(pair.Key);
		}
		if(id != "none") {
			BoosterManager.Instance.Enable(StringToBoosterID(id));
		}
		
		Beltalix.uFuga.Storage.persistent.Set("CurrentBoosterID", id, true);
	}
	
	private IEnumerator UpdateTexts(Wheel.Entry entry) {
		yield return new WaitForSeconds(0.21f);
		InternalUpdateTexts(entry);
	}
	
	private void InternalUpdateTexts(Wheel.Entry entry) {
		// For a real booster there are three cases: unlocked shows the info button and the select
		// label; locked with purchases enabled hides info and relabels the button as unlock;
		// locked without purchases shows info and hides the return button.
		if(entry.id != "none") {
			// The id is known not to be "none" here, so StringToBoosterID gets a booster name.
			Booster b = (Booster)BoosterManager.Instance.GetBoosterPrefab(StringToBoosterID(entry.id), false).GetComponent("Booster");
			boosterName.Text = LanguageManager.Instance.GetText(b.nameShortLanguageId).ToUpper();
			
			if(isBoosterUnlocked(entry.id) == 1) {
				infoButtonGameObject.SetActiveRecursively(true);
				btnInfo.OnOut();
				returnButtonGameObject.SetActiveRecursively(true);
				btnReturn.SetText(LanguageManager.Instance.GetText("btnSelect").ToUpper());
			} else if(Beltalix.uFuga.Storage.temporary.GetBool("EnablePurchase")) {
				infoButtonGameObject.SetActiveRecursively(false);
				btnReturn.SetText(LanguageManager.Instance.GetText("btnUnlock").ToUpper());
			} else {
				infoButtonGameObject.SetActiveRecursively(true);
				returnButtonGameObject.SetActiveRecursively(false);
			}
		} else {
			boosterName.Text = LanguageManager.Instance.GetText("boosterNameNoneShort").ToUpper();
			infoButtonGameObject.SetActiveRecursively(false);
			btnReturn.SetText(LanguageManager.Instance.GetText("btnSelect").ToUpper());
		}
	}
	
	
	
	/// <summary>
	/// Returns 1 when unlocked and 0 when locked, checking in order: the "none" entry, the
	/// UnlockAll flag, purchases being off, a store unlock, then the progress lock; an entry is
	/// locked only when every check fails.
	/// </summary>
	private int isBoosterUnlocked(string id) {
		if(id == "none") {
			return 1;
		}
		if(Beltalix.uFuga.Storage.temporary.GetBool("UnlockAll")) {
			return 1;
		}
		if(!Beltalix.uFuga.Storage.temporary.GetBool("EnablePurchase")) {
			return 1;
		}
		if(BoosterStoreManager.HasUnlocked()) {
			return 1;
		}
		if(!ProgressManager.IsLocked(id)) {
			return 1;
		}
		return 0;
	}
	
	public void UpdateAllLocks() {
		// Does nothing while the wheel has no entry list.
		if(wheel.GetAllEntries() == null) {
			return;
		}
		foreach(Wheel.Entry entry in wheel.GetAllEntries()) {
			wheel.SetLockVisible(entry.id, !(isBoosterUnlocked(entry.id) == 1));
		}
	}
	
	private BoosterManager.BoosterID StringToBoosterID(string id) {
		// Enum.Parse throws ArgumentException for a name that is not a BoosterID, so callers
		// exclude "none" before converting.
		return (BoosterManager.BoosterID)Enum.Parse(typeof(BoosterManager.BoosterID), id);
	}
	
	
	/// <summary>
	/// Besides what OnInfoPopupClosed does for stock and texts, a completed purchase also runs the
	/// unlock animation.
	/// </summary>
	private void OnPurchaseFinished(string id) {
		Enabled();
		infoPopup.onPopupClosed -= OnInfoPopupClosed;
		infoPopup.onPurchaseFinished -= OnPurchaseFinished;
		UpdateBoosterStock();
		StartCoroutine(UpdateTexts(wheel.GetSelected()));
		UnlockBoosters();
	}
	
	
	private void UnlockBoosters() {
		foreach(Wheel.Entry entry in wheel.GetAllEntries()) {
			if(entry.id != "none") {
				// One coroutine per booster entry, all running at once, with the unlock sound
				// played once after starting them.
				StartCoroutine("UnlockShipAnim", entry);
			}
		}
		AudioManager.Instance.Play("unlock", unlockSound);
	}
	
	
	/// <summary>
	/// Spawns the unlock effect at the entry, then swaps its material between blinkShader and the
	/// original shader at shrinking intervals, about 0.69 s of waits in total, always ending on the
	/// original shader.
	/// </summary>
	private IEnumerator UnlockShipAnim(Wheel.Entry entry) {
		Debug.Log("Unlock: " + entry.id);

		Instantiate(unlockEffect, entry.transform.position, Quaternion.identity);
		// Reading renderer.material gives this object its own material instance, so swapping
		// shaders affects only this entry.
		Material mat = entry.transform.Find("BoosterImage").renderer.material;
		if(mat == null) {
			yield break;
		}
		Shader orgShader = mat.shader;

		yield return new WaitForSeconds(0.2f);

		mat.shader = blinkShader;

		yield return new WaitForSeconds(0.2f);

		mat.shader = orgShader;

		yield return new WaitForSeconds(0.05f);

		mat.shader = blinkShader;

		yield return new WaitForSeconds(0.1f);

		mat.shader = orgShader;

		yield return new WaitForSeconds(0.05f);

		mat.shader = blinkShader;

		yield return new WaitForSeconds(0.03f);

		mat.shader = orgShader;

		yield return new WaitForSeconds(0.05f);

		mat.shader = blinkShader;

		yield return new WaitForSeconds(0.01f);

		mat.shader = orgShader;
	}
}
