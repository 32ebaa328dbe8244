/*
 * Base for modal popups. Show activates the object and its click blocker, fades blackFade to
 * nearly opaque, and slides the window up from 18 units below. Hide reverses these steps and
 * deactivates the object only when the fade-out ends, via OnHideComplete. Every tween ignores time
 * scale. When time scale is 0, the window is placed directly instead of animated.
 */
using UnityEngine;

public class Popup : MonoBehaviour {
	public GameObject blackFade;
	public Transform window;
	public GameObject clickblocker;
	bool _isShowing;

	/// <summary>
	/// Init runs for subclasses before deactivation, so each popup starts hidden until Show.
	/// </summary>
	void Awake () {
		Init ();
		gameObject.SetActiveRecursively (false);
	}

	protected virtual void Init () {
	}

	public void Show () {
		gameObject.SetActiveRecursively (true);
		if (clickblocker != null) {
			clickblocker.SetActiveRecursively (true);
		}

		iTween.Stop (blackFade);
		// Alpha is reset to 0 each time, so the fade starts from transparent even if an earlier
		// fade was stopped midway.
		blackFade.renderer.material.color = new Color (blackFade.renderer.material.color.r, blackFade.renderer.material.color.g, blackFade.renderer.material.color.b, 0);
		iTween.ColorTo (
			blackFade, 
			iTween.Hash (
				"a", 0.97f, 
				"time", 0.3f, 
				"delay", 0f, 
				"ignoretimescale", true
				)
		);

		if (window != null) {
			if (Time.timeScale == 0f) {
				// paused
				window.localPosition = Vector3.zero;
			}
			else {
				iTween.Stop (window.gameObject);
				window.localPosition = Vector3.up * -18f;
				iTween.MoveTo (
					window.gameObject, 
					iTween.Hash (
						"position", Vector3.zero, 
						"time", 0.2f, 
						"delay", 0.05f, 
						"easetype", "easeOutSine", 
						"isLocal", true, 
						"ignoretimescale", true
					)
				);
			}
		}

		_isShowing = true;
	}

	public void Hide () {
		// A repeated Hide returns at once, so the fade-out and OnHideComplete are not started
		// again.
		if (!_isShowing) {
			return;
		}

		if (clickblocker != null) {
			clickblocker.SetActiveRecursively (false);
		}

		iTween.Stop (blackFade);
		iTween.ColorTo (
			blackFade, 
			iTween.Hash (
				"a", 0f, 
				"time", 0.2f, 
				"delay", 0f, 
				"oncomplete", "OnHideComplete", 
				"oncompletetarget", gameObject, 
				"ignoretimescale", true
			)
		);

		if (window != null) {
			if (Time.timeScale == 0f) {
				// paused
				window.localPosition = Vector3.up * -18f;
			}
			else {
				iTween.Stop (window.gameObject);
				iTween.MoveTo (
					window.gameObject, 
					iTween.Hash (
						"position", Vector3.up * -18f, 
						"time", 0.2f, 
						"delay", 0.05f, 
						"easetype", "easeInSine", 
						"isLocal", true, 
						"ignoretimescale", true
					)
				);
			}
		}

		_isShowing = false;
	}

	public void OnHideComplete () {
		gameObject.SetActiveRecursively (false);
	}

	public bool IsShowing () {
		return _isShowing;
	}
}
