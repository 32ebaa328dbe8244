/*
 * Shows details for one ship or booster and lets the player unlock it. ShowItem fills the texts,
 * preview image and stat meters, and decides whether the unlock button appears. OnUnlock opens the
 * booster popup for boosters or starts a ship purchase through PurchaseManager. The results of
 * either route come back here as callbacks or events. The _enabled flag gates OnUnlock and
 * OnReturn, so input is ignored while hidden. A completed purchase raises onPurchaseFinished and
 * closes the popup, which raises onPopupClosed.
 */
using System;
using UnityEngine;
using Beltalix;
using Beltalix.uFuga;

public class InfoPopup : Popup {
	/// <summary>
	/// Set after the first ShowItem, so labels, button callbacks and the container's original x are
	/// captured only once.
	/// </summary>
	private bool _hasSetup;
	public BuyBoostersPopup boosterPopup;
	public Popup waitPopup;
	public WindowButton btnReturn;
	public WindowButton btnUnlock;
	public SpriteText nameText;
	public SpriteText descriptionText;
	public SpriteText speedText;
	public SpriteText handlingText;
	public SpriteText scoreText;
	public Transform speedMeter;
	public Transform handlingMeter;
	public Transform scoreMeter;
	public Transform imageContainer;
	GameObject _itemImage;
	public GameObject meters;
	float _orgX;
	bool _isBooster;
	string shipID;
	public delegate void PurchaseFinishedHandler (string productID);
	public event PurchaseFinishedHandler onPurchaseFinished;
	public delegate void PopupClosedHandler ();
	public event PopupClosedHandler onPopupClosed;
	/// <summary>
	/// True from ShowItem until OnReturn; OnUnlock and OnReturn do nothing while it is false.
	/// </summary>
	bool _enabled;
	ProgressItem _currentItem;

	void OnEnable () {
		boosterPopup.onPurchaseFinished += new BuyBoostersPopup.PurchaseFinishedHandler (OnBoosterFinished);
		boosterPopup.onPurchaseCancelled += new BuyBoostersPopup.PurchaseCandelledHandler (OnBoosterCancelled);
	}

	void OnDisable () {
		boosterPopup.onPurchaseFinished -= new BuyBoostersPopup.PurchaseFinishedHandler (OnBoosterFinished);
		boosterPopup.onPurchaseCancelled -= new BuyBoostersPopup.PurchaseCandelledHandler (OnBoosterCancelled);
	}

	public void ShowItem (ProgressItem item) {
		_currentItem = item;
		Show ();
		_enabled = true;

		// Each call builds a fresh preview, so the previous item's image is destroyed first.
		if (_itemImage != null) {
			Destroy (_itemImage);
		}

		if (!_hasSetup) {
			// Read before any booster recentres the container, so ships always go back to the
			// first-seen x.
			_orgX = imageContainer.transform.localPosition.x;
			btnReturn.SetText (LanguageManager.Instance.GetText ("btnReturn") );
			btnReturn.Setup (this, "OnReturn");

			btnUnlock.SetText (LanguageManager.Instance.GetText ("btnUnlock") );
			btnUnlock.Setup (this, "OnUnlock");

			speedText.Text = LanguageManager.Instance.GetText ("hangarSpeed");
			handlingText.Text = LanguageManager.Instance.GetText ("hangarHandling");
			scoreText.Text = LanguageManager.Instance.GetText ("hangarScore");
			_hasSetup = true;
		}

		_itemImage = item.GetGameObject (imageContainer.gameObject);
		_itemImage.layer = LayerMask.NameToLayer ("Popup");

		_itemImage.renderer.material.renderQueue = ChangeRenderQueue.baseQueue + 5;

		if (item.booster == BoosterManager.BoosterID.None) {
			// Ship texts use keys built from the id, e.g. id "x" looks up "xName" and
			// "xDescription".
			nameText.Text = LanguageManager.Instance.GetText (item.id + "Name").ToUpper ();
			descriptionText.Text = LanguageManager.Instance.GetText (item.id + "Description").ToUpper ();
			meters.SetActiveRecursively (true);

			imageContainer.transform.localPosition = new Vector3 (_orgX, imageContainer.transform.localPosition.y, imageContainer.transform.localPosition.z);

			ShipList.Ship ship = ShipList.Instance.GetShipById (item.id);
			// Each meter scales only on y, so a returned 0.5 draws the bar at half its prefab
			// height.
			speedMeter.localScale = new Vector3 (1, ship.GetSpeedPercent (), 1);
			handlingMeter.localScale = new Vector3 (1, ship.GetHandlingPercent (), 1);
			scoreMeter.localScale = new Vector3 (1, ship.GetScoringPercent (), 1);

			_isBooster = false;
			shipID = item.id;
			UpdateUnlocked ();
		}
		else {
			// Boosters have no stat meters: texts come from the prefab's language ids, and the
			// image is shrunk to 70% and centred at x 0.
			Booster b = (Booster)BoosterManager.Instance.GetBoosterPrefab (item.booster, false).GetComponent ("Booster");

			nameText.Text = LanguageManager.Instance.GetText (b.nameLanguageId).ToUpper ();
			descriptionText.Text = LanguageManager.Instance.GetText (b.descriptionLanguageId).ToUpper ();
			_itemImage.transform.localScale *= 0.7f;
			meters.SetActiveRecursively (false);
			imageContainer.transform.localPosition = new Vector3 (0, imageContainer.transform.localPosition.y, imageContainer.transform.localPosition.z);
			_isBooster = true;
			UpdateUnlocked ();
		}
	}

