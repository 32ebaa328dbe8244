/*
 * Shows a horizontally draggable row of progress items, one entry per item from ProgressManager.
 * Clicking an entry either opens an info popup or starts a purchase. Plain items go through
 * PurchaseManager, while booster items open the booster popup. The booster popup's events are
 * subscribed for each attempt and removed again on finish or cancel. A finished purchase plays
 * unlock effects, and closing any popup refreshes every entry's lock state and re-enables the
 * dragger. Show and Hide switch child objects on and off and create or destroy a render-texture
 * object.
 */
using UnityEngine;
using System.Collections.Generic;

public class Progress3D : Menu3DState
{
	public InfoPopup popup;
	public BuyBoostersPopup boosterPopup;
	public Popup waitPopup;
	public Header3D header;
	public WindowButton btnReturn;
	private List<ProgressTableEntry> _entries;
	public Transform entryPrefab;
	public Transform entryContainer;
	public IOSDragger dragger;
	public AudioClip unlockSound;
	public Transform unlockEffect;
	public Transform triangle;
	public SpriteText triangleText;
	public Transform renderTexture;
	private Transform _renderTexture;
	private bool _isEnabled = true;

	protected override void Init()
	{
		BoosterStoreManager.Instance.Update();
		header.SetHeader(Beltalix.LanguageManager.Instance.GetText("progressSubtitle"));
		btnReturn.Setup(this, "OnReturn");
		btnReturn.SetText(Beltalix.LanguageManager.Instance.GetText("btnReturn").ToUpper());

		btnReturn.isBackButton = true;
		int count = 0;
		_entries = new List<ProgressTableEntry>();

		foreach (ProgressItem item in ProgressManager.GetAllItems(true))
		{
			ProgressTableEntry entry = (ProgressTableEntry)((Transform)Instantiate(entryPrefab)).GetComponent("ProgressTableEntry");
			entry.transform.parent = entryContainer;
			entry.transform.rotation = entryContainer.rotation;
			// Entries sit 2 units apart along x in the container, in the order GetAllItems
			// returns.
			entry.transform.localPosition = new Vector3(2f*count, 0, 0);
			entry.transform.localScale = Vector3.one;
			// The locked and unlocked parts are moved out of the entry to the container's parent.
			entry.locked.transform.parent = entryContainer.parent;
			entry.unlocked.transform.parent = entryContainer.parent;
			entry.SetItem(item, OnButton, dragger.dragContainer);
			_entries.Add(entry);
			count++;
		}

		triangleText.Text = "" + Mathf.Round(ProgressManager.Get());
		float width = triangleText.BottomRight.x - triangleText.TopLeft.x;
		// Places the triangle to the left of the progress text by the text's rendered width.
		triangle.localPosition = triangleText.transform.localPosition + new Vector3(-width, 0, 0);
		// Drag range for n entries: -(3.6n - 9.5) to 0; with 10 entries that is -26.5 to 0.
		dragger.xBounds = new Vector2(-(3.6f*count - 9.5f), 0);
	}

	private void OnButton(ProgressItem item, bool purchase)
	{
		// While a popup is open the dragger is off, except on this platform; OnInfoPopupClosed
		// turns it back on.
		if(ProgramEdition.platform != ProgramEdition.PLATFORMS.ANDROID_AMAZON_SGN)
		{
			dragger.isEnabled = false;
		}

		if(purchase)
		{
			if(item.booster == BoosterManager.BoosterID.None)
			{
				Beltalix.PurchaseManager.Instance.Purchase(item.id, 1, OnPurchaseFinished, OnPurchaseFailed);
			}
			else
			{
				// Handlers are added for each booster attempt and removed in
				// OnPurchaseFinished(string) or OnBoosterPurchaseCancelled, so a second attempt
				// does not double them.
				boosterPopup.onPurchaseFinished += OnPurchaseFinished;
				boosterPopup.onPurchaseCancelled += OnBoosterPurchaseCancelled;
				boosterPopup.Show();
			}
		}
		else
		{
			popup.ShowItem(item);
		}
	}

	/// <summary>
	/// Success callback from PurchaseManager: it runs the unlock flow, then stores ownership as
	/// "own_" plus the product id in purchases storage.
	/// </summary>
	private void OnPurchaseFinished(string pProductId, string pTransactionId)
	{
		OnPurchaseFinished(pProductId);
		Beltalix.uFuga.Storage.purchases.Set("own_" + pProductId, true, true);
	}

