/*
 * Shows a random localized tip while loading, keeps the screen from dimming, and removes its
 * camera's audio listener once an object tagged MainCamera exists.
 */
using UnityEngine;
using Beltalix;

public class Loader : MonoBehaviour {

	int numberOfTips = 6;
	public SpriteText tipText;
	public Camera cam;
	
	int _camTimer = 0;
	
	void Awake() {
		// Random.value in [0, 1] times 5.45 rounds to 0 through 5, one of six tip keys.
		int r = Mathf.RoundToInt(Random.value * (numberOfTips - 0.55f));
		
		SetText(LanguageManager.Instance.GetText("tip" + r));
		
		ScreenDimController.Prevent();
	}
	
	void LateUpdate() {
		GameObject mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
		if(mainCamera != null && cam != null) {
			Destroy((AudioListener)cam.GetComponent("AudioListener"));
			cam = null;
		}
	}
	
	public void SetText(string text) {
		tipText.Text = text;
		tipText.SetLineSpacing(0.85f);
	}
}
