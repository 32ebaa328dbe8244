/*
 * A collectible orb: the first trigger contact after a Reset raises CollectOrb and plays a quick
 * pop animation. Reset puts the orb back at the local position that Setup stored.
 */
using UnityEngine;
using System.Collections;

public class OrbEntity : Entity
{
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

		// This works only because the coroutine was started by name; it cancels a pop that is
		// still running.
		StopCoroutine("RemoveAnim");

		gfx.gameObject.SetActiveRecursively(true);
		gfx.localScale = Vector3.one;
	}

    void OnTriggerEnter(Collider collider)
    {
        if (_canPickup == false)
        {
            return;
        }

        _target = collider.transform;

        _offset = transform.position - _target.transform.position;

        _canPickup = false;

        StartCoroutine("RemoveAnim");

        GameEventManager.CollectOrb(this);
    }

	IEnumerator RemoveAnim()
	{
		iTween.ScaleTo(gfx.gameObject, iTween.Hash(
			"scale", Vector3.one * 3,
			"time", 0.05f,
			"easeType", "easeOutQuart",
			"isLocal", true));

		// Each wait runs a millisecond past its tween so the grow finishes before the shrink
		// begins.
		yield return new WaitForSeconds(0.051f);

		iTween.ScaleTo(gfx.gameObject, iTween.Hash(
			"scale", Vector3.zero,
			"time", 0.045f,
			"easeType", "easeInQuart",
			"isLocal", true));

		yield return new WaitForSeconds(0.046f);
	}
}
