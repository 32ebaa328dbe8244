/*
 * Destroys the listed post effects below Fantastic quality and drives a vignette value, forwarded
 * by SendMessage to a SetVignettingJava handler on the same object, including a timed pulse for
 * hits.
 */
using UnityEngine;
using System.Collections;

public class GameCamera : MonoBehaviour
{
	public Component[]				postEffects;
	private float					_vign;

	private void Start()
	{
		if(QualityManager.GetQuality() != QualityLevel.Fantastic)
		{
			foreach(Component effect in postEffects)
			{
				Destroy (effect);
			}
		}
	}

	public void SetVignetting(float val)
	{
		gameObject.SendMessage("SetVignettingJava", val);
		// Remembered so the next tween can start from the current vignette.
		_vign			= val;
	}

	public void HitIt(float val, float time)
	{
		// An earlier hit still running is stopped, so its fade back does not cut into this one.
		StopAllCoroutines();
		StartCoroutine(InternalHitIt(val, time));
	}

	private IEnumerator InternalHitIt(float val, float time)
	{
		// For HitIt(1, 0.4) the vignette tweens from its current value to 1 over 0.2 s, then from
		// wherever it reached back to 0 over another 0.2 s.
		iTween.ValueTo(gameObject, iTween.Hash("from", _vign, "to", val, "time", time / 2, "onupdate", "OnHitItUpdate"));
		yield return new WaitForSeconds(time / 2);
		iTween.ValueTo(gameObject, iTween.Hash("from", _vign, "to", 0f, "time", time / 2, "onupdate", "OnHitItUpdate"));
	}

	private void OnHitItUpdate(float val)
	{
		SetVignetting(val);
	}
}
