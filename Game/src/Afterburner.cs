/*
 * Drives an engine-flame effect built from a material whose "_Blend" value acts as a fade, plus a
 * start and an end particle emitter. Awake records the emitters' starting size and speed as
 * baselines. TurnOn, TurnOff and the speed-driven fade all tween the blend through SetFade, while
 * Boost briefly enlarges and speeds up the particles with iTween and then tweens them back to
 * those baselines. The _isOn flag stops speed updates from fading a turned-off flame back in.
 * Reset forces the blend to 1 on disable, destroy or quit, so the material is not left at a faded
 * value.
 */
using UnityEngine;
using System.Collections;

public class Afterburner : MonoBehaviour 
{
	public Material material;
	public ParticleEmitter startEmitter;
	private float _orgStartSize;
	private float _orgStartSpeed;
	public ParticleEmitter endEmitter;
	private float _orgEndSize;
	private float _endSize;

	public AudioClip boostSound;

	private float _fadeValue = 0.5f;
	private float _speedFadeValue = 0.5f;

	private bool _isOn = true;

	void Awake() 
	{
		_orgStartSize = startEmitter.minSize;
		// Stored as a magnitude because SetStartSpeed always writes the speed as a negative z
		// velocity.
		_orgStartSpeed = Mathf.Abs(startEmitter.localVelocity.z);
		_orgEndSize = endEmitter.minSize;

		_endSize = _orgEndSize;
		// Sets the starting fade for a speed of 50: 50/60 - 0.25 ≈ 0.583, which lies inside the
		// clamp range.
		SetSpeedFadeValue(50f);
	}

	public void TurnOff()
	{
		// Stops a running boost so its second round of tweens, which starts after the 0.3 s wait,
		// cannot begin once the flame is off.
		StopCoroutine("InternalBoost");
		iTween.ValueTo(gameObject, iTween.Hash("from", _fadeValue, "to", 0, "onupdate", "SetFade", "time", 0.5f));

		startEmitter.emit = false;
		endEmitter.emit = false;

		_isOn = false;
	}

	public void SetFade(float fade)
	{
		_fadeValue = fade;
		material.SetFloat("_Blend", _fadeValue);
	}

	public void SetStartSize(float size)
	{
		startEmitter.minSize = startEmitter.maxSize = size;
	}

	public void SetEndSize(float size)
	{
		endEmitter.minSize = endEmitter.maxSize = size;
		// Tracked separately so GetSpeedValue can compare the current end size with the baseline.
		_endSize = size;
	}

	public void SetStartSpeed(float speed)
	{
		startEmitter.localVelocity = new Vector3(0, 0, -speed);
	}

	public void SetSpeedFadeValue(float speed)
	{
		// While the flame is off, speed changes are ignored and the blend stays where TurnOff sent
		// it.
		if(!_isOn) return;
		// Speed 12 gives 0.2 - 0.25 = -0.05, clamped up to 0.35. Speed 72 gives 0.95, clamped down
		// to 0.85.
		_speedFadeValue = Mathf.Clamp(speed/60f - 0.25f,0.35f,0.85f);
		
		SetFade(_speedFadeValue);
	}

	public void TurnOn()
	{
		StopCoroutine("InternalBoost");
		startEmitter.emit = true;
		startEmitter.maxSize = startEmitter.minSize = _orgStartSize;
		endEmitter.emit = true;
		endEmitter.maxSize = endEmitter.minSize = _orgEndSize;

		// Fades from the current blend back to the last speed-derived value rather than to a fixed
		// level.
		iTween.ValueTo(gameObject, iTween.Hash("from", _fadeValue, "to", _speedFadeValue, "onupdate", "SetFade", "time", 0.5f));
		_isOn = true;
	}

	public void Boost()
	{
		AudioManager.Instance.Play("Boost",boostSound, transform);
		StartCoroutine("InternalBoost");
	}

	IEnumerator InternalBoost()
	{
		// First phase, all within 0.1 s: blend rises to 1, start size grows by 2.2x, start speed
		// doubles and end size doubles.
		iTween.ValueTo(gameObject, iTween.Hash("from", _fadeValue, "to", 1, "onupdate", "SetFade", "time", 0.1f));

		iTween.ValueTo(gameObject, iTween.Hash("from", _orgStartSize, "to", _orgStartSize * 2.2f, "onupdate", "SetStartSize", "time", 0.07f));

		iTween.ValueTo(gameObject, iTween.Hash("from", Mathf.Abs(startEmitter.localVelocity.z), "to", _orgStartSpeed * 2, "onupdate", "SetStartSpeed", "time", 0.04f));

		iTween.ValueTo(gameObject, iTween.Hash("from", _orgEndSize, "to", _orgEndSize * 2f, "onupdate", "SetEndSize", "time", 0.1f));

		yield return new WaitForSeconds(0.3f);
		// After the 0.3 s hold, each value tweens from where it currently is back to its baseline,
		// except the blend, which is tweened to 1 again.
		iTween.ValueTo(gameObject, iTween.Hash("from", _fadeValue, "to", 1, "onupdate", "SetFade", "time", 0.5f));

		iTween.ValueTo(gameObject, iTween.Hash("from", startEmitter.minSize, "to", _orgStartSize, "onupdate", "SetStartSize", "time", 0.3f));

		iTween.ValueTo(gameObject, iTween.Hash("from", Mathf.Abs(startEmitter.localVelocity.z), "to", _orgStartSpeed, "onupdate", "SetStartSpeed", "time", 0.2f));

		iTween.ValueTo(gameObject, iTween.Hash("from", endEmitter.minSize, "to", _orgEndSize, "onupdate", "SetEndSize", "time", 0.4f));
	}

	public void StartUp()
	{
		TurnOn();
		// After StartUp, only the start emitter emits.
		endEmitter.emit = false;
	}

	public float GetSpeedValue()
	{
		// An end size at twice the baseline with fade 1 gives 2. A resting flame with fade 0.5
		// gives 0.5.
		return (_endSize / _orgEndSize) * _fadeValue;
	}

	void OnDisable()
	{
		Reset();
	}

	void OnDestroy()
	{
		Reset();
	}

	void OnApplicationQuit()
	{
		Reset();
	}

	void Reset()
	{
		SetFade(1);
	}
}
