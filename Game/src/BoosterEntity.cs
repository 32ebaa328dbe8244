/*
 * Acts as a pickup. The first collider to enter its trigger blocks any further pickups, is
 * followed at the offset it had on contact, and the pickup plays a short grow-then-shrink
 * animation before reporting itself to GameEventManager. Setup records the local position that
 * Reset restores, along with pickup state and graphics scale.
 */
using UnityEngine;
using System.Collections;

public class BoosterEntity : Entity 
{
	public BoosterManager.BoosterID id;
	public Transform gfx;

	private Vector3 _orgPos;
	private Transform _target;
	private Vector3 _offset = Vector3.zero;

	private bool _canPickup = true;

	public override void Init()
	{
		base.Init();
	}

	public void Setup()
	{
		_orgPos = transform.localPosition;
	}

	public override void Reset()
	{
		_target = null;
		transform.localPosition = _orgPos;
		_canPickup = true;
		
		StopCoroutine("RemoveAnim");
		gfx.gameObject.SetActiveRecursively(true);
		gfx.localScale = Vector3.one;
	}

	void OnTriggerEnter(Collider collider)
	{
		if(!_canPickup) return;

		_target = collider.transform;
		_offset = transform.position - _target.transform.position;
		_canPickup = false;

		StartCoroutine("RemoveAnim");
		GameEventManager.CollectBooster(this);
	}

	void LateUpdate() 
	{
		if(_target != null)
		{
			// The factor deltaTime*5 closes about that fraction of the gap each frame, so the
			// pickup trails smoothly behind the collider.
			transform.position = Vector3.Lerp(transform.position, _target.position + _offset, Time.deltaTime * 5);
		}
	}

	IEnumerator RemoveAnim()
	{
		iTween.ScaleTo(gfx.gameObject, iTween.Hash("scale", Vector3.one * 3, "time", 0.05f, "easeType", "easeOutQuart","isLocal", true));
		yield return new WaitForSeconds(0.051f);
		iTween.ScaleTo(gfx.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.045f, "easeType", "easeInQuart","isLocal", true));
		yield return new WaitForSeconds(0.046f);
	}
}
