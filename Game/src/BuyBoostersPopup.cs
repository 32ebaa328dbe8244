using UnityEngine;
using Beltalix;

/// <summary>
/// Offers a pack of boosters or infinite boosters, bought through BoosterStoreManager. Every
/// outcome closes the popup: a purchase raises onPurchaseFinished, cancelling or a failed purchase
/// raises onPurchaseCancelled.
/// </summary>
public class BuyBoostersPopup : Popup {
	
	public WindowButton btnPack;
	public WindowButton btnInfinite;
	public WindowButton btnCancel;
	
	public delegate void PurchaseFinishedHandler(string id);
	public event PurchaseFinishedHandler onPurchaseFinished;
	public delegate void PurchaseCandelledHandler();
	public event PurchaseCandelledHandler onPurchaseCancelled;
	
	protected override void Init() {
		btnPack.Setup(this, "OnPack");
		btnPack.SetText(LanguageManager.Instance.GetText("btnBoosterPack", BoosterStoreManager.BOOSTERS_IN_PACK));
		btnInfinite.Setup(this, "OnInfinite");
		btnInfinite.SetText(LanguageManager.Instance.GetText("btnBoosterInfinite"));
		btnCancel.Setup(this, "OnCancel");
		btnCancel.SetText(LanguageManager.Instance.GetText("btnReturn"));
	}
	
	private void OnPack() {
		// Listens only while its own purchase runs, so the store's events never reach a popup of
		// an unloaded scene.
		Listen(true);
		BoosterStoreManager.Instance.TryPurchaseBoosterPack();
	}
	
	private void OnInfinite() {
		Listen(true);
		BoosterStoreManager.Instance.TryPurchaseInfiniteBoosters();
	}
	
	private void OnCancel() {
		Hide();
		if(onPurchaseCancelled != null) onPurchaseCancelled();
	}
	
	private void Listen(bool listen) {
		SetButtonsEnabled(!listen);
		if(listen) {
			BoosterStoreManager.Instance.onPurchaseFinished += OnFinished;
			BoosterStoreManager.Instance.onPurchaseFailed += OnFailed;
		} else {
			BoosterStoreManager.Instance.onPurchaseFinished -= OnFinished;
			BoosterStoreManager.Instance.onPurchaseFailed -= OnFailed;
		}
	}
	
	private void SetButtonsEnabled(bool enabled) {
		foreach(WindowButton button in new WindowButton[] { btnPack, btnInfinite, btnCancel }) {
			if(enabled) button.Enable(); else button.Disable();
		}
	}
	
	private void OnFinished(string id) {
		Listen(false);
		Hide();
		if(onPurchaseFinished != null) onPurchaseFinished(id);
	}
	
	private void OnFailed(bool canceled, string id, string message) {
		Listen(false);
		// A user cancel closes quietly; on this one platform no error message is shown either.
		if(!canceled && ProgramEdition.platform != ProgramEdition.PLATFORMS.ANDROID_AMAZON_SGN) {
			PopupManager.Instance.ShowMessageWithButton(LanguageManager.Instance.GetText("purchaseErrorHeader"), message, LanguageManager.Instance.GetText("purchaseErrorButton"), null);
		}
		OnCancel();
	}
}
