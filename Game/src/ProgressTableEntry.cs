using UnityEngine;
using Beltalix.uFuga;

/// <summary>
/// One item of the progress table: its image, how far the collected triangles have come toward
/// it, its lock, and buttons for its info and for buying it. A press that scrolled the table is
/// not taken as a tap.
/// </summary>
public class ProgressTableEntry : MonoBehaviour {
	
	public GameObject locked;
	public GameObject unlocked;
	public GameObject glow;
	public Transform imageContainer;
	public Transform progressBar;
	public SpriteText trianglesText;
	public UILanravexButton btnInfo;
	public UILanravexButton btnBuy;
	
	public delegate void ButtonHandler(ProgressItem item, bool purchase);
	
	private ProgressItem _item;
	private ButtonHandler _callback;
	private Transform _dragContainer;
	private Vector3 _pressPosition;
	
	public void SetItem(ProgressItem item, ButtonHandler callback, Transform dragContainer) {
		_item = item;
		_callback = callback;
		_dragContainer = dragContainer;
		
		item.GetGameObject(imageContainer.gameObject);
		trianglesText.Text = "" + item.triangles;
		btnInfo.scriptWithMethodToInvoke = this;
		btnInfo.methodToInvoke = "OnInfo";
		btnBuy.scriptWithMethodToInvoke = this;
		btnBuy.methodToInvoke = "OnBuy";
		UpdateLock();
	}
	
	public ProgressItem GetItem() {
		return _item;
	}
	
	public bool IsBooster() {
		return _item.booster != BoosterManager.BoosterID.None;
	}
	
	public void UnlockEffect() {
		UpdateLock();
		iTween.PunchScale(glow, iTween.Hash("amount", Vector3.one, "time", 1f));
	}
	
	/// <summary>
	/// Locked items show their lock and, while purchases are enabled, the buy button.
	/// </summary>
	public void UpdateLock() {
		bool isLocked = _item.IsLocked();
		locked.SetActiveRecursively(isLocked);
		unlocked.SetActiveRecursively(!isLocked);
		btnBuy.gameObject.SetActiveRecursively(isLocked && Storage.temporary.GetBool("EnablePurchase"));
		progressBar.localScale = new Vector3(_item.GetProgress(), 1, 1);
	}
	
	void Update() {
		if(Input.GetMouseButtonDown(0)) {
			_pressPosition = _dragContainer.localPosition;
		}
	}
	
	private bool WasDragged() {
		return Vector3.Distance(_pressPosition, _dragContainer.localPosition) > 0.1f;
	}
	
	private void OnInfo() {
		if(!WasDragged()) _callback(_item, false);
	}
	
	private void OnBuy() {
		if(!WasDragged()) _callback(_item, true);
	}
}