	void UpdateUnlocked () {
		// The unlock button shows only for a locked item while the temporary EnablePurchase flag
		// is set.
		if (_currentItem.IsLocked () && Storage.temporary.GetBool ("EnablePurchase")) {
			btnUnlock.gameObject.SetActiveRecursively (true);
			btnUnlock.OnOut (); // fugly but this is needed for the disable/enable to work
		}
		else {
			btnUnlock.gameObject.SetActiveRecursively (false);
		}
	}

	/// <summary>
	/// Boosters are bought through the booster popup, with this popup's buttons disabled until it
	/// reports back; ships go straight to PurchaseManager with quantity 1.
	/// </summary>
	void OnUnlock () {
		if (!_enabled) {
			return;
		}
		if (_isBooster) {
			boosterPopup.Show ();
			SetButtonEnabled (false);
		}
		else {
			PurchaseManager.Instance.Purchase (shipID, 1, new PurchaseManager.PurchaseSuccessHandler (PurchaseSuccess), new PurchaseManager.PurchaseFailedHandler (PurchaseFailed));
		}
	}

	/// <summary>
	/// Ownership is stored under "own_" plus the product id before listeners are told. _enabled is
	/// set first so that OnReturn does not return early.
	/// </summary>
	void PurchaseSuccess (string pProductId, string pTransactionId) {
		Storage.purchases.Set ("own_" + pProductId, true, true);
		if (onPurchaseFinished != null) {
			onPurchaseFinished (pProductId);
		}
		_enabled = true;
		OnReturn ();
	}

	/// <summary>
	/// Buttons and input come back either way; the error message appears only when the purchase
	/// failed rather than being cancelled.
	/// </summary>
	void PurchaseFailed (bool pWasCancelled, string pProductId, string pReason) {
		Debug.Log ("PurchaseFailed");
		// block touches 
		clickblocker.SetActiveRecursively (true);
		SetButtonEnabled (true);
		_enabled = true;
		if (!pWasCancelled) {
			ShowFailedPopup (pReason);
		}
	}

	/// <summary>
	/// Listeners receive the current item's id, not the id passed in by the booster popup.
	/// </summary>
	void OnBoosterFinished (string id) {
		if (onPurchaseFinished != null) {
			onPurchaseFinished (_currentItem.id);
		}
		_enabled = true;
		OnReturn ();
	}

	void OnBoosterCancelled () {
		_enabled = true;
		SetButtonEnabled (true);
		clickblocker.SetActiveRecursively (true);
	}

	void ShowFailedPopup (string reason) {
		// The ANDROID_AMAZON_SGN edition shows no error message.
		if (ProgramEdition.platform != ProgramEdition.PLATFORMS.ANDROID_AMAZON_SGN) {
			string title = LanguageManager.Instance.GetText ("purchaseErrorHeader");
			string acceptText = LanguageManager.Instance.GetText ("purchaseErrorButton");
			PopupManager.Instance.ShowMessageWithButton (title, reason, acceptText, null);
		}
	}

	void OnReturn () {
		if (!_enabled) {
			return;
		}
		Hide ();
		_enabled = false;
		if (onPopupClosed != null) {
			onPopupClosed ();
		}
	}

	private void SetButtonEnabled (bool enabled) {
		if (enabled) {
			btnReturn.Enable ();
			btnUnlock.Enable ();
		}
		else {
			btnReturn.Disable ();
			btnUnlock.Disable ();
		}
	}
}
