/*
 * A tap-triggered button that forwards its state changes to its own object as OnOver, OnClick and
 * OnOut messages. It can add a punch-scale animation and plays a click sound keyed per instance.
 * Disable stops the forwarding after sending one OnOut to reset visuals.
 */
using UnityEngine;
using Beltalix;

public class UILanravexButton : UIButton {
	public AudioClip clickSound;
	public bool animated;
	public bool isEnabled = true;
	private float _lastInteraction = -100f;

	public override void Start () {
		base.Start ();
		whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;
	}

	public void Disable () {
		isEnabled = false;
		// reset
		transform.SendMessage ("OnOut", SendMessageOptions.DontRequireReceiver);
	}

	public void Enable () {
		isEnabled = true;
	}

	protected override void PlayClickSound () {
		AudioManager.Instance.Play ("click" + gameObject.GetInstanceID ().ToString (), clickSound);
	}

	public override void SetControlState (CONTROL_STATE s) {
		base.SetControlState (s);
		if (!isEnabled) {
			return;
		}
		if (s == CONTROL_STATE.OVER) {
			transform.SendMessage ("OnOver", SendMessageOptions.DontRequireReceiver);
		}
		if (s == CONTROL_STATE.ACTIVE) {
			transform.SendMessage ("OnClick", SendMessageOptions.DontRequireReceiver);
			// The punch plays at most once per 0.5 s; _lastInteraction starts at -100, so the
			// first click always animates.
			if (animated && Time.time - _lastInteraction > 0.5f) {
				iTween.PunchScale (gameObject, iTween.Hash ("amount", Vector3.one * -0.2f, "time", 0.3f));
				_lastInteraction = Time.time;
			}
		}
		if (s == CONTROL_STATE.NORMAL) {
			transform.SendMessage ("OnOut", SendMessageOptions.DontRequireReceiver);
		}
	}
}