	/// <summary>
	/// Restores locks and dragger, drops booster popup handlers, then unlocks every entry whose
	/// item id matches; a matching booster entry unlocks all boosters. The two pack ids unlock all
	/// boosters even with no matching entry, and the sound plays either way.
	/// </summary>
	private void OnPurchaseFinished(string id)
	{
		OnInfoPopupClosed();
		boosterPopup.onPurchaseFinished -= OnPurchaseFinished;
		boosterPopup.onPurchaseCancelled -= OnBoosterPurchaseCancelled;

		Debug.Log("BOUGHT: " + id);

		foreach (ProgressTableEntry entry in _entries)
		{
			if(entry.GetItem().id == id)
			{
				if(entry.IsBooster())
				{
					UnlockAllBoosters();
				}
				else
				{
					UnlockWithEffect(entry);
				}
			}
		}

		if(id == "boosterpack" || id == "infiniteboosters")
		{
			UnlockAllBoosters();
		}

		AudioManager.Instance.Play("unlocked", unlockSound);
	}

	private void OnPurchaseFailed(bool pWasCancelled, string pProductId, string pReason)
	{
		// An error message shows only for a failure that was not a cancel, and not on that
		// platform; locks and dragger are restored in every case.
		if(!pWasCancelled && ProgramEdition.platform != ProgramEdition.PLATFORMS.ANDROID_AMAZON_SGN)
		{
			string title = Beltalix.LanguageManager.Instance.GetText("purchaseErrorHeader");
			string okButton = Beltalix.LanguageManager.Instance.GetText("purchaseErrorButton");
			Beltalix.PopupManager.Instance.ShowMessageWithButton(title, pReason, okButton);
		}

		OnInfoPopupClosed();
	}

	private void OnBoosterPurchaseCancelled()
	{
		boosterPopup.onPurchaseFinished -= OnPurchaseFinished;
		boosterPopup.onPurchaseCancelled -= OnBoosterPurchaseCancelled;
		OnInfoPopupClosed();
	}

	private void UnlockAllBoosters()
	{
		foreach (ProgressTableEntry entry in _entries)
		{
			if(entry.IsBooster())
			{
				UnlockWithEffect(entry);
			}
		}
	}

	private void UnlockWithEffect(ProgressTableEntry entry)
	{
		// The effect is spawned at the entry's glow position, independent of the entry's
		// transform.
		Instantiate(unlockEffect, entry.glow.transform.position, Quaternion.identity);
		entry.UnlockEffect();
	}

	private void OnInfoPopupClosed()
	{
		UpdateLocks();
		dragger.isEnabled = true;
	}

	private void UpdateLocks()
	{
		foreach (ProgressTableEntry entry in _entries)
		{
			entry.UpdateLock();
		}
	}

	/// <summary>
	/// Subscribes to the info popup's events; Disabled removes them, so the two calls must stay
	/// paired to avoid duplicate handlers.
	/// </summary>
	public override void Enabled()
	{
		_isEnabled = true;
		popup.onPurchaseFinished += OnPurchaseFinished;
		popup.onPopupClosed += OnInfoPopupClosed;
		dragger.isEnabled = true;
	}

	public override void Disabled()
	{
		popup.onPurchaseFinished -= OnPurchaseFinished;
		popup.onPopupClosed -= OnInfoPopupClosed;
	}

	public override void Show()
	{
		// Children named "DoNotHide" are left as they are; every other child is activated with all
		// its descendants.
		foreach (Transform child in transform)
		{
			if(child.name != "DoNotHide")
				child.gameObject.SetActiveRecursively(true);
		}

		if(_renderTexture == null)
		{
			// A fresh render-texture object is made here when none exists, and Hide destroys it.
			_renderTexture = (Transform)Instantiate(renderTexture);
			_renderTexture.parent = transform;
			_renderTexture.localPosition = Vector3.zero;
			_renderTexture.localRotation = Quaternion.identity;
		}

		UpdateLocks();
		base.Show();
	}

	public override void Hide()
	{
		foreach (Transform child in transform)
		{
			if(child.name != "DoNotHide")
				child.gameObject.SetActiveRecursively(false);
		}

		if(_renderTexture != null)
		{
			// Destroyed at once and the field cleared so the next Show creates a new one.
			DestroyImmediate(_renderTexture.gameObject);
			_renderTexture = null;
		}

		base.Hide();
	}

	private void OnReturn()
	{
		if(!_isEnabled) return;
		_manager.LeaveState();
	}
}
