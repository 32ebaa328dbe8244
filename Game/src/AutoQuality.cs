using UnityEngine;
using Beltalix.uFuga;

/// <summary>
/// The quality test (the "AutoQuality" object of its scene): for testTime seconds QualityManager
/// lowers the level while the frame rate stays low, then the level is stored, the test marked done
/// and the menu loaded.
/// </summary>
public class AutoQuality : MonoBehaviour {
	
	public float testTime = 6f;
	
	private float _timer;
	private bool _isDone;
	
	void Start() {
		QualityManager.Instance.EnableAutoChange();
	}
	
	void Update() {
		if(_isDone) return;
		
		FPSCounter.Instance.Update();
		QualityManager.Instance.Update();
		
		_timer += Time.deltaTime;
		if(_timer > testTime) {
			_isDone = true;
			QualityManager.Instance.SetQuality(QualityManager.GetQuality());
			Storage.persistent.Set("hasTestedQuality", true, true);
			SceneManager.Instance.GotoScene("Menu3D");
		}
	}
}
