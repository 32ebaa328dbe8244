/*
 * Runs the splash: the overlay is destroyed, a noise burst fires at 0.2 s, the end plane replaces
 * the start plane at 0.45 s, and a second burst follows 2.5 s later.
 */
using System.Collections;
using UnityEngine;

public class SplashScreen : MonoBehaviour {
	public SplashPlane startPlane;
	public SplashPlane endPlane;
	public SplashPlane overlay;

	void Awake () {
		endPlane.gameObject.SetActiveRecursively (false);
		StartCoroutine ("Startup");
		Destroy (overlay.gameObject);
	}

	IEnumerator Startup () {
		// hardcoded!
		yield return new WaitForSeconds(0.2f);
		FullScreenNoise.Instance.Activate (2f, 8f, 0.15f);
		yield return new WaitForSeconds(0.25f);
		endPlane.gameObject.SetActiveRecursively (true);
		startPlane.gameObject.SetActiveRecursively (false);

		yield return new WaitForSeconds(2.5f);
		FullScreenNoise.Instance.Activate (2f, 8f, 0.2f);
	}
}
